/*
 * Defense-type skill slot. Its click opens the skill info popup for the temple skill of type
 * "interrupt", passing the attacking alliance. Each second it redraws the power and charging bars
 * from the slot's stored magic and skill info. Both do nothing while _data.dataExist is false.
 */
using UnityEngine;
using UI;

public class AllianceWar_MainDlg_Skill_Defense_Slot : AllianceWar_MainDlg_Skill_Slot
{
    #region Events

    public override void OnSkillButtonClick()
    {
        if (_data.dataExist)
        {
            TempleSkillInfo templeSkillInfo = ConfigManager.inst.DB_TempleSkill.GetBySkillType("interrupt");
            if (templeSkillInfo != null)
            {
                SkillInfoPopup.Parameter param = new SkillInfoPopup.Parameter();
                param.itemId = templeSkillInfo.internalId;
                param.attackingAllianceId = _data.magic.AllianceId;

                UIManager.inst.OpenPopup("Alliance/DragonAltarSkillInfoPopup", param);
            }
        }
    }

    public override void OnSecond(int serverTime)
    {
        if (_data.dataExist)
        {
            // A zero MaxDonation hides the power button and bar, so no division by zero takes
            // place. Otherwise, 250 donated of 1000 gives 0.25 and shows 25%.
            if (_data.skillInfo.MaxDonation != 0)
            {
                panel.BT_PowerUp.gameObject.SetActive(true);
                panel.powerProgress.gameObject.SetActive(true);
                panel.powerProgress.value = (float)_data.magic.Donation / (float)_data.skillInfo.MaxDonation;
                panel.powerText.text = string.Format("{0} {1}/{2}({3}%)", Utils.XLAT("alliance_altar_spell_power"), _data.magic.Donation.ToString(), _data.skillInfo.MaxDonation, panel.powerProgress.value * 100);
            }
            else
            {
                panel.BT_PowerUp.gameObject.SetActive(false);
                panel.powerProgress.gameObject.SetActive(false);
            }

            // Seconds until the charge ends. With DonationTime 1200 and 300 seconds left, the bar
            // reads 0.75. At or past the end, the bar is full and the label is cleared.
            int diff = (int)_data.magic.TimerEnd - NetServerTime.inst.ServerTimestamp;
            if (diff > 0)
            {
                panel.chargingTimeProgress.value = 1f - ((float)diff / (float)_data.skillInfo.DonationTime);
                panel.chargingTimeText.text = string.Format("{0} {1}", Utils.XLAT("alliance_altar_charge_time_remaining"), Utils.FormatTime1(diff));
            }
            else
            {
                panel.chargingTimeProgress.value = 1f;
                panel.chargingTimeText.text = string.Empty;
            }
        }
    }
    #endregion
}
