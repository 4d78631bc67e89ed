/*
 * Lists the player's personal treasure chests as PersonalChestItem clones and keeps the shared
 * anonymous toggle. Rebuilds are deferred through a dirty flag that Update reads each frame. The
 * flag is set by NotifyUpdate or by any expired record in the last fetched list. The toggle's
 * state is saved per user in PlayerPrefsEx and read back on every rebuild.
 */
using UnityEngine;
using System.Collections.Generic;

public class PersonalChestPage : MonoBehaviour
{
    /// <summary>
    /// Stored per uid. The default of 1 makes the toggle start on (anonymous) for a user with no
    /// saved choice.
    /// </summary>
    const string KEY_SEND_PERSONAL_CHEST_MODE = "SendPersonalAllianceChestMode";
    [SerializeField]
    UIToggle _ToggleAnonymous;
    [SerializeField]
    UIScrollView _ScrollView;
    [SerializeField]
    UITable _Container;

    [SerializeField]
    GameObject _RootHaveNoRecord;

    [SerializeField]
    PersonalChestItem _PersonalChestItemTemplate;


    protected List<PersonalChestItem> _AllPersonalChestItem = new List<PersonalChestItem>();
    /// <summary>
    /// Several NotifyUpdate calls in one frame lead to a single rebuild on the next Update.
    /// </summary>
    bool _needUpdate = false;

    List<DB.UserTreasureChestData> _allUserTreasureChestData;
    public void NotifyUpdate()
    {
        _needUpdate = true;
    }

    protected void Update()
    {
        // Runs before the flag test, so an expired record triggers the rebuild in the same frame.
        CheckExpiredAndUpdate();
        if (_needUpdate)
        {
            _needUpdate = false;
            UpdateUI();
        }
    }

    protected void UpdateUI()
    {
        // Keeps the template itself out of the list. Clones are switched on in
        // CreatePersonalChestItem.
        _PersonalChestItemTemplate.gameObject.SetActive(false);

        var isAnonymous = PlayerPrefsEx.GetIntByUid(KEY_SEND_PERSONAL_CHEST_MODE, 1);
        _ToggleAnonymous.value = isAnonymous == 1;

        UpdatePersonChestItemList();

        // Clearing before adding keeps exactly one listener, however many times UpdateUI runs.
        _ToggleAnonymous.onChange.Clear();
        _ToggleAnonymous.onChange.Add(new EventDelegate(OnToggleAnonymousValueChanged));
    }

    void OnToggleAnonymousValueChanged()
    {
        var isAnonymous = _ToggleAnonymous.value ? 1 : 0;
        PlayerPrefsEx.SetIntByUid(KEY_SEND_PERSONAL_CHEST_MODE, isAnonymous);
        PlayerPrefsEx.Save();
    }

    void CheckExpiredAndUpdate()
    {
        if (_allUserTreasureChestData != null)
        {
            // Stops at the first expired record, since one is enough to request a rebuild.
            foreach (var userTreasureChestData in _allUserTreasureChestData)
            {
                if (userTreasureChestData.Expired)
                {
                    _needUpdate = true;
                    break;
                }
            }
        }
    }


    void UpdatePersonChestItemList()
    {
        DestroyAllPersonalChestItem();
        // Replaces the list that CheckExpiredAndUpdate scans, so later frames check the fresh
        // data.
        _allUserTreasureChestData = DB.DBManager.inst.DB_UserTreasureChest.GetAllUserChest(PlayerData.inst.uid);
        foreach (var userTreasureChestData in _allUserTreasureChestData)
        {
            PersonalChestItem chestItem = CreatePersonalChestItem();
            chestItem.SetData(userTreasureChestData, _ToggleAnonymous);
        }

        _Container.Reposition();
        _ScrollView.ResetPosition();
        // The "no record" root shows only when no item was created.
        _RootHaveNoRecord.SetActive(_AllPersonalChestItem.Count <= 0);
    }

    void DestroyAllPersonalChestItem()
    {
        foreach (PersonalChestItem item in _AllPersonalChestItem)
        {
            // Destroy takes effect at the end of the frame. Unparenting first takes the item out
            // of the container, so Reposition lays out only the new clones.
            item.gameObject.transform.SetParent(null);
            GameObject.Destroy(item.gameObject);
        }
        _AllPersonalChestItem.Clear();
    }

    PersonalChestItem CreatePersonalChestItem()
    {
        GameObject go = GameObject.Instantiate(_PersonalChestItemTemplate.gameObject);
        go.transform.SetParent(_Container.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.SetActive(true);
        PersonalChestItem chestItem = go.GetComponent<PersonalChestItem>();
        _AllPersonalChestItem.Add(chestItem);
        return chestItem;
    }
}
