/*
 * Shows a popup that sets the player's benefits beside those of a scouted enemy, in up to four
 * titled sections. OnOpen copies the enemy header data, the per-section status flags and four
 * dictionaries from the Parameter. OnShow then calls Init, which fills both headers and adds one
 * cloned row per section to the table before repositioning it. A section is left out when its
 * dictionary is null or empty, or when its status flag equals 1 (TypeStatus.Status.hide).
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

using UI;

public class ScoutBenefitComparisonPopup : Popup
{

    public UITexture selfIcon;

    public UILabel selfName;

    public UITexture otherIcon;

    public UILabel otherName;

    public UITable table;
    public GameObject template;


    protected EnemyBaseInfo enemyBaseInfo;
    protected TypeStatus typeStatus;

    protected Dictionary<string, BenefitComparisonElement> researchElements;
    protected Dictionary<string, BenefitComparisonElement> equipmentElements;
    protected Dictionary<string, BenefitComparisonElement> talentElements;
    protected Dictionary<string, BenefitComparisonElement> buildingElements;

    private void Init()
    {
        // With no enemy info, only the enemy icon is hidden and Init returns here, so the player's
        // header and all four sections are never drawn.
        if (enemyBaseInfo == null)
        {
            NGUITools.SetActive(otherIcon.gameObject, false);
            return;
        }
        else
        {
            // The portrait string goes through int.Parse, so a non-numeric value throws before the
            // enemy name is set.
            CustomIconLoader.Instance.requestCustomIcon(otherIcon,
                DB.UserData.BuildPortraitPath(int.Parse(enemyBaseInfo.portrait)), enemyBaseInfo.icon, false);
            otherName.text = enemyBaseInfo.name;
        }

        var userData = PlayerData.inst.userData;
        selfName.text = userData.userName_Alliance_Name;
        CustomIconLoader.Instance.requestCustomIcon(selfIcon,
          DB.UserData.BuildPortraitPath(userData.portrait), userData.Icon, false);
        // The call order fixes the row order in the table: research, talents, equipment,
        // buildings. Reposition comes last so that it lays out every row just added.
        DrawResearchComparison();
        DrawTalentComparison();
        DrawEquipmentComparison();
        DrawBuildingComparison();
        table.Reposition();
    }

    private void DrawResearchComparison()
    {
        // typeStatus is read only after both dictionary checks pass, so a null typeStatus matters
        // only when this section has entries.
        if (researchElements == null || researchElements.Count == 0 || typeStatus.researchStatus == 1)
            return;
        // The clone takes the template's active state, so it is activated explicitly before its
        // component is fed.
        GameObject gameObject = NGUITools.AddChild(table.gameObject, template);
        NGUITools.SetActive(gameObject, true);
        var comp = gameObject.GetComponent<BenefitComparisonComponent>();
        // The second argument is the localization key for the section title.
        comp.FeedData(new BenefitComparisonComponentData(researchElements, "id_uppercase_research"));
    }

    private void DrawEquipmentComparison()
    {
        if (equipmentElements == null || equipmentElements.Count == 0 || typeStatus.equipmentStatus == 1)
            return;
        GameObject gameObject = NGUITools.AddChild(table.gameObject, template);
        NGUITools.SetActive(gameObject, true);
        var comp = gameObject.GetComponent<BenefitComparisonComponent>();
        comp.FeedData(new BenefitComparisonComponentData(equipmentElements, "id_uppercase_equipment"));
    }

    private void DrawBuildingComparison()
    {
        if (buildingElements == null || buildingElements.Count == 0 || typeStatus.buildingStatus == 1)
            return;
        GameObject gameObject = NGUITools.AddChild(table.gameObject, template);
        NGUITools.SetActive(gameObject, true);
        var comp = gameObject.GetComponent<BenefitComparisonComponent>();
        comp.FeedData(new BenefitComparisonComponentData(buildingElements, "mail_scout_report_uppercase_buildings_subtitle"));
    }

    private void DrawTalentComparison()
    {
        if (talentElements == null || talentElements.Count == 0 || typeStatus.talentStatus == 1)
            return;
        GameObject gameObject = NGUITools.AddChild(table.gameObject, template);
        NGUITools.SetActive(gameObject, true);
        var comp = gameObject.GetComponent<BenefitComparisonComponent>();
        comp.FeedData(new BenefitComparisonComponentData(talentElements, "id_uppercase_lord_talents"));
    }

    private void Dispose()
    {

    }

    public void OnCloseBtnClick()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // orgParam must be a Parameter, because the as-cast yields null for any other type and the
        // field reads would then throw.
        enemyBaseInfo = (orgParam as Parameter).enemyBaseInfo;
        typeStatus = (orgParam as Parameter).typeStatus;

        // The Parameter field is spelled reseachElements and feeds researchElements here.
        researchElements = (orgParam as Parameter).reseachElements;
        equipmentElements = (orgParam as Parameter).equipmentElements;
        talentElements = (orgParam as Parameter).talentElements;
        buildingElements = (orgParam as Parameter).buildingElements;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Init needs the data from OnOpen, so it runs only after OnOpen has set the fields.
        Init();
    }



    public override void OnClose(UIControler.UIParameter orgParam)
    {
        Dispose();
        base.OnClose(orgParam);
    }


    /// <summary>
    /// Carries the data the opener supplies. Each string-keyed dictionary becomes one section,
    /// shown only when it is non-null and non-empty.
    /// </summary>
    public class Parameter : Popup.PopupParameter
    {
        public EnemyBaseInfo enemyBaseInfo;
        public TypeStatus typeStatus;

        public Dictionary<string, BenefitComparisonElement> reseachElements;
        public Dictionary<string, BenefitComparisonElement> equipmentElements;
        public Dictionary<string, BenefitComparisonElement> talentElements;
        public Dictionary<string, BenefitComparisonElement> buildingElements;
    }

    public class EnemyBaseInfo
    {
        public string portrait;
        public string icon;
        public string name;
    }

    /// <summary>
    /// Holds one int flag per section, each compared with 1 (Status.hide) before that section is
    /// drawn.
    /// </summary>
    public class TypeStatus
    {
        /// <summary>
        /// A section whose status is hide is left out of the comparison.
        /// </summary>
        public enum Status
        {
            hide = 1,
        }

        public int talentStatus;
        public int equipmentStatus;
        public int researchStatus;
        public int buildingStatus;
    }

}
