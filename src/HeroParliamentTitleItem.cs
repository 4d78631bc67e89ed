/*
 * Renders one council position: its title, a civil or military background, and either an empty
 * slot or the assigned hero. Init reads the position from HeroParliamentTitleItemData and starts
 * in the empty state. The dialog then calls UpdateAssignedData with the card at this position, or
 * null. Clicking an unlocked position opens the assignment dialog for that position.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using DB;

public class HeroParliamentTitleItem : ComponentRenderBase 
{
    [SerializeField]
    private GameObject _UnassaignedCaseGo;
    [SerializeField]
    private ParliamentHeroItem _HeroItem;
    [SerializeField]
    private UILabel _TitleLabel;
    [SerializeField]
    private UILabel _NameLabel;
    [SerializeField]
    private UILabel _UnlockLabel;
    [SerializeField]
    private GameObject _CivilBg;
    [SerializeField]
    private GameObject _MilitaryBg;

    private LegendCardData legendCardData;
    /// <summary>
    /// Set by Init and needed by the empty state, GetTitlePosition and OnItemClicked, so those work
    /// only after Init has received valid data.
    /// </summary>
    private ParliamentInfo info;

    public void UpdateAssignedData(LegendCardData cardData)
    {
        if (cardData == null)
        {
            SetupEmptySlot();
        }
        else
        {
            SetupHeroSlot(cardData);
        }
    }

   
    public override void Init()
    {
        base.Init();
        HeroParliamentTitleItemData componenData = data as HeroParliamentTitleItemData;
        if (componenData == null)
            return;

        info = componenData.ParliamentInfo;
        if (info == null)
            return;

        _TitleLabel.text = info.Name;
        // Each background is shown only for its matching positionType, so any other value leaves
        // both hidden.
        NGUITools.SetActive(_CivilBg, info.positionType == (int)ParliamentPositionType.Civil);
        NGUITools.SetActive(_MilitaryBg, info.positionType == (int)ParliamentPositionType.Military);

        SetupEmptySlot();
    }

    /// <summary>
    /// A position is unlocked once the stronghold level reaches unlockLevel. A locked position
    /// shows the required level in _UnlockLabel; an unlocked one hides that label's parent object.
    /// </summary>
    private void SetupEmptySlot()
    {
        NGUITools.SetActive(_UnassaignedCaseGo, true);
        NGUITools.SetActive(_HeroItem.gameObject, false);
        bool unlocked = PlayerData.inst.CityData.mStronghold.mLevel >= info.unlockLevel;
        _NameLabel.text = unlocked ? Utils.XLAT("hero_council_position_vacant") : Utils.XLAT("hero_council_position_locked");

        if(!unlocked)
        {
            Dictionary<string, string> term = new Dictionary<string, string>();
            term.Add("num", info.unlockLevel.ToString());
            string unlockLevelInfo = ScriptLocalization.GetWithPara("tavern_daily_rewards_unlock_requirement", term, true);
            if (unlockLevelInfo != null)
            {
                _UnlockLabel.text = unlockLevelInfo;
            }
        }
        else
        {
            NGUITools.SetActive(_UnlockLabel.transform.parent.gameObject, false);
        }

         // Expects children named "PlusIcon" and "Texture" under the empty-case object.
         GameObject plusIcon = _UnassaignedCaseGo.transform.Find("PlusIcon").gameObject;
        NGUITools.SetActive(plusIcon, HeroCardUtils.ShouldPositionShowPlus(this.info));

        UITexture tex = _UnassaignedCaseGo.transform.Find("Texture").GetComponent<UITexture>();
        if (tex != null)
        {
            BuilderFactory.Instance.HandyBuild(tex, this.info.ImagePath, null, true, false);
        }
    }

    private void SetupHeroSlot(LegendCardData heroData)
    {
        NGUITools.SetActive(_UnassaignedCaseGo, false);
        NGUITools.SetActive(_HeroItem.gameObject, true);

        _HeroItem.SetData(heroData);

        // If the hero template is missing, the name label keeps whatever text it had before.
        ParliamentHeroInfo hero = ConfigManager.inst.DB_ParliamentHero.Get(heroData.LegendId);
        if (hero == null)
            return;

        _NameLabel.text = hero.Name;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    public int GetTitlePosition()
    {
        return info.GetPosition();
    }

    /// <summary>
    /// Uses the same unlock test as the empty slot, so clicks on locked positions do nothing.
    /// </summary>
    public void OnItemClicked()
    {
        bool unlocked = PlayerData.inst.CityData.mStronghold.mLevel >= info.unlockLevel;
        if(unlocked)
        {
            UI.UIManager.inst.OpenDlg("HeroCard/HeroPositionAssignDlg", new HeroPositionAssignDlg.Parameter { heroPosition = GetTitlePosition() }, true, true, true);
        }
        
    }
}

public class HeroParliamentTitleItemData : IComponentData
{
    private ParliamentInfo parliamentInfo;

    public HeroParliamentTitleItemData(ParliamentInfo info)
    {
        parliamentInfo = info;
    }

    public ParliamentInfo ParliamentInfo
    {
        get { return parliamentInfo; }
    }
}
