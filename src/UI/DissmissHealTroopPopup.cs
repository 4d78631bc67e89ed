/*
 * Lets the player choose how many of one wounded troop type to dismiss from a city, alliance or
 * kingdom hospital. Init sets the slider range from the troop total and the labels from the unit's
 * statistics. Dismiss opens a confirmation popup and closes this one. Confirming sends the chosen
 * count to the server on the message port that matches the hospital type.
 */
using UnityEngine;


namespace UI
{
    public class DissmissHealTroopPopup:Popup
    {
        public enum HospitalType
        {
            CityHospital,
            AllianceHospital,
            KingdomHospital,

        }

        public StandardProgressBar progressBar;
        public UILabel totalLabel;
        public UILabel descLabel;
        /// <summary>
        /// Statistics entry for info.ID, used for the labels, the fortress check and the troop id
        /// sent to the server.
        /// </summary>
        private Unit_StatisticsInfo TSC;
        HospitalType m_hospitalType;
        public void Init(HealTroopInfo info, HospitalType hospitalType = HospitalType.CityHospital)
        {
            m_hospitalType = hospitalType;
            // The slider runs from 0 to the total; the total label reads "/" followed by the
            // thousands-formatted total.
            progressBar.Init(0, info.total);
            TSC = ConfigManager.inst.DB_Unit_Statistics.GetData(info.ID);
            descLabel.text = string.Format(Utils.XLAT("hospital_dismiss_troops_description"), Utils.XLAT(TSC.Troop_Name_LOC_ID));
            totalLabel.text = "/" + Utils.FormatThousands(info.total.ToString());
        }

        public void OnCloseBtnClick()
        {
            UIManager.inst.ClosePopup(ID);
        }

        public void OnDismissBtnClick()
        {
            // Nothing happens while the slider is at 0.
            if (progressBar.CurrentCount > 0)
            {
                // Units from the fortress building get destroy wording, and all others get dismiss
                // wording.
                string desc = TSC.FromBuildingType == "fortress" ? "barracks_uppercase_destroy" : "barracks_uppercase_dismiss";
                string desc2 = TSC.FromBuildingType == "fortress" ? "destroy_traps_question" : "dismiss_troops_question";
                DismissTroopConfirmPopup.Parameter param = new DismissTroopConfirmPopup.Parameter();
                param.titleKey = desc;
                param.contentKey = desc2;
                param.okKey = "id_uppercase_yes";
                param.noKey = "id_uppercase_no";
                // These callbacks read TSC and progressBar.CurrentCount only when the player
                // answers the confirmation.
                param.okCallback = OnCancelYesPressed;
                param.noCallBack = OnCancelNoPressed;
                param.unit = TSC;
                UIManager.inst.OpenPopup("DismissTroopConfirmPopup", param);
                UIManager.inst.ClosePopup(ID);
            }
        }

        private void OnCancelYesPressed()
        {
            if (m_hospitalType == HospitalType.CityHospital)
            {
                // City hospitals send the city id. The troops value is a one-entry map from unit
                // id to the chosen count, and the response is ignored.
                MessageHub.inst.GetPortByAction("City:dismissHospitalTroops")
                    .SendRequest(Utils.Hash(
                    "city_id", CityManager.inst.GetCityID(),
                    "troops", Utils.Hash(TSC.ID, progressBar.CurrentCount)), 
                    
                    (bool bSuccess, object data) => { }, true);
            }
            if (m_hospitalType == HospitalType.AllianceHospital)
            {
                // Alliance and kingdom hospitals both send the alliance id, but to different
                // actions.
                MessageHub.inst.GetPortByAction("Alliance:dismissHospitalTroops")
                    .SendRequest(Utils.Hash(
                    "alliance_id", PlayerData.inst.allianceId,
                    "troops", Utils.Hash(TSC.ID, progressBar.CurrentCount)), 
                    
                    (bool bSuccess, object data) => {

                    }, true);
            }
            if (m_hospitalType == HospitalType.KingdomHospital)
            {
                MessageHub.inst.GetPortByAction("city:dismissKingdomHospitalTroops")
                    .SendRequest(Utils.Hash(
                    "alliance_id", PlayerData.inst.allianceId,
                    "troops", Utils.Hash(TSC.ID, progressBar.CurrentCount)),
                    
                    (bool bSuccess, object data) => {

                    }, true);
            }
        }

        private void OnCancelNoPressed()
        {

        }
    }
}
