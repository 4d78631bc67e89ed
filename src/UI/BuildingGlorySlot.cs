/*
 * Row comparing one benefit's current value with its value at the next glory level. SetData stores
 * the benefit id and both values and redraws at once. The property definition formats the values
 * for display, and at maximum glory only the current value is shown.
 */
using UnityEngine;



namespace UI
{
    public class BuildingGlorySlot : MonoBehaviour
    {
        [SerializeField]
        private UILabel _labelBenefitName;
        [SerializeField]
        private UILabel _labelCurBenefitValue;
        [SerializeField]
        private UILabel _labelNextBenefitValue;
        [SerializeField]
        private UISprite _spriteArrow;

        private int _benefitId;
        private float _curBenefitValue;
        private float _nextBenefitValue;
        private bool _isMaxGlory;

        public void SetData(int benefitId,float curBenefitValue,float nextBenefitValue,bool isMaxGlory)
        {
            _benefitId = benefitId;
            _curBenefitValue = curBenefitValue;
            _nextBenefitValue = nextBenefitValue;
            _isMaxGlory = isMaxGlory;

            UpdateUI();
        }

        private void UpdateUI()
        {
            PropertyDefinition def = ConfigManager.inst.DB_Properties[_benefitId];
            // If the lookup yields no definition, the name falls back to "unknow" and the raw
            // float values are shown.
            string propName = def != null ? def.Name : "unknow";
            string curBenefitValue = def != null ? def.ConvertToDisplayString(_curBenefitValue,
                false, true) : _curBenefitValue.ToString();
            string nextBenefitValue = def != null ? def.ConvertToDisplayString(_nextBenefitValue,
                false, true) : _nextBenefitValue.ToString();

            _labelBenefitName.text = propName;
            _labelCurBenefitValue.text = curBenefitValue;
            _labelNextBenefitValue.text = nextBenefitValue;
            // At maximum glory there is no next level, so the next value and the arrow are hidden.
            NGUITools.SetActive(_labelNextBenefitValue.gameObject, !_isMaxGlory);
            NGUITools.SetActive(_spriteArrow.gameObject, !_isMaxGlory);
        }
    }
}
