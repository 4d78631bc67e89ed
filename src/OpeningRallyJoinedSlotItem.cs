/*
 * Fills one joined rally member row, chosen by slot index, with a fixed portrait, localized name,
 * troop count and four tier-10 unit icons. A click toggles the detail content. After a short delay
 * it resizes the background to the measured bounds, re-adds the parent's collider, lays out the
 * child table again and calls the open callback, which the slot container uses to lay out its own
 * table.
 */
using DB;
using System;
using System.Collections.Generic;
using UnityEngine;

public class OpeningRallyJoinedSlotItem : MonoBehaviour
{
    const string TEXTURE_PATH_PRE = "Texture/Unit/portrait_unit_"; //portrait_xxx
    public UITexture playerIcon;
    public UILabel playerName;
    public UILabel troopsCount;
    public UILabel tip;
    public GameObject OpenContent;

    public UISprite openBg;
    public UISprite normalBg;
    public UITable childContainer;
    bool isOpen = false;
    /// <summary>
    /// True until the first opening; only that first open sizes the background without the extra
    /// 80.
    /// </summary>
    bool fistTime = true;
    public IconGroup skillGroup;

    public System.Action OnOpenCallBackDelegate;

    public void SetData(int index)
    {
        Para pr = new Para();
        // Indices 0, 1, 3, 4 and 5 map to members 1 to 5. Index 2 and any other index fall to
        // default, leaving icon 0, a null name key and count 0. OpeningRallySlotItem calls this
        // only for indices other than 2.
        switch (index)
        {
            case 0:
                pr.iconname = 8;
                pr.name = "intro_rally_member_1";
                pr.troopcount = 300000;
                break;
            case 1:
                pr.iconname = 3;
                pr.name = "intro_rally_member_2";
                pr.troopcount = 300000;
                break;
            case 3:
                pr.iconname = 0;
                pr.name = "intro_rally_member_3";
                pr.troopcount = 300000;
                break;
            case 4:
                pr.iconname = 7;
                pr.name = "intro_rally_member_4";
                pr.troopcount = 300000;
                break;
            case 5:
                pr.iconname = 6;
                pr.name = "intro_rally_member_5";
                pr.troopcount = 300000;
                break;
            default:
                break;
        }
        UpdateUI(pr);

        childContainer.repositionNow = true;
        childContainer.Reposition();
    }
    void UpdateUI(Para pr)
    {
        troopsCount.text = pr.troopcount.ToString();
        playerName.text = I2.Loc.ScriptLocalization.Get(pr.name);
        string path = UserData.GetPortraitIconPath(pr.iconname);
        BuilderFactory.Instance.HandyBuild(playerIcon, path, null);

        skillGroup.CreateIcon(GetSkillIconData());
    }

    /// <summary>
    /// Builds entries in the fixed order infantry, cavalry, ranged, siege. Each is labelled with
    /// the fixed text 100,000 and its tier as a Roman numeral, and its name key is the unit ID
    /// followed by _name.
    /// </summary>
    List<IconData> GetSkillIconData()
    {
        List<IconData> list = new List<IconData>();

        List<Unit_StatisticsInfo> statisticsInfos = new List<Unit_StatisticsInfo>();
        Unit_StatisticsInfo unitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData("infantry_t10");
        statisticsInfos.Add(unitInfo);
        unitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData("cavalry_t10");
        statisticsInfos.Add(unitInfo);
        unitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData("ranged_t10");
        statisticsInfos.Add(unitInfo);
        unitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData("siege_t10");
        statisticsInfos.Add(unitInfo);

        for (int i = 0; i < statisticsInfos.Count; ++i)
        {
            unitInfo = statisticsInfos[i];
            string s = string.Format("{0}{1}", TEXTURE_PATH_PRE, unitInfo.Image);
            string oo = I2.Loc.ScriptLocalization.Get(string.Format("{0}{1}", unitInfo.ID, "_name"));
            string kk = "100,000";
            IconData data = new IconData(s, oo, new string[] { kk, Utils.GetRomaNumeralsBelowTen(unitInfo.Troop_Tier) });
            list.Add(data);
        }

        return list;
    }

    public void OnClickHandler()
    {
        // Clicks on an inactive row are ignored, so the open state cannot flip unseen.
        if (!this.gameObject.activeSelf)
        {
            return;
        }

        isOpen = !isOpen;
        NGUITools.SetActive(OpenContent, isOpen);
        NGUITools.SetActive(normalBg.gameObject, false);

        // Bounds are measured after the delay, with OpenContent already toggled, and the
        // background stays hidden meanwhile. Closed rows get height 255. Open rows take the bounds
        // height, for example 400 on the first open and 480 on later ones.
        Utils.ExecuteInSecs(0.01f, () =>
        {
            if (!isOpen)
            {
                normalBg.height = 255;
            }
            else
            {
                Bounds b = NGUIMath.CalculateRelativeWidgetBounds(this.transform, false);
                if (fistTime)
                {
                    fistTime = false;
                    normalBg.height = (int)b.size.y;
                }
                else
                {
                    normalBg.height = (int)b.size.y + 80;
                }
            }
            NGUITools.SetActive(normalBg.gameObject, true);
            NGUITools.AddWidgetCollider(this.transform.parent.gameObject);
            childContainer.Reposition();

            if (OnOpenCallBackDelegate != null)
            {
                OnOpenCallBackDelegate();
            }
        });
    }

    public void Clear()
    {
        BuilderFactory.Instance.Release(playerIcon);
    }

    public class Para
    {
        public int iconname;
        public string name;
        public int troopcount;
    }
}
