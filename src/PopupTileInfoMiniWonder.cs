/*
 * Shows a mini wonder map tile: its name, description and icon, who occupies it, and the benefits
 * it grants to players and alliances. OnOpen stores the tile and OnShow builds everything from the
 * mini wonder's config row. Which of attack, scout and recall appear depends on ownership and
 * alliance, and all three are enabled only for cities within the wonder's level range. Benefit
 * rows are prefab clones kept in two lists so that the next refresh can destroy them before
 * building new ones.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;
using I2.Loc;
using UI;

public class PopupTileInfoMiniWonder : Dialog
{
    public GameObject m_PlayerPanel;

    public UILabel m_MiniWonderName;
    public UILabel m_Detail;
    public UILabel m_Qualification;
    public UILabel m_AllianceName;
    public UILabel m_UserName;

    public AllianceSymbol m_AllianceSymbol;

    public UIButton m_ProfileButton;
    public UIButton m_AttackButton;
    public UIButton m_ScoutButton;
    public UIButton m_RecallButton;

    public UISprite m_MiniWonderIcon;

    public UIGrid m_Grid;
    public UIScrollView m_ScrollView;

    public UITable m_Benefit;
    public UITable m_BenefitForPlayer;
    public UITable m_BenefitForAlliance;

    public GameObject m_BenefitRenderer;

    private TileData m_TileData;

    /// <summary>
    /// Renderers created for the previous tile; each refresh destroys and rebuilds them.
    /// </summary>
    private List<BenefitItemRenderer> m_ForPlayerList = new List<BenefitItemRenderer>();
    private List<BenefitItemRenderer> m_ForAllianceList = new List<BenefitItemRenderer>();

    public void OnCloseClicked()
    {
        UIManager.inst.CloseDlg();
    }

    public void OnScout()
    {
        // Scouting, attacking and recalling act on the stored tile, so they depend on OnOpen
        // having run.
        PVPSystem.Instance.Controller.OpenScoutDlg(m_TileData.Location);
    }

    public void OnAttack()
    {
        PVPSystem.Instance.Controller.AttackMiniWonder(m_TileData.Location);
    }

    public void OnRecall()
    {
        GameEngine.Instance.marchSystem.Recall(m_TileData.MarchID);
        UIManager.inst.CloseDlg();
    }

    public void OnProfile()
    {
        if (m_TileData.OwnerID == PlayerData.inst.uid)
        {
            UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlg", (UIControler.UIParameter)null, true, true, true);
        }
        else
        {
            UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter
            {
                uid = m_TileData.OwnerID
            }, true, true, true);
        }
    }

    private void UpdateBenefitPanel(MiniWonderData miniWonderData)
    {
        UpdateBenefitForPlayer(miniWonderData);
        UpdateBenefitForAlliance(miniWonderData);

        // Tables and the scroll view are repositioned at the end of the frame, once the newly
        // created rows exist and the destroyed ones are gone.
        Utils.ExecuteAtTheEndOfFrame(() =>
        {
            m_BenefitForPlayer.Reposition();
            m_BenefitForAlliance.Reposition();
            m_Benefit.Reposition();

            m_ScrollView.ResetPosition();
        });
    }

    private void UpdateBenefitForPlayer(MiniWonderData miniWonderData)
    {
        foreach (var item in m_ForPlayerList)
        {
            // Unparenting before Destroy removes the old row from the table at once, because Unity
            // only destroys the object at the end of the frame and Reposition would otherwise
            // still lay it out.
            item.transform.parent = null;
            Destroy(item.gameObject);
        }

        m_ForPlayerList.Clear();

        int realCount = 0;

        // BenefitId and BenefitValue are parallel arrays read at the same index. Ids with no
        // property definition are skipped and do not count toward realCount.
        for (int index = 0; index < miniWonderData.BenefitId.Length; index++)
        {
            int benefitId = miniWonderData.BenefitId[index];
            double value = miniWonderData.BenefitValue[index];

            PropertyDefinition pd = ConfigManager.inst.DB_Properties[benefitId];
            if (pd != null)
            {
                realCount++;

                GameObject benefitRenderer = InstantiateBenefitRenderer(m_BenefitForPlayer.transform);
                BenefitItemRenderer itemRenderer = benefitRenderer.GetComponent<BenefitItemRenderer>();

                m_ForPlayerList.Add(itemRenderer);

                itemRenderer.SetData(value, pd, pd.IsNegative, BenefitItemRenderer.DESC_COLOR, BenefitItemRenderer.DESC_COLOR, BenefitItemRenderer.DESC_COLOR);
            }
        }

        // The player table is hidden when none of its ids resolved.
        m_BenefitForPlayer.gameObject.SetActive(realCount > 0);
    }

    private void UpdateBenefitForAlliance(MiniWonderData miniWonderData)
    {
        foreach (var item in m_ForAllianceList)
        {
            item.transform.parent = null;
            Destroy(item.gameObject);
        }

        m_ForAllianceList.Clear();

        int realCount = 0;

        // The alliance benefits use the same parallel-array rule, built from AllianceBenefitId and
        // AllianceBenefitValue.
        for (int index = 0; index < miniWonderData.AllianceBenefitId.Length; index++)
        {
            int benefitId = miniWonderData.AllianceBenefitId[index];
            double value = miniWonderData.AllianceBenefitValue[index];

            PropertyDefinition pd = ConfigManager.inst.DB_Properties[benefitId];
            if (pd != null)
            {
                realCount++;

                GameObject benefitRenderer = InstantiateBenefitRenderer(m_BenefitForAlliance.transform);
                BenefitItemRenderer itemRenderer = benefitRenderer.GetComponent<BenefitItemRenderer>();

                m_ForAllianceList.Add(itemRenderer);

                itemRenderer.SetData(value, pd, pd.IsNegative, BenefitItemRenderer.DESC_COLOR, BenefitItemRenderer.DESC_COLOR, BenefitItemRenderer.DESC_COLOR);
            }
        }

        m_BenefitForAlliance.gameObject.SetActive(realCount > 0);
    }

    private GameObject InstantiateBenefitRenderer(Transform parent)
    {
        GameObject go = Object.Instantiate(m_BenefitRenderer) as GameObject;
        // The template may be inactive in the scene, so each clone is activated. Its local
        // transform is reset after reparenting so it sits at the table's origin with unit scale.
        go.SetActive(true);

        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        return go;
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        Parameter param = orgParam as Parameter;

        m_TileData = param.tileData;        
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        MiniWonderData mwd = ConfigManager.inst.DB_MiniWonder.GetData(m_TileData.ResourceId);

        // The range is inclusive at both ends: with a minimum of 1 and a maximum of 5, a level-6
        // city gets disabled buttons and sees the requirement text.
        bool canLightup = (mwd.MinCityLevel <= PlayerData.inst.playerCityData.level && PlayerData.inst.playerCityData.level <= mwd.MaxCityLevel);
        m_AttackButton.isEnabled = canLightup;
        m_ScoutButton.isEnabled = canLightup;
        m_RecallButton.isEnabled = canLightup;

        m_Qualification.gameObject.SetActive(!canLightup);
        m_Qualification.text = string.Format(Utils.XLAT("miniwonder_lv1_requirement"), mwd.MinCityLevel, mwd.MaxCityLevel);

        // The description key is built from the first 14 characters of the wonder ID, so IDs must
        // be at least that long.
        m_Detail.text = ScriptLocalization.Get(mwd.ID.Substring(0, 14) + "_description");   // no lv1
        m_MiniWonderName.text = ScriptLocalization.Get(mwd.ID + "_name");
        m_MiniWonderIcon.spriteName = mwd.Prefab;

        // Owner 0 means the wonder is unoccupied: only attack is offered and the description is
        // shown in place of the occupant panel.
        if (m_TileData.OwnerID == 0)
        {
            m_Detail.gameObject.SetActive(true);
            m_ProfileButton.gameObject.SetActive(false);

            m_PlayerPanel.SetActive(false);

            m_AttackButton.gameObject.SetActive(true);
            m_ScoutButton.gameObject.SetActive(false);
            m_RecallButton.gameObject.SetActive(false);
        }
        else
        {
            m_Detail.gameObject.SetActive(false);
            m_ProfileButton.gameObject.SetActive(true);

            m_PlayerPanel.SetActive(true);

            AllianceData allianceData = DBManager.inst.DB_Alliance.Get(m_TileData.AllianceID);
            UserData userData = DBManager.inst.DB_User.Get(m_TileData.OwnerID);
            if (allianceData != null)
            {
                m_AllianceName.text = string.Format("[{0}]{1}", allianceData.allianceAcronym, allianceData.allianceName);

                m_AllianceSymbol.gameObject.SetActive(true);
                m_AllianceSymbol.SetSymbols(allianceData.allianceSymbolCode);
            }
            else
            {
                m_AllianceName.text = "NO ALLIANCE";

                m_AllianceSymbol.gameObject.SetActive(false);
            }

            m_UserName.text = userData != null ? userData.userName : string.Empty;

            // An occupant from another alliance can be attacked or scouted.
            if (m_TileData.AllianceID != PlayerData.inst.allianceId)
            {
                m_AttackButton.gameObject.SetActive(true);
                m_ScoutButton.gameObject.SetActive(true);
                m_RecallButton.gameObject.SetActive(false);
            }
            else
            {
                bool isSelf = m_TileData.OwnerID == PlayerData.inst.uid;
                // Sharing a non-zero alliance hides attack and scout. When both alliance IDs are
                // 0, meaning neither has an alliance, the buttons are hidden only on the player's
                // own tile. Recall appears only on the player's own tile.
                if(PlayerData.inst.allianceId != 0)
                {
                    m_AttackButton.gameObject.SetActive(false);
                    m_ScoutButton.gameObject.SetActive(false);
                }
                else
                {
                    m_AttackButton.gameObject.SetActive(!isSelf);
                    m_ScoutButton.gameObject.SetActive(!isSelf);
                }
                
                m_RecallButton.gameObject.SetActive(isSelf);
            }
        }

        m_Grid.Reposition();

        UpdateBenefitPanel(mwd);
    }

    public class Parameter : Dialog.DialogParameter
    {
        public TileData tileData;
    }
}
