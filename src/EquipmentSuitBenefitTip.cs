/*
 * Shows a short-lived toast that lists equipment-suit benefits gained and lost, then fades out and
 * hides itself. Play destroys the rows from any earlier toast and builds one row per added
 * property (green) and one row per removed property (red). It also adds a row for an added or
 * removed enhance-resonance bonus. Play then lays out the table and restarts the fade coroutine.
 * CreateSubItem clones rows from a hidden template and records them in _allSubItem, so
 * DestroyAllSubItem can remove them on the next Play.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using I2.Loc;

public class EquipmentSuitBenefitTip : MonoBehaviour
{
    [SerializeField]
    private UIPanel _panelRoot;
    [SerializeField]
    private EquipmentSuitBenefitTipSubItem _subItemTemplate;
    [SerializeField]
    private UITable _subItemContainer;
    [SerializeField]
    private float _fadeInTime = 0.5f;
    [SerializeField]
    private float _fadeOutTime = 0.5f;
    [SerializeField]
    private float _showTime = 1.0f;
    
    /// <summary>
    /// Holds every row made by CreateSubItem, so DestroyAllSubItem can remove them all before the
    /// next toast is built.
    /// </summary>
    private List<EquipmentSuitBenefitTipSubItem> _allSubItem = new List<EquipmentSuitBenefitTipSubItem>();

    void Start()
    {
        // The template stays hidden, so only its clones appear in the table; it remains the source
        // object for Instantiate.
        this._subItemTemplate.gameObject.SetActive(false);
    }

    public void Play(List<Benefits.BenefitValuePair> allDelProperty, List<Benefits.BenefitValuePair> allAddProperty, ConfigEquipmentSuitEnhanceInfo addEquipmentSuitEnhance, ConfigEquipmentSuitEnhanceInfo delEquipmentSuitEnhance)
    {
        this.gameObject.SetActive(true);
        // Earlier rows are removed first, so each call shows only the change passed in. Rows
        // appear in this order: added properties, added resonance, removed properties, removed
        // resonance.
        this.DestroyAllSubItem();
        if (allAddProperty != null)
        {
            foreach (var tempProperty in allAddProperty)
            {
                string plus = tempProperty.propertyDefinition.ConvertToDisplayString(tempProperty.value, false, true);
                var temp_params = new Dictionary<string, string>() { { "0", tempProperty.propertyDefinition.Name } };
                string suitGrpup = ScriptLocalization.GetWithPara("toast_suit_group_benefit_added", temp_params, true);
                // NGUI colour markup: [00ff00] makes the text green and [-] ends the colour. The
                // property's display string follows the localized sentence.
                suitGrpup = string.Format("[00ff00]{0} {1}[-]", suitGrpup, plus);
                var subItem = this.CreateSubItem();
                subItem.SetData(suitGrpup);
            }
        }
        if(addEquipmentSuitEnhance != null)
        {
            // enhanceValue is a fraction shown as a percent. For example, 0.25 becomes "25", so
            // the row ends in "+25%".
            string value = (addEquipmentSuitEnhance.enhanceValue * 100f).ToString();
            var temp_params = new Dictionary<string, string>() { { "0", ScriptLocalization.Get("forge_enhance_resonance_benefit", true) } };
            string suitGrpup = ScriptLocalization.GetWithPara("toast_suit_group_benefit_added", temp_params, true);
            suitGrpup = string.Format("[00ff00]{0} +{1}%[-]", suitGrpup, value);
            var subItem = this.CreateSubItem();
            subItem.SetData(suitGrpup);
        }
        if (allDelProperty != null)
        {
            foreach (var tempProperty in allDelProperty)
            {
                string plus = tempProperty.propertyDefinition.ConvertToDisplayString(tempProperty.value, false, true);
                var temp_params = new Dictionary<string, string>() { { "0", tempProperty.propertyDefinition.Name } };
                string suitGrpup = ScriptLocalization.GetWithPara("toast_suit_group_benefit_removed", temp_params, true);
                // [ff0000] makes removed-property rows red; the localized key is the "removed"
                // variant.
                suitGrpup = string.Format("[ff0000]{0} {1}[-]", suitGrpup, plus);
                var subItem = this.CreateSubItem();
                subItem.SetData(suitGrpup);
            }
        }
        if(delEquipmentSuitEnhance != null)
        {
            string value = (delEquipmentSuitEnhance.enhanceValue * 100f).ToString();
            var temp_params = new Dictionary<string, string>() { { "0", ScriptLocalization.Get("forge_enhance_resonance_benefit", true) } };
            string suitGrpup = ScriptLocalization.GetWithPara("toast_suit_group_benefit_removed", temp_params, true);
            // The removed resonance row is also written with a "+" sign; the red colour and the
            // "removed" text key are what set it apart.
            suitGrpup = string.Format("[ff0000]{0} +{1}%[-]", suitGrpup, value);
            var subItem = this.CreateSubItem();
            subItem.SetData(suitGrpup);
        }
        // Setting repositionNow and calling Reposition at once lays out the new rows in the same
        // frame they were created.
        this._subItemContainer.repositionNow = true;
        this._subItemContainer.Reposition();
        // Stopping the coroutine that is running restarts the timing, so an older run can't hide a
        // toast that was just replaced.
        this.StopAllCoroutines();
        this.StartCoroutine(this.AnimationCoroutine());
    }

    /// <summary>
    /// Sets alpha to 0, fades in to 1 over _fadeInTime, holds for _showTime, fades out over
    /// _fadeOutTime, then deactivates. With the defaults 0.5 + 1.0 + 0.5, the toast disappears 2
    /// seconds after Play.
    /// </summary>
    IEnumerator AnimationCoroutine()
    {
        this._panelRoot.alpha = 0.0f;
        TweenAlpha.Begin(this._panelRoot.gameObject, this._fadeInTime, 1.0f, 0f);
        // TweenAlpha runs on its own and does not block, so this wait covers the fade-in and the
        // hold together.
        yield return new WaitForSeconds(this._fadeInTime + this._showTime);
        TweenAlpha.Begin(this._panelRoot.gameObject, this._fadeOutTime, 0.0f, 0f);
        yield return new WaitForSeconds(this._fadeOutTime);
        // Deactivating the object also stops its coroutines; Play reactivates the object before it
        // starts a new run.
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Parents the clone under the table and resets its local scale and position, so the table
    /// alone decides where it goes. The clone is recorded for later removal.
    /// </summary>
    public EquipmentSuitBenefitTipSubItem CreateSubItem()
    {
        var go = GameObject.Instantiate(this._subItemTemplate.gameObject) as GameObject;
        go.transform.SetParent(this._subItemContainer.transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.SetActive(true);
        var subItem = go.GetComponent<EquipmentSuitBenefitTipSubItem>();
        this._allSubItem.Add(subItem);
        return subItem;
    }

    public void DestroyAllSubItem()
    {
        foreach (var tempSubItem in this._allSubItem)
        {
            // Unity's overloaded null check skips rows whose objects were already destroyed by
            // other means.
            if (tempSubItem)
            {
                // Destruction takes effect at the end of the frame, so the row is detached first
                // to take it out of the table before Play repositions.
                tempSubItem.transform.SetParent(null);
                GameObject.DestroyObject(tempSubItem.gameObject);
            }                
        }
        this._allSubItem.Clear();
    }
}
