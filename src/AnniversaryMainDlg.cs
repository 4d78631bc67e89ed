/*
 * Dialog that lists the anniversary sections as catalog entries and shows the view for the
 * selected one. OnShow takes the initially selected type from its Parameter and builds an entry
 * for each section whose time window contains server time. Entries come from a GameObjectPool and
 * are kept in _catalogItemDict under fixed keys 0–3; ClearCatalogData unsubscribes and releases
 * them on rebuild and on hide. Clicking an entry hides every view, then shows the matching one.
 * While shown, data updates close the dialog once AnniversaryManager's end time has passed.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
public class AnniversaryMainDlg : Dialog
{
    public class Parameter : DialogParameter
    {
        /// <summary>
        /// Section whose entry is marked selected when the catalog is built.
        /// </summary>
        public AnniversaryCatalog.CatalogType catalogType;
    }
    [SerializeField] private AnniversaryIapView _iapView;
    [SerializeField] private UIScrollView _catalogScrollView;
    [SerializeField] private UITable _catalogTable;
    [SerializeField] private GameObject _catalogItemPrefab;
    [SerializeField] private GameObject _catalogItemRoot;
    [SerializeField] private AnniversaryKingArena _kingArena;
    [SerializeField] private NewLordController _newLord;
    [SerializeField] private CommunityEventsController _communityEvent;
    /// <summary>
    /// Passed to each entry as its selected flag. A show without a Parameter keeps the value from
    /// the previous show or the enum default. Updated on every click.
    /// </summary>
    private AnniversaryCatalog.CatalogType _defaultCatalogType;
    /// <summary>
    /// Fixed keys per section (0 IAP, 1 tournament, 2 new skin, 3 community) so each section
    /// appears at most once.
    /// </summary>
    private Dictionary<int, AnniversaryCatalog> _catalogItemDict = new Dictionary<int, AnniversaryCatalog>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        if (param != null)
        {
            _defaultCatalogType = param.catalogType;
        }
        UpdateCatalog();
        // Paired with the removal in OnHide so repeated shows do not stack handlers.
        AnniversaryManager.Instance.OnDataUpdate += OnDataChange;
    }

    void OnDataChange()
    {
		// Closes the dialog once AnniversaryManager's EndTime is reached; earlier updates are
		// ignored.
		if(AnniversaryManager.Instance.EndTime <= NetServerTime.inst.ServerTimestamp)
		{
			UIManager.inst.CloseDlg(null);
		}
	}

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        HideAllView();
        ClearCatalogData();
        AnniversaryManager.Instance.OnDataUpdate -= OnDataChange;
    }

    void UpdateCatalog()
    {
        // Clearing first keeps the keyed Add calls below from throwing on a rebuild.
        ClearCatalogData();
        //Begin generate catalog
        string catalogName = string.Empty;
        if (AnniversaryIapPayload.Instance.ShouldShowAnnvIap)
        {
            // IAP and tournament entries both format the champion start and end keys with EndTime
            // as the third argument; the skin and community entries pass 0 instead.
            catalogName = string.Format("{0}\n{1}", Utils.XLAT("event_1_year_celebration_carnival_name"), AnniversaryIapPayload.Instance.FormatTimeStamp("anniversary_champion_start_time", "anniversary_champion_end_time", AnniversaryIapPayload.Instance.EndTime));
            AnniversaryCatalog catalog = GenerateCatalogSlot(catalogName, AnniversaryCatalog.CatalogType.IAP_PACKAGE);
            _catalogItemDict.Add(0, catalog);
        }
        if (NetServerTime.inst.ServerTimestamp >= AnniversaryIapPayload.Instance.TournamentShowTime &&
            NetServerTime.inst.ServerTimestamp < AnniversaryIapPayload.Instance.EndTime)
        {
            catalogName = string.Format("{0}\n{1}", Utils.XLAT("event_1_year_celebration_1_year_tournament_name"), AnniversaryIapPayload.Instance.FormatTimeStamp("anniversary_champion_start_time", "anniversary_champion_end_time" , AnniversaryIapPayload.Instance.EndTime));
            AnniversaryCatalog catalog = GenerateCatalogSlot(catalogName, AnniversaryCatalog.CatalogType.TOURNAMENT);
            _catalogItemDict.Add(1, catalog);
        }

        // Each window is half-open: shown from the start timestamp up to, but not at, the end
        // timestamp.
        if (NetServerTime.inst.ServerTimestamp >= AnniversaryIapPayload.Instance.GetTimeStamp("anniversary_player_portrait_start_time") &&
            NetServerTime.inst.ServerTimestamp < AnniversaryIapPayload.Instance.GetTimeStamp("anniversary_player_portrait_end_time"))
        {
            catalogName = string.Format("{0}\n{1}", Utils.XLAT("event_1_year_celebration_new_equipment_name"), AnniversaryIapPayload.Instance.FormatTimeStamp("anniversary_player_portrait_start_time", "anniversary_player_portrait_end_time", 0));
            AnniversaryCatalog catalog = GenerateCatalogSlot(catalogName, AnniversaryCatalog.CatalogType.NEW_SKIN);
            _catalogItemDict.Add(2, catalog);
        }

        if (NetServerTime.inst.ServerTimestamp >= AnniversaryIapPayload.Instance.GetTimeStamp("anniversary_community_start_time") && 
            NetServerTime.inst.ServerTimestamp < AnniversaryIapPayload.Instance.GetTimeStamp("anniversary_community_end_time"))
        {
            catalogName = string.Format("{0}\n{1}", Utils.XLAT("event_1_year_celebration_community_event_name"), AnniversaryIapPayload.Instance.FormatTimeStamp("anniversary_community_start_time", "anniversary_community_end_time", 0));
            AnniversaryCatalog catalog = GenerateCatalogSlot(catalogName, AnniversaryCatalog.CatalogType.COMMUNITY_EVENT);
            _catalogItemDict.Add(3, catalog);
        }

        // Repositions after all entries are added so the table lays out the final set.
        RepositionCatalog();
    }

    AnniversaryCatalog GenerateCatalogSlot(string catalogName, AnniversaryCatalog.CatalogType catalogType)
    {
        _itemPool.Initialize(_catalogItemPrefab, _catalogItemRoot);
        // Pooled objects are parented under the table so UITable lays them out.
        GameObject catalogObj = _itemPool.AddChild(_catalogTable.gameObject);
        NGUITools.SetActive(catalogObj, true);
        AnniversaryCatalog catalog = catalogObj.GetComponent<AnniversaryCatalog>();
        // Only the IAP and tournament entries are flagged as top entries.
        bool isTop = (catalogType == AnniversaryCatalog.CatalogType.IAP_PACKAGE) || (catalogType == AnniversaryCatalog.CatalogType.TOURNAMENT);
        // Subscribed on every generation; ClearCatalogData removes it so a reused pooled object
        // does not fire the handler twice.
        catalog.OnCurrentCatalogClicked += OnCatalogClicked;
        catalog.SetData(catalogName, catalogType, -1, (catalogType == _defaultCatalogType), isTop);
        return catalog;
    }

    void RepositionCatalog()
    {
        _catalogTable.repositionNow = true;
        // Setting repositionNow and calling Reposition applies the layout at once; the scroll view
        // is then reset to its start.
        _catalogTable.Reposition();
        _catalogScrollView.ResetPosition();
    }

    void ClearCatalogData()
    {
        foreach (var item in _catalogItemDict)
        {
            // Unsubscribed before release, because the pooled object can come back in a later
            // GenerateCatalogSlot call.
            item.Value.OnCurrentCatalogClicked -= OnCatalogClicked;
            item.Value.ClearData();
            GameObject go = item.Value.gameObject;
            go.SetActive(false);
            _itemPool.Release(go);
        }
        _catalogItemDict.Clear();
        _itemPool.Clear();
    }

    void OnCatalogClicked(AnniversaryCatalog.CatalogType catalogType, int catalogIndex)
    {
        // Everything is hidden first so only the chosen section's view stays visible.
        HideAllView();

        switch (catalogType)
        {
            case AnniversaryCatalog.CatalogType.IAP_PACKAGE:
                // The IAP view appears only if the server request succeeds; on failure the area
                // stays empty after HideAllView.
                AnniversaryIapPayload.Instance.RequestServerData((ret, data) =>
                {
                    if (ret)
                    {
                        _iapView.Show();
                    }
                });
                break;
            case AnniversaryCatalog.CatalogType.TOURNAMENT:
                ShowTournamentButtons();
                _kingArena.Show();
                break;
            case AnniversaryCatalog.CatalogType.NEW_SKIN:
                _newLord.Show();
                break;
            case AnniversaryCatalog.CatalogType.COMMUNITY_EVENT:
                _communityEvent.Show();
                break;
        }
        // Remembered so a catalog rebuild keeps this entry selected.
        _defaultCatalogType = catalogType;
    }

    void HideAllView()
    {
        _iapView.Hide();
        _kingArena.Hide();
        _newLord.Hide();
        _communityEvent.Hide();
        HideTournamentButtons();
    }

    public void OnOpenRewards()
    {
        UIManager.inst.OpenPopup("Anniversary/AnniversaryKingRewardPopup", null);
    }

    public void OnOpenHistroy()
    {
        AllianceMagicHistoryPopup.Parameter parameter = new AllianceMagicHistoryPopup.Parameter();
        // Reuses the alliance war-log popup, passing the anniversary history action.
        parameter.action = "anniversary:getChallengeHistory";
        parameter.viewMail = true;
        UIManager.inst.OpenPopup("Alliance/AllianceMagicWarLogPop",parameter);
    }

    /// <summary>
    /// Help, history and reward buttons belong only to the tournament view; a missing path is
    /// skipped.
    /// </summary>
    void ShowTournamentButtons()
    {
        Transform t = transform.FindChild("Root/Top/Btn_Help");
        if (t)
        {
            NGUITools.SetActive(t.gameObject, true);
        }

        t = transform.FindChild("Root/Top/Btn_histroy");
        if (t)
        {
            NGUITools.SetActive(t.gameObject, true);
        }

        t = transform.FindChild("Root/Top/Btn_reward");
        if (t)
        {
            NGUITools.SetActive(t.gameObject, true);
        }
    }

    /// <summary>
    /// Mirrors ShowTournamentButtons and runs from HideAllView on every switch and when the dialog
    /// hides.
    /// </summary>
    void HideTournamentButtons()
    {
        Transform t = transform.FindChild("Root/Top/Btn_Help");
        if (t)
        {
            NGUITools.SetActive(t.gameObject, false);
        }

        t = transform.FindChild("Root/Top/Btn_histroy");
        if (t)
        {
            NGUITools.SetActive(t.gameObject, false);
        }

        t = transform.FindChild("Root/Top/Btn_reward");
        if (t)
        {
            NGUITools.SetActive(t.gameObject, false);
        }
    }
}
