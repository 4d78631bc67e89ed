/*
 * Popup announcing a building glory level-up. It shows the old level, the next level and the power
 * gained, then closes itself three seconds after being shown.
 */
using UnityEngine;



namespace UI
{
    public class BuildingGloryLevelUpPopup : Popup
    {
        public class Parameter : Popup.PopupParameter
        {
            public int originLevel;
            public long addedPower;
        }
        [SerializeField]
        private UILabel _labelOriginLevel;
        [SerializeField]
        private UILabel _labelNextLevel;
        [SerializeField]
        private UILabel _labelAddedPower;

        private int _originLevel;
        private long _addedPower;

        public override void OnShow(UIControler.UIParameter orgParam)
        {
            base.OnShow(null);
            Parameter p = orgParam as Parameter;
            // Without a Parameter, the previously stored level and power are shown again.
            if (p != null)
            {
                _originLevel = p.originLevel;
                _addedPower = p.addedPower;
            }
            UpdateUI();
        }

        private void UpdateUI()
        {
            _labelOriginLevel.text = _originLevel.ToString();
            // For example, an originLevel of 4 shows 4 and 5, and an addedPower of 1200 appears as
            // the localized power label followed by "+1200".
            _labelNextLevel.text = (_originLevel + 1).ToString();
            _labelAddedPower.text = string.Format("{0}{1}{2}",Utils.XLAT("id_power"),"+",_addedPower.ToString());
            Utils.ExecuteInSecs(3f, () => { UIManager.inst.ClosePopup(ID); });
        }
        
    }
}
