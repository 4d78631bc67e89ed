/*
 * Shows one rally's owner and target, troop count and wait countdown. Setup stores the rally id,
 * and RefreshData pulls the rally, both users and both cities from the database. RefreshData also
 * caches the wait window and state, then calls OnSecond once. OnSecond counts down while the rally
 * is waiting and otherwise shows "Time's up" and stops ticking. secondFlag tracks the Oscillator
 * subscription. OnEnable subscribes to rally data changes and the ticker, OnDisable removes both,
 * and any rally change reruns the full refresh.
 */
using UnityEngine;

public class HallOfWarSlot : MonoBehaviour
{
    [System.Serializable]
    protected class Panel
    {
        //owner
        public UILabel rallyOwnerName;
        public UILabel rallyCityName;
        public UILabel rallyOwnerCoordinateK;
        public UILabel rallyOwnerCoordinateX;
        public UILabel rallyOwnerCoordinateY;
        //target
        public UILabel rallyTargetName;
        public UILabel rallyTargetCityName;
        public UILabel rallyTargetCoordinateK;
        public UILabel rallyTargetCoordinateX;
        public UILabel rallyTargetCoordinateY;

        public UILabel troopCount;

        public UISlider marchLeftTimeSlider;
        public UILabel marchLeftTimeText;

        public UIButton BT_detail;
    }

    private long _rallyId;
    [SerializeField]
    private Panel panel;
    private bool secondFlag = false;
    private int _rallyWaitStartTime;
    private int _rallyWaitEndTime;
    private DB.RallyData.RallyState state;

    public void Setup(long rallyId)
    {
        _rallyId = rallyId;
        RefreshData();
    }

    private void RefreshData()
    {
        // An id of -1 skips all work, leaving the labels as they are.
        if (_rallyId != -1)
        {
            var rallyData = GameEngine.Instance.DBManager.DB_Rally.Get(_rallyId);
            if (rallyData == null)
            {
                // When the rally no longer exists, an open RallyDlg is closed. The slot's labels
                // keep their last values.
                if (UI.UIManager.inst.IsTheCurrentDialog("RallyDlg"))
                {
                    UI.UIManager.inst.CloseDlg();
                }
                return;
            }
            var userData = GameEngine.Instance.DBManager.DB_User.Get(rallyData.ownerUid);
            // The city is looked up only when the user is found, so a missing user leaves both the
            // name and the coordinates unchanged.
            if (userData != null)
            {
                panel.rallyOwnerName.text = userData.userName;
                var cityData = GameEngine.Instance.DBManager.DB_City.Get(rallyData.ownerCityId);
                if (cityData != null)
                {
                    panel.rallyCityName.text = cityData.cityName;
                    panel.rallyOwnerCoordinateK.text = cityData.cityLocation.K.ToString();
                    panel.rallyOwnerCoordinateX.text = cityData.cityLocation.X.ToString();
                    panel.rallyOwnerCoordinateY.text = cityData.cityLocation.Y.ToString();
                }
            }

            userData = GameEngine.Instance.DBManager.DB_User.Get(rallyData.targetUid);
            if (userData != null)
            {
                panel.rallyTargetName.text = userData.userName;
                var cityData = GameEngine.Instance.DBManager.DB_City.Get(rallyData.targetCityId);
                if (cityData != null)
                {
                    panel.rallyTargetCityName.text = cityData.cityName;
                    panel.rallyTargetCoordinateK.text = cityData.cityLocation.K.ToString();
                    panel.rallyTargetCoordinateX.text = cityData.cityLocation.X.ToString();
                    panel.rallyTargetCoordinateY.text = cityData.cityLocation.Y.ToString();
                }
            }



            // The wait window and state are cached so each tick can work without another database
            // lookup.
            _rallyWaitStartTime = rallyData.waitTimeDuration.startTime;
            _rallyWaitEndTime = rallyData.waitTimeDuration.endTime;
            if (rallyData.state == DB.RallyData.RallyState.waitRallying && !secondFlag)
            {
                Oscillator.Instance.secondEvent += OnSecond;
                secondFlag = true;
            }
            panel.troopCount.text = rallyData.totalTroopsCount.ToString();

            state = rallyData.state;
            OnSecond(NetServerTime.inst.ServerTimestamp);
        }
    }


    public void ClickRallyDetailButton()
    {
        UI.UIManager.inst.OpenDlg("RallyDlg", new PopupRallyDlg.Parameter()
        { rallyId = _rallyId });
    }

    public void ClickDefenseDetailButton()
    {
        UI.UIManager.inst.OpenDlg("DefenseDlg", new PopupDefenseDlg.Parameter()
        { rallyId = _rallyId });
    }

    /// <summary>
    /// The rallyId argument is ignored, so a change to any rally refreshes this slot.
    /// </summary>
    public void OnRallyStateChanged(long rallyId)
    {
        RefreshData();
    }

    //------------------------------------------------------------------------
    public void OnSecond(int serverTime)
    {
        if (state == DB.RallyData.RallyState.waitRallying)
        {
            // If the rally is still waiting but the end time has passed, this branch changes
            // nothing and the subscription stays in place until the state changes.
            if (_rallyWaitEndTime > serverTime)
            {
                panel.marchLeftTimeText.text = Utils.FormatTime(_rallyWaitEndTime - serverTime, false, false);
                // Equal start and end times would make the division below zero by zero, so the
                // slider is left as it is.
                if (_rallyWaitEndTime != _rallyWaitStartTime)
                {
                    // Shows elapsed fraction. For example, with start 100 and end 160, at 130 the
                    // remaining share is 30/60 = 0.5, giving 0.5; at 145 it is 15/60 = 0.25,
                    // giving 0.75.
                    panel.marchLeftTimeSlider.value = 1 - Mathf.Clamp01((float)(_rallyWaitEndTime - serverTime) / (float)(_rallyWaitEndTime - _rallyWaitStartTime));
                }
                if (!secondFlag)
                {
                    Oscillator.Instance.secondEvent += OnSecond;
                    secondFlag = true;
                }
            }
        }
        else
        {
            panel.marchLeftTimeText.text = "Time's up";
            panel.marchLeftTimeSlider.value = 1f;
            if (secondFlag)
            {
                if (Oscillator.IsAvailable)
                {
                    Oscillator.Instance.secondEvent -= OnSecond;
                }
                secondFlag = false;
            }
        }
    }

    public void OnEnable()
    {
        GameEngine.Instance.DBManager.DB_Rally.onRallyDataChanged += OnRallyStateChanged;
        // Subscribes regardless of state. If the rally is not waiting, the first tick takes the
        // else branch and unsubscribes again.
        if (!secondFlag)
        {
            Oscillator.Instance.secondEvent += OnSecond;
            secondFlag = true;
        }
    }

    public void OnDisable()
    {
        GameEngine.Instance.DBManager.DB_Rally.onRallyDataChanged -= OnRallyStateChanged;
        if (secondFlag)
        {
            if (Oscillator.IsAvailable)
            {
                Oscillator.Instance.secondEvent -= OnSecond;
            }
            secondFlag = false;
        }
    }
}
