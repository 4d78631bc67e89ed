/*
 * Popup opened from an idle-building hint; it shows intro text and then grants rewards. OnShow
 * picks the text: the building type's intro_1 on its first showing and on its first showing of
 * each day, otherwise a random common line. OnClickPanel moves from intro_1 to intro_2 when there
 * is one. Any other click closes the popup, raises the daily count that BuildingHintManager
 * checks, requests the rewards and hands them to the collection animator.
 */
using UnityEngine;
using System.Collections;
using UI;
using I2.Loc;
using Hashtable = System.Collections.Hashtable;

public class BuildingHintPopup : Popup
{

    public class Parameter : Popup.PopupParameter
    {
        public string buildingType;
    }
    private string buildingType;
    /// <summary>
    /// Appended to the building type to form a per-type player prefs key that stores when the intro
    /// was last shown.
    /// </summary>
    private const string hasIdle = "hasshowidle";
    private BuildingIdleInfo bii;
    public UILabel LB_description;
    /// <summary>
    /// 1 after OnShow, and 2 once intro_2 is displayed.
    /// </summary>
    int step;
    bool isRandomStr = false;
    private HubPort mPortIdleBuildingRewards = MessageHub.inst.GetPortByAction("City:idleBuildingRewards");
    void CheckRewards()
    {	
       UIManager.inst.ClosePopup(ID);
       // Same key as BuildingHintManager.recordcount, so each claim counts toward the daily hint
       // limit.
       int count = PlayerPrefsEx.GetInt("idleBuildingShowCount");
       count++;
       PlayerPrefsEx.SetInt("idleBuildingShowCount", count);
       mPortIdleBuildingRewards.SendRequest(null, (bool ret, object obj) =>
       {
           // A null reply is ignored; the popup has already been closed.
           if (obj==null)return;
           RewardsCollectionAnimator.Instance.Clear();
           Hashtable ht = obj as Hashtable;
           foreach(System.Collections.DictionaryEntry d in ht)
           {
               // Every entry other than "ret" is a resource name with an integer amount.
               if (d.Key.ToString()=="ret")continue;
               ResRewardsInfo.Data data = new ResRewardsInfo.Data();
                data.count=int.Parse(d.Value.ToString());
                switch(d.Key.ToString())
                {
                    case "food":
                        data.rt= ResRewardsInfo.ResType.Food;
                        break;
                    case "wood":
                        data.rt= ResRewardsInfo.ResType.Wood;
                        break;
                    case "ore":
                        data.rt= ResRewardsInfo.ResType.Ore;
                        break;
                    case "silver":
                        data.rt= ResRewardsInfo.ResType.Silver;
                        break;
                    case "steel":
                        data.rt= ResRewardsInfo.ResType.Steel;
                        break;
                    case "coin":
                        data.rt= ResRewardsInfo.ResType.Coin;
                        break;
                    default:
                        // Unknown resource names are shown as food.
                        data.rt = ResRewardsInfo.ResType.Food;
                        break;
                }
                RewardsCollectionAnimator.Instance.Ress.Add(data);
           }
             
           RewardsCollectionAnimator.Instance.CollectResource(false);
       },true);
  
        
    }
    public void OnClickPanel()
    {
        // The second text is only offered after intro_1, never after a random line.
        if(step == 1 && !isRandomStr && bii.intro_2 != null)
        {
            LB_description.text = ScriptLocalization.Get(bii.intro_2, true);
            step = 2;   
        }
        else
        {
            CheckRewards();
        }
		
    }

    public string GetRandomString()
    {     
        int count = ConfigManager.inst.DB_BuildingIdleCommon.GetBuildingIdleCommonCount();
        // Common lines are looked up by index as strings, starting from 1.
        int index = Utils.RndRange(1, count);      
        var temp = ConfigManager.inst.DB_BuildingIdleCommon.GetBuildingIdleCommonInfo(index.ToString());
        return temp.content;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        buildingType = (orgParam as Parameter).buildingType;
        bii = ConfigManager.inst.DB_BuildingIdle.GetBuildingIdleInfoByBuildingType(buildingType);
        string temp = null;
        if (!PlayerPrefsEx.HasKey(buildingType+hasIdle))
        {
            PlayerPrefsEx.SetString(buildingType+hasIdle,NetServerTime.inst.UpdateTime.ToString());
            temp = ScriptLocalization.Get(bii.intro_1, true);
            isRandomStr = false;
        }
        else
        {
            double lasttime = double.Parse(PlayerPrefsEx.GetString(buildingType + hasIdle));
            bool istoday = NetServerTime.inst.IsToday(lasttime);
            if (istoday)
            {
                temp = GetRandomString();
                isRandomStr = true;
            }
            else
            {
                PlayerPrefsEx.SetString(buildingType+hasIdle, NetServerTime.inst.UpdateTime.ToString());
                temp = ScriptLocalization.Get(bii.intro_1, true);
                isRandomStr = false;
            }
        }
        // The random line is a localization key and is translated here, while intro_1 was already
        // translated above.
        if(isRandomStr)
        {
            LB_description.text = ScriptLocalization.Get(temp,true);
        }
        else
        {
            LB_description.text = temp;
        }
        step = 1;
    }
    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }
}
