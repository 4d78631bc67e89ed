/*
 * Wraps the dragon server routes. Initialize must run before any request method because it creates
 * the HubPort for each route. DragonController's Init calls it, and the DragonController
 * constructor sets parent. Every request builds a Hashtable payload and calls SendRequest with
 * true as its third argument. The caller's callback runs only on success, and it receives the
 * response cast to Hashtable, which is null when the response is some other type. A failed request
 * produces no callback.
 */
using UnityEngine;
using System.Collections;

public class DragonAPI
{
    /// <summary>
    /// Set by the DragonController constructor.
    /// </summary>
    public DragonController parent;

    HubPort collectDragon;
    HubPort rename;
    HubPort claimlevelup;
    HubPort upgradeSkill;
    HubPort updateSkillColum;
    HubPort resetSkill;

    public void Initialize()
    {
        // Collecting the dragon goes through a city route rather than a dragon one.
        collectDragon = new HubPort("city:collectTroop");
        rename = new HubPort("dragon:rename");
        upgradeSkill = new HubPort("dragon:upgradeSkill");
        updateSkillColum = new HubPort("dragon:updateSkillColumn");
        resetSkill = new HubPort("dragon:resetSkill");
        claimlevelup = new HubPort("dragon:updateNotifyLastLevel");
    }
    /// <summary>
    /// Request server to collect the dragon.
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="city_id"></param>
    /// <param name="building_id"></param>
    public void CollectDragon(long uid, long city_id, long building_id, System.Action<object> callBack=null)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", uid);
        postData.Add("city_id", city_id);
        postData.Add("building_id", building_id);

        // The optional callback is skipped when the request fails or when the callback is null.
        collectDragon.SendRequest(postData, (bool success, object orgdata) =>
        {
            if (success)
            {
                if (callBack != null)
                {
                    callBack(orgdata as Hashtable);
                }
            }
        },true);
    }
    /// <summary>
    /// Request server to update the dragon's name.
    /// </summary>
    /// <param name="name"></param>
    public void RenameDragon(long id, string name, System.Action<object> callBack = null)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", id);
        postData.Add("name", name);
        rename.SendRequest(postData, (bool success, object orgdata) =>
        {
            if (success)
            {
                if (callBack != null)
                {
                    callBack(orgdata as Hashtable);
                }
            }
        },true);
    }

    /// <summary>
    /// Sent with no callback, so the caller gets no result and no notice of failure.
    /// </summary>
    public void ClaimLevelUp(long id,int level)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", id);
        postData.Add("level", level);
        // The null handler means nothing runs when the response arrives.
        claimlevelup.SendRequest(postData, null, true);
    }

    public void UpgradeSkill(long uid,long skillID,System.Action<object> callBack = null)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", uid);
        postData.Add("skill_id", skillID);

        upgradeSkill.SendRequest(postData, (bool success, object orgdata) =>
        {
            if (success)
            {
                if (callBack != null)
                {
                    callBack(orgdata as Hashtable);
                }
            }
        },true);  
    }

    public void UpgradeSkillColumn(long uid, int skillColumn, System.Action<object> callBack = null)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", uid);
        postData.Add("skill_column",skillColumn);
        updateSkillColum.SendRequest(postData, (bool success, object orgdata) =>
        {
            if (success)
            {
                if (callBack != null)
                {
                    callBack(orgdata as Hashtable);
                }
            }
        },true);
    }

    /// <summary>
    /// Unlike the other requests, this payload uses the key "id" and carries no "uid".
    /// </summary>
    public void RetSkill(long id, System.Action<object> callBack = null)
    {
        Hashtable postData = new Hashtable();
        postData.Add("id", id);
        resetSkill.SendRequest(postData, (bool success, object orgdata) =>
        {
            if (success)
            {
                if (callBack != null)
                {
                    callBack(orgdata as Hashtable);
                }
            }
        }, true);
    }
}
