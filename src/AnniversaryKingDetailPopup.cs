/*
 * Shows the holder of one king slot and lets the player go on to challenge it. With slot data
 * whose uid is below 6000000000, the popup shows that player's name, portrait and troops.
 * Otherwise it shows an anonymous defender with totals built from the slot's configured units.
 * OnChallenge closes this popup and opens the send-march dialog for the same slot index.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;

public class AnniversaryKingDetailPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public AnniversaryManager.AnniversarySlotData slotData;
        public AnniversaryChampionMainInfo mainInfo;
        public int slotIndex;
    }

    AnniversaryManager.AnniversarySlotData _slotData;
    public UILabel title;
    public UIButton challengeBt;

    public UILabel playerName;
    public UILabel troopCount;
    public UILabel troopPower;
    public UITexture playerIcon;
    public int _slotIndex;
    AnniversaryChampionMainInfo _mainInfo;
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // OnOpen requires a Parameter. mainInfo must be set whenever slotData is null or holds a
        // high uid, because the anonymous branch reads its units.
        Parameter param = orgParam as Parameter;
        _slotData = param.slotData;
        _mainInfo = param.mainInfo;
        _slotIndex = param.slotIndex;
        UpdateUI();
    }

    void UpdateUI()
    {
        long learst = 6000000000L;
        // A null slot, or a uid of 6000000000 or more, falls to the anonymous view.
        if (_slotData != null && _slotData.Uid < learst)
        {
            var dict = new Dictionary<string, string>();
            dict.Add("0",_slotData.Name);
            title.text = ScriptLocalization.GetWithPara("id_uppercase_troop_details", dict, true);
            playerName.text = _slotData.Name;
            string portraitPath = DB.UserData.GetPortraitIconPath(_slotData.Portrait);
            CustomIconLoader.Instance.requestCustomIcon(playerIcon, portraitPath, _slotData.Icon, false); 
            troopCount.text = _slotData.TroopCount.ToString();
            troopPower.text = Utils.FormatThousands(_slotData.TroopPower.ToString());  
        }
        else
        {
            BuilderFactory.Instance.HandyBuild(playerIcon, "Texture/Hero/Portrait_Icon/player_anonymous", null, true, false, string.Empty);
            string name = ScriptLocalization.Get("id_mysterious_troops_name", true);
            playerName.text = name;
            title.text = name;
            List<UnitGroup.UnitRecord> units = _mainInfo.Units.GetUnitList();
            int count = 0;
            int power = 0;
            // Troop totals come from the configured units. Example: 100 units of power 5 and 50
            // units of power 10 give count 150 and power 1000.
            for (int i = 0; i < units.Count; ++i)
            {
                count += units[i].value;
                Unit_StatisticsInfo statisticsData = ConfigManager.inst.DB_Unit_Statistics.GetData(units[i].internalId);
                power += statisticsData.Power * units[i].value;
            }
            troopCount.text = count.ToString();
            troopPower.text = Utils.FormatThousands(power.ToString()); 
        }
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        // The portrait texture built in UpdateUI is released on close.
        BuilderFactory.Instance.Release(playerIcon);
    }

    public void OnChallenge()
    {
        OnCloseHandler();
        AnniversarySendMarchDlg.Parameter param = new AnniversarySendMarchDlg.Parameter();
        // The march dialog receives the challenge flag and the slot index chosen when this popup
        // opened.
        param.isChangellen = true;
        param.slotIndex = _slotIndex;
        UIManager.inst.OpenDlg("Anniversary/AnniversarySendMarchDlg", param, true, true, true);
    }

    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    /// <summary>
    /// Challenging is allowed only before the event end time and with a stronghold at level 6 or
    /// higher.
    /// </summary>
    bool CanChallenge()
    {
        if (AnniversaryManager.Instance.EndTime < NetServerTime.inst.ServerTimestamp)
        {
            return false;
        }
        return PlayerData.inst.CityData.mStronghold.mLevel >= 6;
    }
}
