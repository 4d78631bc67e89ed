/*
 * Shows the player's heroes for one parliament title tab, or all their hero fragments on the tabs
 * past the title tabs. OnShow reads the optional parameter and then calls Initialize, which
 * restores the last picked tab, builds its rows, subscribes to tab changes and legend card
 * updates, and can scroll to a summonable hero. One GameObjectPool serves both views: each Show
 * method initializes it with its own prefab and root, releases every existing row into it, and
 * then takes new rows. Any legend card update rebuilds the selected tab. OnHide unsubscribes and
 * returns all rows to the pool.
 */
using DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;

public class HeroInventoryDlg : Dialog
{
    /// <summary>
    /// Tab indices above this count select the fragment view; index 0 lists every hero, and 1
    /// through 8 list only the heroes with that parliament position.
    /// </summary>
    private const int HERO_TITLES_COUNT = 8;

    [SerializeField]
    private UIScrollView _heroScrollView;

    [SerializeField]
    private UITable _heroTable;

    [SerializeField]
    private GameObject _heroItemPrefab;

    [SerializeField]
    private GameObject _heroItemRoot;

    [SerializeField]
    private UILabel _noHeroHintText;

    [SerializeField]
    private UIScrollView _heroFragmentScrollView;

    [SerializeField]
    private UITable _heroFragmentTable;

    [SerializeField]
    private GameObject _heroFragmentPrefab;

    [SerializeField]
    private GameObject _heroFragmentRoot;

    [SerializeField]
    private UILabel _noHeroFragmentHintText;

    [SerializeField]
    private GameObject _leftHeroFragmentRoot;

    [SerializeField]
    private ParliamentHeroItem _leftHeroFragmentItem;
    
    [SerializeField]
    private UILabel _leftHeroFragmentName;

    [SerializeField]
    private UILabel _leftHeroFragmentDesc;

    [SerializeField]
    private GameObject _heroInfoRoot;

    [SerializeField]
    private GameObject _heroFragmentInfoRoot;

    [SerializeField]
    private EquipmentForgeTabBar _tabBar;

    /// <summary>
    /// Keyed by the hero's index in the list being displayed, so the keys skip heroes that produced
    /// no slot; ClearAllData empties both dictionaries.
    /// </summary>
    private Dictionary<int, HeroInventorySlot> _itemDict = new Dictionary<int, HeroInventorySlot>();

    private Dictionary<int, HeroInventoryFragmentSlot> _itemFragmentDict = new Dictionary<int, HeroInventoryFragmentSlot>();

    /// <summary>
    /// Both views share this pool, and each Show method initializes it with its own prefab and root
    /// before building rows.
    /// </summary>
    private GameObjectPool _itemPool = new GameObjectPool();

    /// <summary>
    /// Never reset on hide, so reopening the dialog returns to the last tab picked; -1 means no tab
    /// has been picked yet.
    /// </summary>
    private int _tabPickedIndex = -1;

    // shows summonable hero on the top of the list(first position) when the Dlg is hide and back to the top of the screen
    private bool _topShowSummonableHero = false;

    public class Parameter : Dialog.DialogParameter
    {
        /// <summary>
        /// Set by the caller to scroll the first summonable hero into view once, after the list is
        /// built.
        /// </summary>
        public bool topShowSummonableHero = false;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter param = orgParam as Parameter;

        // A missing or differently typed parameter leaves the flag at its previous value.
        if (param != null)
        {
            _topShowSummonableHero = param.topShowSummonableHero;
        }

        Initialize();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        // Unsubscribing here stops card updates from rebuilding rows while the dialog is hidden.
        RemoveEventHandler();
        ClearAllData();
    }

    private void Initialize()
    {
        // The content is built by a direct call because the tab handler is only subscribed
        // afterwards, in AddEventHandler.
        _tabBar.SelectedIndex = _tabPickedIndex >= 0 ? _tabPickedIndex : 0;
        HandleTabSelected(_tabBar.SelectedIndex);

        AddEventHandler();

        if (_topShowSummonableHero)
        {
            // The flag is cleared first so the scroll happens once per request, and the scroll
            // runs after HandleTabSelected has laid out the rows whose positions it reads.
            _topShowSummonableHero = false;
            CheckSummonableHero2TopShow();
        }
    }

    /// <summary>
    /// Finds the first summonable slot in the dictionary's enumeration and springs the scroll view
    /// by that slot's y offset from the first slot, plus a 50-unit margin. Example: with the first
    /// slot at y 0 and the summonable slot at y -300, the distance is -250, so the panel springs to
    /// y 250 with strength 13.
    /// </summary>
    private void CheckSummonableHero2TopShow()
    {
        foreach (var each in _itemDict)
        {
            if (each.Value.HeroSummonable)
            {
                float offsetYToShow = 50.0f;

                HeroInventorySlot firstSlot = _itemDict.Values.First();
                float yMoveDistance = (each.Value.transform.localPosition.y - firstSlot.transform.localPosition.y) + offsetYToShow;

                SpringPanel.Begin(_heroScrollView.gameObject,
                    new Vector3(_heroScrollView.transform.localPosition.x, -yMoveDistance),
                    13.0f);
                break;
            }
        }
    }

    /// <summary>
    /// Branches on the tab bar's current SelectedIndex, then records index as the tab to restore.
    /// Index 9 or more shows fragments, and any lower index shows heroes for that title position.
    /// </summary>
    private void HandleTabSelected(int index)
    {
        if (_tabBar.SelectedIndex > HERO_TITLES_COUNT)//Fragment
        {
            ShowHeroFragment();
        }
        else//hero
        {
            ShowHeroContent(_tabBar.SelectedIndex);
        }
        _tabPickedIndex = index;
    }

    private void UpdateUI()
    {
        ShowHeroContent();
    }

    /// <summary>
    /// Rebuilds the hero list. An owned hero gets a slot built from its legend card, an unowned
    /// hero with a positive ChipCount gets a summonable slot built from its config, and any other
    /// hero gets no slot. A position of 0 or less lists all heroes; a position of 3 keeps only the
    /// heroes whose ParliamentPosition is 3.
    /// </summary>
    private void ShowHeroContent(int heroTitlePosition=0)
    {
        _itemPool.Initialize(_heroItemPrefab, _heroItemRoot);
        NGUITools.SetActive(_heroInfoRoot, true);
        NGUITools.SetActive(_heroFragmentInfoRoot, false);

        // Releases the rows of both views into the pool that was just initialized, before new rows
        // are taken from it.
        ClearAllData();
        List<ParliamentHeroInfo> allParliamentHeroInfo = ConfigManager.inst.DB_ParliamentHero.GetParliamentHeroInfoList();
        List<ParliamentHeroInfo> parliamentHeroInfos = heroTitlePosition<=0?allParliamentHeroInfo:allParliamentHeroInfo.FindAll(x => x.ParliamentPosition==heroTitlePosition);
        List<LegendCardData> legendCards = DBManager.inst.DB_LegendCard.GetLegendCardDataListByUid(PlayerData.inst.uid);
        
        if (parliamentHeroInfos != null)
        {
            for (int i=0; i < parliamentHeroInfos.Count; i++)
            {
                var heroInfo = parliamentHeroInfos[i];
                // Ownership is matched by comparing each card's LegendId with the config entry's
                // internalId, and a null card list treats every hero as unowned.
                LegendCardData hero = legendCards != null ? legendCards.Find(x => x.LegendId == heroInfo.internalId) : null;
                if (hero != null)
                {
                    HeroInventorySlot slot = CreateItemRenderer(hero);
                    _itemDict.Add(i, slot);
                }
                else
                {
                    // show the summonable heroes
                    if (heroInfo.ChipCount > 0)
                    {
                        HeroInventorySlot slot = CreateItemRenderer(heroInfo);
                        _itemDict.Add(i, slot);
                    }
                    
                }
            }
        }

        // The hint uses different wording for the all-heroes tab and for a filtered tab, and its
        // parent is shown only when no slot was created.
        _noHeroHintText.text = heroTitlePosition<=0 ? Utils.XLAT("hero_no_heroes_description") : Utils.XLAT("hero_no_heroes_type_description");
        NGUITools.SetActive(_noHeroHintText.transform.parent.gameObject, _itemDict.Count <= 0);
        Reposition();
    }

    /// <summary>
    /// Rebuilds the fragment list with one row for each hero whose ChipCount is positive. The first
    /// such row is selected into the left detail panel, and that panel stays hidden when there is
    /// no row.
    /// </summary>
    private void ShowHeroFragment()
    {
        _itemPool.Initialize(_heroFragmentPrefab, _heroFragmentRoot);
        NGUITools.SetActive(_heroInfoRoot, false);
        NGUITools.SetActive(_heroFragmentInfoRoot, true);
        NGUITools.SetActive(_leftHeroFragmentRoot,false);
        ClearAllData();
        List<ParliamentHeroInfo> allParliamentHeroInfos = ConfigManager.inst.DB_ParliamentHero.GetParliamentHeroInfoList();
        List<ParliamentHeroInfo> parliamentHeroInfos = allParliamentHeroInfos;

        if (parliamentHeroInfos != null && parliamentHeroInfos.Count>0)
        {
            // List.Sort reorders the list returned by the config in place: quality descending,
            // then internalId ascending. Example: quality 5 comes before quality 3, and two heroes
            // of equal quality are ordered id 101 before id 205.
            parliamentHeroInfos.Sort(delegate(ParliamentHeroInfo a, ParliamentHeroInfo b)
            {
                if(b.quality.CompareTo(a.quality)!=0)
                {
                    return b.quality.CompareTo(a.quality);
                }
                else
                {
                    return a.internalId.CompareTo(b.internalId);
                }
            });

            bool isFirstShowFragmentInfo = false;
            for (int i = 0; i < parliamentHeroInfos.Count; i++)
            {
                if (parliamentHeroInfos[i].ChipCount > 0)
                {
                    HeroInventoryFragmentSlot slot = CreateFragmentItemRenderer(parliamentHeroInfos[i]);
                    _itemFragmentDict.Add(i, slot);
                    // Only the first row created is auto-selected.
                    if (!isFirstShowFragmentInfo)
                    {
                        ShowFirstFragment(parliamentHeroInfos[i]);
                    }
                    isFirstShowFragmentInfo = true;
                }
            }
        }

        NGUITools.SetActive(_noHeroFragmentHintText.transform.parent.gameObject, _itemFragmentDict.Count <= 0);
        Reposition(false);
    }

    private void ClearAllData()
    {
        ClearData(true);
        ClearData(false);
    }
    /// <summary>
    /// Deactivates each row and returns it to the pool. Fragment rows first drop this dialog's
    /// press handler, because CreateFragmentItemRenderer adds the handler again whenever a pooled
    /// row is reused.
    /// </summary>
    private void ClearData(bool isHeroCard=true)
    {
        if(isHeroCard)
        {
            foreach (var pair in _itemDict)
            {
                GameObject child = pair.Value.gameObject;
                child.SetActive(false);
                _itemPool.Release(child);
            }
            _itemDict.Clear();
        }
        else
        {
            foreach (var pair in _itemFragmentDict)
            {
                pair.Value.OnFragmentPressed -= OnFragmentPressed;
                GameObject child = pair.Value.gameObject;
                child.SetActive(false);
                _itemPool.Release(child);
            }
            _itemFragmentDict.Clear();
        }
        _itemPool.Clear();
    }

    /// <summary>
    /// Lays out the chosen table immediately and resets its scroll view to the start. The scroll
    /// view is then toggled inactive and active again, so its components run their disable and
    /// enable callbacks.
    /// </summary>
    private void Reposition(bool isHeroCard=true)
    {
        if (isHeroCard)
        {
            _heroTable.repositionNow = true;
            _heroTable.Reposition();
            _heroScrollView.ResetPosition();
            _heroScrollView.gameObject.SetActive(false);
            _heroScrollView.gameObject.SetActive(true);
        }
        else
        {
            _heroFragmentTable.repositionNow = true;
            _heroFragmentTable.Reposition();
            _heroFragmentScrollView.ResetPosition();
            _heroFragmentScrollView.gameObject.SetActive(false);
            _heroFragmentScrollView.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Takes a pooled row under the hero table and fills it from an owned hero's card.
    /// </summary>
    private HeroInventorySlot CreateItemRenderer(LegendCardData legendCardData)
    {
        GameObject child = _itemPool.AddChild(_heroTable.gameObject);
        child.SetActive(true);
        HeroInventorySlot slot = child.GetComponent<HeroInventorySlot>();
        slot.SetData(legendCardData);
        return slot;
    }

    /// <summary>
    /// Takes a pooled row under the hero table and fills it for an unowned hero from its config
    /// entry.
    /// </summary>
    private HeroInventorySlot CreateItemRenderer(ParliamentHeroInfo heroInfo)
    {
        GameObject child = _itemPool.AddChild(_heroTable.gameObject);
        child.SetActive(true);
        HeroInventorySlot slot = child.GetComponent<HeroInventorySlot>();
        slot.SetData(heroInfo);
        return slot;
    }

    private HeroInventoryFragmentSlot CreateFragmentItemRenderer(ParliamentHeroInfo heroInfo)
    {
        GameObject child = _itemPool.AddChild(_heroFragmentTable.gameObject);
        child.SetActive(true);
        HeroInventoryFragmentSlot slot = child.GetComponent<HeroInventoryFragmentSlot>();
        slot.SetData(heroInfo);
        slot.OnFragmentPressed += OnFragmentPressed;
        return slot;
    }

    private void ShowFirstFragment(ParliamentHeroInfo heroInfo)
    {
        if(heroInfo!=null)
        {
            OnFragmentPressed(heroInfo);
        }
    }

    /// <summary>
    /// Highlights the row whose hero matches by reference and clears the highlight on the rest. It
    /// then fills the left panel with the chip item's localized name, colored by quality, and its
    /// description. If the item is missing from config, the labels keep their previous text; a null
    /// hero only clears the highlights.
    /// </summary>
    private void OnFragmentPressed(ParliamentHeroInfo heroInfo)
    {
        foreach (var pair in _itemFragmentDict)
        {
            pair.Value.RefreshUI(heroInfo);
        }

        if (heroInfo != null)
        {
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(heroInfo.chipItem);
            if (itemInfo != null)
            {
                _leftHeroFragmentName.text = itemInfo.LocName;
                _leftHeroFragmentName.color = heroInfo.QualityColor;
                _leftHeroFragmentDesc.text = itemInfo.LocDescription;
            }
            _leftHeroFragmentItem.SetFragmentData(heroInfo, false);
            NGUITools.SetActive(_leftHeroFragmentRoot, true);
        }
    }

    /// <summary>
    /// Any legend card update, for any card, rebuilds whichever tab is currently selected.
    /// </summary>
    private void OnLegendCardDataUpdated(LegendCardData legendCardData)
    {
        HandleTabSelected(_tabBar.SelectedIndex);
    }

    /// <summary>
    /// Paired with RemoveEventHandler in OnHide, so each show holds exactly one subscription to
    /// each event.
    /// </summary>
    private void AddEventHandler()
    {
        _tabBar.OnSelectedHandler += HandleTabSelected;
        DBManager.inst.DB_LegendCard.onDataUpdate += OnLegendCardDataUpdated;
    }

    private void RemoveEventHandler()
    {
        _tabBar.OnSelectedHandler -= HandleTabSelected;
        DBManager.inst.DB_LegendCard.onDataUpdate -= OnLegendCardDataUpdated;
    }
}
