/*
 * One row of the troop picker, with a slider, plus and minus buttons and labels for a single unit
 * type. Setting troopInfo fills in the icon, tier and name. troopCount clamps at zero, updates the
 * label and, unless a button hold is in progress, moves the slider to count over max without
 * firing its own change handler. Slider changes become counts in OnSliderValueChanged and are
 * reported through onValueChange. Holding a button drives the slider through the tween proxy up to
 * targetCount or down to zero.
 */
using System;
using UnityEngine;
using I2.Loc;

public class TroopSlider : MonoBehaviour
{

    private const string TEXTURE_PATH_PRE = "Texture/Unit/portrait_unit_";

    public UISlider SLD_troopSlider;
    public UILabel LB_troopTier;
    public UILabel LB_troopName;
    public UILabel LB_troopCurrentCount;
    public UIButton BT_increase;
    public UIButton BT_decrease;
    public UITexture TT_troopIcon;

    private EventDelegate onChangeEvent;

    private Unit_StatisticsInfo _troopInfo;
    private int _troopCount;
    private int _troopMaxCount;
    private int _targetCount;

    private bool _isEnable = false;

    public event Action<string, int> onValueChange;

    public void Awake()
    {
        // The slider handler is bound by method name, so OnSliderValueChanged must keep that exact
        // name.
        onChangeEvent = new EventDelegate(this, "OnSliderValueChanged");
    }

    private void OnButtonPhaseChange()
    {
        if (onValueChange != null)
        {
            onValueChange(troopInfo.ID, troopCount);
        }
    }


    public Unit_StatisticsInfo troopInfo
    {
        get { return _troopInfo; }
        set
        {
            _troopInfo = value;
            if (_troopInfo != null)
            {
                BuilderFactory.Instance.HandyBuild(TT_troopIcon, troopInfo.Troop_ICON);
                // The tier is shown as a Roman numeral.
                LB_troopTier.text = Utils.GetRomaNumeralsBelowTen(_troopInfo.Troop_Tier);
                // The label reads "unit name / type name", where the type name comes from the key
                // "<Type>_name".
                LB_troopName.text = string.Format("{0} / {1}", ScriptLocalization.Get(_troopInfo.Troop_Name_LOC_ID),
                    ScriptLocalization.Get(string.Format("{0}_name", troopInfo.Type)));
            }
            else
            {
                TT_troopIcon.mainTexture = null;
            }
        }
    }

    public int troopCount
    {
        get { return _troopCount; }
        set
        {
            _troopCount = value;
            if (_troopCount < 0)
            {
                _troopCount = 0;
            }
            LB_troopCurrentCount.text = _troopCount.ToString();

            if (autoFix)
            {
                // The change handler is removed while the slider moves, so setting the value does
                // not call back into troopCount and raise onValueChange. Example: a count of 250
                // out of 1000 sets the value to 0.25.
                SLD_troopSlider.onChange.Clear();
                SLD_troopSlider.value = (float)_troopCount / _troopMaxCount;
                SLD_troopSlider.onChange.Add(onChangeEvent);
            }

        }
    }

    public int troopMaxCount
    {
        get { return _troopMaxCount; }
        set { _troopMaxCount = value; }
    }

    public int targetCount
    {
        get
        {
            return _targetCount;
        }

        set
        {
            // Capped at the owned max. MarchResetDlg sets it to the count plus the spare capacity,
            // so the plus-button tween stops there.
            _targetCount = value > _troopMaxCount ? _troopMaxCount : value;
        }
    }

    public bool isEnable
    {
        get
        {
            return _isEnable;
        }

        set
        {
            SLD_troopSlider.enabled = value;
            _isEnable = value;
        }
    }

    public bool isFull
    {
        get
        {
            return _troopCount == _troopMaxCount;
        }
    }

    private ProgressBarTweenProxy proxy = new ProgressBarTweenProxy();

    /// <summary>
    /// False while a plus or minus button is held, so count updates driven by the tween leave the
    /// slider where the proxy puts it.
    /// </summary>
    private bool autoFix = true;

    public void OnIncreaseButtonDown()
    {
        autoFix = false;
        proxy.MaxSize = troopMaxCount;
        proxy.Slider = this.SLD_troopSlider;
        // Tweens upward to targetCount as a slider fraction; for example, a target of 700 out of
        // 1000 stops at 0.7.
        proxy.Play(1, targetCount / (float)troopMaxCount);
    }

    public void OnIncreaseButtonUp()
    {
        proxy.Stop();
        autoFix = true;
    }

    public void OnDecreaseButtonDown()
    {
        autoFix = false;
        proxy.MaxSize = troopMaxCount;
        proxy.Slider = this.SLD_troopSlider;
        // Tweens downward to zero.
        proxy.Play(-1, 0);
    }

    public void OnDecreaseButtonUp()
    {
        autoFix = true;
        proxy.Stop();
    }

    public void OnSliderValueChanged(float value)
    {
        // Rounds the slider fraction to a count; for example, 0.333 of 1000 gives 333.
        troopCount = Mathf.RoundToInt(troopMaxCount * SLD_troopSlider.value);
        if (onValueChange != null)
        {
            onValueChange(troopInfo.ID, troopCount);
        }
    }

    /// <summary>
    /// Button states are refreshed every frame: plus is enabled only below the max, and minus only
    /// above zero.
    /// </summary>
    public void Update()
    {
        BT_increase.isEnabled = troopCount < _troopMaxCount;
        BT_decrease.isEnabled = troopCount > 0;
    }

    /// <summary>
    /// Zero and Max set both the slider and the count and do not raise onValueChange themselves.
    /// </summary>
    public void Zero()
    {
        SLD_troopSlider.value = 0.0f;
        troopCount = 0;
    }
    public void Max()
    {
        SLD_troopSlider.value = 1.0f;
        troopCount = troopMaxCount;
    }
}
