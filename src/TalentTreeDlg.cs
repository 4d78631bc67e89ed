using System.Collections.Generic;
using UnityEngine;
using UI;

/// <summary>
/// The lord's talent tree, opened by the profile's skill button: the nodes of one tree of the talent
/// tree table, each a slot showing the player's level of that talent, with lines to the talents it
/// requires; the player's points left above. A slot's tap opens its TalentEnhanceDlg.
/// </summary>
public class TalentTreeDlg : Dialog
{
    /// <summary>
    /// A slot stands at x 400 + 230 * tier and y 180 * (row - 2), the cells TalentLine draws between.
    /// </summary>
    public const int FIRST_SLOT_DELTA = 400;
    public const int SLOT_HER_STEP = 230;
    public const int SLOT_VET_STEP = 180;
    public const string ENHANCE_POPUP = "Talent/TalentEnhanceDlg";

    public UILabel talentLeftPoint;
    public Transform slotsParent;
    public TalentSlot talentSlotOrg;
    public Transform linesParent;
    public TalentLine lineOrg;

    private readonly List<TalentSlot> slots = new List<TalentSlot>();
    private readonly List<TalentLine> lines = new List<TalentLine>();
    private int treeIndex = 1;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        FreshTreeData();
    }

    /// <summary>
    /// While open, the tree redraws when the player's talents or the lord's points change (a point spent).
    /// </summary>
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        DB.DBManager.inst.DB_Talent.onDataChanged += FreshTreeData;
        DB.DBManager.inst.DB_hero.onDataChanged += OnHeroChanged;
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        DB.DBManager.inst.DB_Talent.onDataChanged -= FreshTreeData;
        DB.DBManager.inst.DB_hero.onDataChanged -= OnHeroChanged;
    }

    private void OnHeroChanged(long uid)
    {
        if (uid == PlayerData.inst.uid)
            FreshTreeData();
    }

    /// <summary>
    /// Lays the tree's nodes (trees are numbered from 1) on slots made once and kept.
    /// </summary>
    private void FreshTreeData()
    {
        DB.HeroData playerHero = DB.DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        if (playerHero != null)
            talentLeftPoint.text = string.Format("{0}: {1}", Utils.XLAT("player_profile_skill_points"), playerHero.skill_points);

        List<TalentTreeInfo> talents = ConfigManager.inst.DB_TalentTree.GetTalentsByTreeIndex(treeIndex) ?? new List<TalentTreeInfo>();
        for (int i = 0; i < lines.Count; i++)
            lines[i].gameObject.SetActive(false);
        int usedLines = 0;
        for (int i = 0; i < talents.Count; i++)
        {
            if (i == slots.Count)
            {
                GameObject go = NGUITools.AddChild(slotsParent.gameObject, talentSlotOrg.gameObject);
                TalentSlot made = go.GetComponent<TalentSlot>();
                EventDelegate.Add(made.panel.icon.GetComponent<UIButton>().onClick, delegate { OnTalentSlotClick(made.talentTreeId); });
                slots.Add(made);
            }
            TalentTreeInfo info = talents[i];
            TalentSlot slot = slots[i];
            slot.gameObject.SetActive(true);
            slot.name = "Talent_slot_" + info.internalId;
            slot.talentTreeId = info.internalId;
            slot.transform.localPosition = new Vector3(FIRST_SLOT_DELTA + SLOT_HER_STEP * info.tier, SLOT_VET_STEP * (info.row - 2), 0);

            // A line to each required talent, lit when this node is learned and the required one owned.
            bool learned = ConfigManager.inst.DB_PlayerTalent.GetCurrentLevelTalentByTalentTreeId(info.internalId) != null;
            foreach (string requireId in ConfigManager.inst.DB_PlayerTalent.GetRequirementsByTalentTreeId(info.internalId).requires.Keys)
            {
                PlayerTalentInfo required = ConfigManager.inst.DB_PlayerTalent.GetPlayerTalentInfo(int.Parse(requireId));
                TalentTreeInfo start = ConfigManager.inst.DB_TalentTree.GetTalentTreeInfo(required.talentTreeInternalId);
                if (usedLines == lines.Count)
                    lines.Add(NGUITools.AddChild(linesParent.gameObject, lineOrg.gameObject).GetComponent<TalentLine>());
                lines[usedLines].gameObject.SetActive(true);
                lines[usedLines].SetPosition(info.tier, info.row, start.tier, start.row, learned && DB.DBManager.inst.DB_Talent.IsTalentOwned(required.internalId));
                usedLines++;
            }
        }
        for (int i = talents.Count; i < slots.Count; i++)
            slots[i].gameObject.SetActive(false);
    }

    public void OnTalentSlotClick(int talentTreeId)
    {
        TalentEnhanceDlg popup = UIManager.inst.OpenPopup(ENHANCE_POPUP, new TalentEnhanceDlg.Parameter { talentTreeId = talentTreeId }) as TalentEnhanceDlg;
        if (popup != null)
            popup.onTalentLvlUpFull = delegate { FreshTreeData(); };
    }
}
