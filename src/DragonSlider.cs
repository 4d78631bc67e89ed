/*
 * Shows the player's dragon in one of three containers (no dragon, in city, marching) and lets the
 * player toggle whether it is selected. JustShow and Refresh both hide every container and then
 * enable one, based on PlayerData.inst.dragonData, setting state to match. Only Refresh can pick
 * the marching container, and only Refresh disables the checkbox in DragonKnight mode. Clicking
 * the checkbox flips isSelected, which shows or hides the checkmark, and then reports the new
 * value through onDragonSelectedChanged. Reset fills the panel references by child path and hooks
 * up the checkbox click.
 */
using I2.Loc;
using UnityEngine;

public class DragonSlider : MonoBehaviour
{
    /// <summary>
    /// Called by OnDragonSelectedClick with the new selection value after each toggle; when it is
    /// null the toggle still happens.
    /// </summary>
    public System.Action<bool> onDragonSelectedChanged;

    [System.Serializable]
    public class Panel
    {
        public Transform noDragonContainer;
        public Transform inCityContainer;
        public Transform marchingContainer;

        public DragonUIInfo dragonInfo;
        public DragonUIInfo marchingDragonInfo;
        public UILabel dragonPower;
        public Transform dragonChecker;
        public UIButton BT_Checker;
    }
    public enum DragonState
    {
        notBirth,
        inCity,
        marching
    }

    private bool _isSelected;
    [SerializeField]
    private Panel panel;

    /// <summary>
    /// Set only by JustShow and Refresh, recording which container they left visible.
    /// </summary>
    public DragonState state
    {
        get;
        private set;
    }
    /// <summary>
    /// The setter always shows or hides the checkmark, even when the value is unchanged, and never
    /// raises onDragonSelectedChanged itself.
    /// </summary>
    public bool isSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            _isSelected = value;
            panel.dragonChecker.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Unlike Refresh, this never shows the marching container: any existing dragon goes to the
    /// in-city container even with a nonzero MarchId, and the checkbox is enabled whatever the game
    /// mode.
    /// </summary>
    public void JustShow()
    {
        DB.DragonData data = PlayerData.inst.dragonData;

        // Hiding all three first leaves exactly one container visible after the branch below.
        panel.noDragonContainer.gameObject.SetActive(false);
        panel.inCityContainer.gameObject.SetActive(false);
        panel.marchingContainer.gameObject.SetActive(false);

        if (data == null)
        {
            state = DragonState.notBirth;
            panel.noDragonContainer.gameObject.SetActive(true);

        }
        else
        {
            state = DragonState.inCity;
            panel.inCityContainer.gameObject.SetActive(true);

            // The power shown comes from userData.dragon_power, not from the dragon record, and
            // follows the localized label.
            panel.dragonPower.text = string.Format("{0} : {1}", ScriptLocalization.Get("march_dragon_power_name", true), Utils.FormatThousands(PlayerData.inst.userData.dragon_power.ToString()));

            panel.BT_Checker.isEnabled = true;

            panel.dragonInfo.JustShow(data.Uid);
        }
    }
    public void Refresh(string dragonInfoType, bool forcedSelected = false)
    {
        DB.DragonData data = PlayerData.inst.dragonData;

        panel.noDragonContainer.gameObject.SetActive(false);
        panel.inCityContainer.gameObject.SetActive(false);
        panel.marchingContainer.gameObject.SetActive(false);

        if (data == null)
        {
            state = DragonState.notBirth;
            panel.noDragonContainer.gameObject.SetActive(true);
        }
        else if (data.MarchId != 0 && !forcedSelected)
        {
            state = DragonState.marching;
            panel.marchingContainer.gameObject.SetActive(true);

            panel.marchingDragonInfo.SetDragon(data.Uid, dragonInfoType, (int)data.tendency, data.Level);
        }
        else
        {
            state = DragonState.inCity;
            panel.inCityContainer.gameObject.SetActive(true);

            panel.dragonPower.text = string.Format("{0} : {1}", ScriptLocalization.Get("march_dragon_power_name", true), Utils.FormatThousands(PlayerData.inst.userData.dragon_power.ToString()));

            panel.dragonInfo.SetDragon(data.Uid, dragonInfoType, (int)data.tendency, data.Level);

            // In DragonKnight mode the dragon is still shown, but its checkbox can't be clicked.
            if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.DragonKnight)
            {
                panel.BT_Checker.isEnabled = true;
            }
            else
            {
                panel.BT_Checker.isEnabled = false;
            }
        }
    }

    public void OnDragonSelectedClick()
    {
        isSelected = !isSelected;

        if (onDragonSelectedChanged != null)
        {
            onDragonSelectedChanged(isSelected);
        }
    }


    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset. If a child at one of
    /// these paths is missing, Find returns null and the .gameObject access throws.
    /// </summary>
    public void Reset()
    {
        var target = transform.Find("NoDragonContainer").gameObject;
        panel.noDragonContainer = target.transform;

        target = transform.Find("InCtiyDragonContainer").gameObject;
        panel.inCityContainer = target.transform;

        target = transform.Find("MarchingDragonContainer").gameObject;
        panel.marchingContainer = target.transform;

        target = transform.Find("InCtiyDragonContainer/Dragon").gameObject;
        panel.dragonInfo = target.GetComponent<DragonUIInfo>();

        target = transform.Find("MarchingDragonContainer/Dragon").gameObject;
        panel.marchingDragonInfo = target.GetComponent<DragonUIInfo>();

        target = transform.Find("InCtiyDragonContainer/DragonPower").gameObject;
        panel.dragonPower = target.GetComponent<UILabel>();

        target = transform.Find("InCtiyDragonContainer/DragonCheckBox").gameObject;
        panel.BT_Checker = target.GetComponent<UIButton>();
        // Clearing first stops repeated Reset calls from adding the handler more than once.
        panel.BT_Checker.onClick.Clear();
        panel.BT_Checker.onClick.Add(new EventDelegate(OnDragonSelectedClick));

        target = transform.Find("InCtiyDragonContainer/DragonCheckBox/DragonChecker").gameObject;
        panel.dragonChecker = target.transform;
        // Starts hidden, matching the default false of _isSelected.
        panel.dragonChecker.gameObject.SetActive(false);
    }
}
