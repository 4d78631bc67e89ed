/*
 * Lists every hero in the same suit group as the given card, with the group's name in the title.
 * OnOpen stores the card, and OnShow fills the grid by looking up the card's hero config, its suit
 * group and then that group's heroes.
 */
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class HeroCardSuitInfoPopup : Popup {
    [SerializeField]
    private UIGrid _Grid;

    [SerializeField]
    private GameObject _Template;

    [SerializeField] private UILabel _Title;


    protected LegendCardData legendCardData = null;

    void InitParams(Parameter param) {
        if (param == null) return;

        this.legendCardData = param.legendCardData;
    }

    /// <summary>
    /// Any failed lookup returns early and leaves the title and grid as they were.
    /// </summary>
    void InitUI() {
        if (legendCardData == null) return;

        ParliamentHeroInfo heroInfo = ConfigManager.inst.DB_ParliamentHero.Get(legendCardData.LegendId);
        if (heroInfo == null) return;

        ParliamentSuitGroupInfo groupInfo = ConfigManager.inst.DB_ParliamentSuitGroup.Get(heroInfo.heroSuitGroup);
        if (groupInfo == null) return;

        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("0", groupInfo.Name);
        _Title.text = ScriptLocalization.GetWithPara("hero_appoint_group_benefits_name", para);

        List<ParliamentHeroInfo> heroes = ConfigManager.inst.DB_ParliamentHero.GetParliamentHerosBySuit(heroInfo.heroSuitGroup);
        if (heroes == null || heroes.Count == 0) return;

        // Sorted by internalId so the heroes appear in a fixed order on every show.
        heroes.Sort((x, y) => x.internalId.CompareTo(y.internalId));

        // Previous entries are removed before cloning, so showing again does not duplicate them.
        UIUtils.CleanGrid(_Grid);
        foreach (var info in heroes) {
            var go = NGUITools.AddChild(_Grid.gameObject, _Template);
            NGUITools.SetActive(go, true);
            // The template needs children named ParliamentHeroItem, NameLabel and TitleLabel; Find
            // returns null for a missing one and the following GetComponent call throws.
            var item = go.transform.Find("ParliamentHeroItem")
                .GetComponent<ParliamentHeroItem>();
            item.SetData(info);

            var nameLabel = go.transform.Find("NameLabel").GetComponent<UILabel>();
            nameLabel.text = info.Name;
            nameLabel.color = info.QualityColor;

            var titleLabel = go.transform.Find("TitleLabel").GetComponent<UILabel>();
            titleLabel.text = HeroCardUtils.GetHeroTitle(info.internalId);
        }

        _Grid.Reposition();
    }

    void Dispose() {
    }

    public void OnCloseClicked() {
        UIManager.inst.ClosePopup(ID);
    }

    override public void OnOpen(UIControler.UIParameter orgParam) {
        base.OnOpen(orgParam);
        InitParams(orgParam as Parameter);
    }

    override public void OnShow(UIControler.UIParameter orgParam) {
        base.OnShow(orgParam);
        InitUI();
    }

    override public void OnClose(UIControler.UIParameter orgParam) {
        Dispose();
        base.OnClose(orgParam);
    }
    
    public new class Parameter : Popup.PopupParameter {
        public LegendCardData legendCardData;
    }
}
