/*
 * Drives one row of a rally's slot list, showing it as locked, open to join, reserved for one
 * player, or joined. A joined row also shows the player, the troop total, march progress and a
 * list of troop details that can be expanded. Setup reads the rally, user and march records from
 * DBManager. It assigns the state, whose setter resets the widgets, then sets up the buttons and
 * details for that state. While the row is enabled, OnSecond runs each second from Oscillator and
 * updates the march countdown from the march record that Setup stored. Button clicks only forward
 * to the public Action callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
using System;
using DB;


public class RallySlotBar : MonoBehaviour
{
    /// <summary>
    /// Widget references set in the inspector; the two constants are the status texts the state
    /// setter writes for locked and empty slots.
    /// </summary>
    [Serializable]
    protected class Panel
    {
        public const string STATE_LOCKED_TEXT   = "LOCKED WAR SLOT";
        public const string STATE_UNLOCKED_TEXT = "SEND TROOPS";

        public UISprite     slotLocked;

        public Transform    MarchInfoContainer;
        public UILabel      slotIndex;
        public UISprite     playerIcon;
        public UILabel      playerName;
        public UILabel      troopCount;
        public Transform    troopLeftTimeSliderContainer;
        public UISlider     troopLeftTimeSlider;
        public UILabel      troopLeftTimeLabel;
        public UIButton     BT_troopsSpeedUp;

        public UILabel      stateLabel;
        public UISprite     stateLockedIcon;

        public UILabel      State_Rallied;
        public UIButton     BT_TapToJoin;
        public UIButton     BT_UnlockSlot;

        public UIButton     BT_SlotExpend;
        public TweenRotation TweenRotate_ExpendButton;
        public TweenScale   TweenScale_ExpendDetals;

        public UIWidget     DetailContainer;
        public UIWidget     DetailsTitle;

        public GameObject   DetailBarOrg;
        public UIWidget     DetailBarOrgWidget;
    }

    /// <summary>
    /// Values captured by the last Setup call; marchData stays null unless the slot is joined and
    /// its march record was found, which is what lets OnSecond do any work.
    /// </summary>
    protected struct Data
    {
        public int                  slotIndex;
        public long                 uid;
        public long                 _marchId;

        public bool                 joinedRally;
        public MarchData            marchData;
    };

    /// <summary>
    /// Optional callbacks set by the owner; each click handler calls its callback only when it is
    /// non-null.
    /// </summary>
    public Action onUnlockSlotClick;
    public Action onJoinSlotClick;
    public Action<long> onSpeedUpClick;

    Data data;

    [SerializeField]
    private Panel           panel;
    /// <summary>
    /// Pool of cloned detail rows; Setup adds rows when a march has more troop entries than the
    /// pool holds and hides the surplus, so the list grows but is never trimmed.
    /// </summary>
    List<RallySlotBarDetail>  _details = new List<RallySlotBarDetail>();

    /// <summary>
    /// Writing this field directly bypasses the state setter, so no widgets are shown or hidden.
    /// </summary>
    public DB.RallySlotInfo.RallyState _state;

    public RallySlotInfo.RallyState state
    {
        get
        {
            return _state;
        }
        // Every state-dependent widget is hidden first and then only the subset for the new state
        // is shown, so a value not handled by the switch leaves the row with all of them hidden.
        set
        {
            panel.MarchInfoContainer.gameObject.SetActive(false);
            panel.stateLockedIcon.gameObject.SetActive(false);
            panel.stateLabel.gameObject.SetActive(false);
            panel.slotIndex.gameObject.SetActive(false);
            panel.State_Rallied.gameObject.SetActive(false);
            panel.BT_TapToJoin.gameObject.SetActive(false);
            panel.BT_UnlockSlot.gameObject.SetActive(false);

            switch (value)
            {
                case RallySlotInfo.RallyState.locked:
                    panel.BT_UnlockSlot.gameObject.SetActive(true);

                    panel.stateLockedIcon.gameObject.SetActive(true);
                    panel.stateLabel.gameObject.SetActive(true);
                    panel.stateLabel.text = Panel.STATE_LOCKED_TEXT;
                break;

                case RallySlotInfo.RallyState.empty:
                    panel.BT_TapToJoin.gameObject.SetActive(true);

                    panel.slotIndex.gameObject.SetActive(true);

                    panel.stateLabel.gameObject.SetActive(true);
                    panel.stateLabel.text = Panel.STATE_UNLOCKED_TEXT;
                break;

                // The status label is shown here without text; Setup fills it with the reserving
                // player's name after the state is assigned.
                case RallySlotInfo.RallyState.unlockedForUser:
                    panel.BT_TapToJoin.gameObject.SetActive(true);
                    panel.stateLabel.gameObject.SetActive(true);
                    panel.slotIndex.gameObject.SetActive(true);
                break;

                // Only the march container is enabled; the rallied label and the time slider
                // inside it are chosen afterwards by Setup and OnSecond.
                case RallySlotInfo.RallyState.joined:
                    panel.MarchInfoContainer.gameObject.SetActive(true);
                    panel.slotIndex.gameObject.SetActive(true);
                break;
            }

            // Each assignment collapses the details, even when the state does not change.
            detailExpended = false;
            _state = value;
        }
    }

    bool _detailExpended = false;
    /// <summary>
    /// The tweens play only when the value actually changes, so assigning the current value again
    /// does not restart the open or close animation.
    /// </summary>
    public bool detailExpended
    {
        set
        {
            if (value != _detailExpended)
            {
                _detailExpended = value;
                if(_detailExpended)
                {
                    // open
                    panel.TweenScale_ExpendDetals.PlayForward();
                    panel.TweenRotate_ExpendButton.PlayForward();
                }
                else
                {
                    // close
                    panel.TweenScale_ExpendDetals.PlayReverse();
                    panel.TweenRotate_ExpendButton.PlayReverse();
                }
            }
        }
        get
        {
            return _detailExpended;
        }
    }

    public void OnEnable()
    {
        Oscillator.Instance.secondEvent += OnSecond;
    }

    public void OnDisable()
    {
        // The unsubscribe is skipped when the Oscillator reports it is not available, so Instance
        // is not touched in that case.
        if(Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }

    #region Click
    public void OnExpendClick()
    {
        // Expanding works only for a joined slot, since only that state fills the detail list.
        if(state == RallySlotInfo.RallyState.joined)
        {
            detailExpended = !detailExpended;
        }
    }

    public void OnTapToJoinClick()
    {
        if(null != onJoinSlotClick)
        {
            onJoinSlotClick();
        }
    }

    public void OnUnlockSlotClick()
    {
        if(null != onUnlockSlotClick)
        {
            onUnlockSlotClick();
        }
    }

    public void OnTroopSpeedUpClick()
    {
        if(null != onSpeedUpClick)
        {
            // Sends the march id stored by the last Setup; before any Setup call the struct
            // default makes it 0.
            onSpeedUpClick(data._marchId);
        }
    }
    #endregion

    /// <summary>
    /// Set by Setup when a joined march is marching, and cleared by OnSecond once the march time
    /// has run out or the march is rallying. While it is still set, a repeat Setup takes the
    /// rallied branch, and the next tick switches back to the slider if the march is still
    /// marching.
    /// </summary>
    bool                      _onSecondFlag = false;
    #region UI Call
    /// <summary>
    /// The state is assigned before the per-state branch because the setter hides every state
    /// widget. The branch can then enable buttons and write texts without being overwritten.
    /// rallyData is read only in the locked and empty branches.
    /// </summary>
    public void Setup(int slotIndex, RallySlotInfo slotInfo, long rallyId)
    {
        RallyData rallyData = DBManager.inst.DB_Rally.Get(rallyId);
        data.slotIndex = slotIndex;
        data.uid = slotInfo.uid;
        data._marchId = slotInfo.marchId;
        data.marchData = null;

        state = slotInfo.state;

        panel.slotIndex.text = slotIndex.ToString();
        UserData userData;
        switch (state)
        {
        case RallySlotInfo.RallyState.locked:
            // The unlock button is enabled only while the rally is still in waitRallying.
            panel.BT_UnlockSlot.isEnabled = rallyData.state == RallyData.RallyState.waitRallying;
            break;
        case RallySlotInfo.RallyState.empty:
            // Joining an empty slot requires that the local player has not joined this rally yet
            // and that it is still waiting to rally.
            panel.BT_TapToJoin.isEnabled = !rallyData.isJoined && rallyData.state == RallyData.RallyState.waitRallying;
            break;

        case RallySlotInfo.RallyState.unlockedForUser:
            // A reserved slot can be joined only by the user it is reserved for; the label falls
            // back to the raw uid when that user is not in the local user table.
            panel.BT_TapToJoin.isEnabled = slotInfo.uid == PlayerData.inst.uid;
            userData = DBManager.inst.DB_User.Get(slotInfo.uid);
            if (userData != null)
            {
                panel.stateLabel.text = string.Format("Reserved by {0}", userData.userName);
            }
            else
            {
                panel.stateLabel.text = string.Format("Reserved by UID :{0}", slotInfo.uid);
            }
        break;

        case RallySlotInfo.RallyState.joined:
        {
            userData = DBManager.inst.DB_User.Get(slotInfo.uid);
            if (userData != null)
            {
                // If the user record is missing, playerName keeps whatever text this reused row
                // showed before.
                panel.playerName.text = userData.userName;
            }

            data.marchData = DBManager.inst.DB_March.Get(data._marchId);
            if (data.marchData != null)
            {
                if (data.marchData.state == DB.MarchData.MarchState.marching && !_onSecondFlag)
                {
                    _onSecondFlag = true;
                }
                else
                {
                    panel.State_Rallied.gameObject.SetActive(true);
                    panel.troopLeftTimeSliderContainer.gameObject.SetActive(false);
                }


                if (null != data.marchData.troopsInfo.troops)
                {
                    // create detailbar
                    if (_details.Count < data.marchData.troopsInfo.troops.Count)
                    {
                        // New rows get 1-based indices continuing after the existing pool. For
                        // example, with 0 pooled rows and 3 troops, i runs 1..3, the rows sit at y
                        // = -h, -2h and -3h (h is the template's height), and they are named 'b',
                        // 'c' and 'd'.
                        for (int i = _details.Count + 1; i <= data.marchData.troopsInfo.troops.Count; ++i)
                        {
                            GameObject go = NGUITools.AddChild(panel.DetailContainer.gameObject, panel.DetailBarOrg);
                            go.transform.localPosition = new Vector3(0, -i * panel.DetailBarOrgWidget.height, 0);
                            go.name = string.Format("{0}", (char)('a' + i));
                            RallySlotBarDetail detail = go.GetComponent<RallySlotBarDetail>();
							_details.Add(detail);
                        }
                    }

                    int count = 0;
                    // Rows are filled in the enumeration order of the troops collection; the loop
                    // above guarantees at least that many rows exist.
                    foreach (Unit unit in data.marchData.troopsInfo.troops.Values)
                    {
                        _details[count].Setup(unit);
                        _details[count].gameObject.SetActive(true);
                        ++count;
                    }

                    // Hides rows left over from an earlier Setup whose march had more troop
                    // entries.
                    for(int i = count; i < _details.Count; ++i)
                    {
                        _details[i].gameObject.SetActive(false);
                    }

                    // Height uses a fixed 200 per row plus 60 on top of the title. For example, a
                    // title of 50 with 3 troops gives 50 + 600 + 60 = 710. A y scale of 0 leaves
                    // the container collapsed, matching the collapsed state that Setup ends with.
                    panel.DetailContainer.height = panel.DetailsTitle.height + count * 200 + 60;
                    panel.DetailContainer.transform.localScale = new Vector3(1,0,1);
                    panel.troopCount.text = Utils.ConvertNumberToNormalString(data.marchData.troopsInfo.totalCount);
                }
            }
            else
            {
                panel.State_Rallied.gameObject.SetActive(true);
                panel.troopLeftTimeSliderContainer.gameObject.SetActive(false);
            }
        }
        break;
        }

        detailExpended = false;
    }

    /// <summary>
    /// Acts only when Setup stored a march record. A march in any state other than marching or
    /// rallying leaves the widgets as Setup left them.
    /// </summary>
    public void OnSecond(int serverTime)
    {
        if (null != data.marchData)
        {
            if (data.marchData.state == MarchData.MarchState.marching)
            {
                panel.State_Rallied.gameObject.SetActive(false);
                panel.troopLeftTimeSliderContainer.gameObject.SetActive(false);

                int leftTime = data.marchData.endTime - serverTime;

                if (leftTime > 0)
                {
                    panel.troopLeftTimeSliderContainer.gameObject.SetActive(true);
                    // The slider shows the elapsed fraction of the march. For example, with start
                    // 1000, duration 600 and server time 1150, it shows 150 / 600 = 0.25 while the
                    // label shows endTime minus the server time.
                    panel.troopLeftTimeSlider.value = (float)(serverTime - data.marchData.startTime) / data.marchData.timeDuration.duration;

                    panel.troopLeftTimeLabel.text = Utils.FormatTime(data.marchData.endTime - serverTime > 0 ? data.marchData.endTime - serverTime : 0, false, false);
                }
                else
                {
                    // When the remaining time reaches zero or less, the row switches to the
                    // rallied label and releases the flag that Setup set.
                    panel.State_Rallied.gameObject.SetActive(true);
                    panel.troopLeftTimeSliderContainer.gameObject.SetActive(false);

                    if (_onSecondFlag)
                    {
                        _onSecondFlag = false;
                    }
                }
            }
            else if (data.marchData.state == MarchData.MarchState.rallying)
            {
                panel.State_Rallied.gameObject.SetActive(true);
                panel.troopLeftTimeSliderContainer.gameObject.SetActive(false);

                if(_onSecondFlag)
                {
                    _onSecondFlag = false;
                }
            }
        }
    }
    #endregion
}
