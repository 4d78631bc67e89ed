/*
 * Shows one defending march as a slot with a one-based index, owner name, troop total, expandable
 * troop rows and a march countdown. Setup assigns _marchId, whose setter loads the march record
 * into _marchData. SetupInfo then builds or reuses detail rows, and OnSecond fills the name and
 * the timer. While the march is marching or returning and its end time is still ahead, OnSecond
 * subscribes itself to the Oscillator per-second event. Reaching the reinforcing state or passing
 * the end time unsubscribes it. isSecondUpdate records that subscription, and OnEnable and
 * OnDisable re-attach or detach the handler without clearing the flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class DefenseSlotBar : MonoBehaviour
{
    [System.Serializable]
    protected class Panel
    {
        public UILabel indexCount;
        public UISprite playerIcon;
        public UILabel playerName;
        public UILabel troopsCount;
        public UIWidget detailContainer;
        public UIWidget detailsTitle;
        public RallySlotBarDetail detailBarOrg;
        public UIWidget detailBarOrgWidget;
        /// <summary>
        /// Layout values in pixels, used to size the detail container: basicContainerHalfHeight
        /// sets its vertical offset, and detailSlotPadding and detailOffset feed its height.
        /// </summary>
        public int basicContainerHalfHeight = 185;
        public int detailSlotPadding = 200;
        public int detailOffset = 60;

        public Transform marchTimeContainer;
        public UISlider marchTimeSlider;
        public UILabel marchTimeLeftText;
        public UILabel LB_Reinforced;

        public UIButton BT_SlotExpend;
        public TweenRotation TweenRotate_ExpendButton;
        public TweenScale TweenScale_ExpendDetals;
    }

    private DB.MarchData _marchData;
    private List<RallySlotBarDetail> _details = new List<RallySlotBarDetail>();
    [SerializeField]
    private Panel panel;
    /// <summary>
    /// Starts false, so the first Setup's collapse plays no reverse tweens.
    /// </summary>
    private bool _detailExpended;
    private bool isSecondUpdate = false;

    /// <summary>
    /// Setting the id performs the database lookup, so _marchData is null when the id is unknown;
    /// the getter then reports 0.
    /// </summary>
    private long _marchId
    {
        set
        {
            _marchData = DB.DBManager.inst.DB_March.Get(value);
        }
        get
        {
            if (_marchData != null)
                return _marchData.marchId;
            return 0;
        }
    }

    /// <summary>
    /// Sets the detail expended or collapsed. 
    /// </summary>
    /// <value><c>true</c> if detail expended; otherwise, <c>false</c>.</value>
    public bool detailExpended
    {
        get
        {
            return _detailExpended;
        }
        set
        {
            // Only a real change plays the tweens, so repeated sets of the same value do not
            // restart them.
            if (value != _detailExpended)
            {
                _detailExpended = value;
                if (_detailExpended)
                {
                    panel.TweenScale_ExpendDetals.PlayForward();
                    panel.TweenRotate_ExpendButton.PlayForward();
                }
                else
                {
                    panel.TweenScale_ExpendDetals.PlayReverse();
                    panel.TweenRotate_ExpendButton.PlayReverse();
                }
            }
        }
    }

    public void Setup(int index, long marchId)
    {
        _marchId = marchId;
        SetupInfo(index);

        // Fills the name and timer at once, without waiting for the first tick.
        OnSecond(NetServerTime.inst.ServerTimestamp);
    }

    private void SetupInfo(int index)
    {
        // The index is zero-based, so 0 shows as "1". It is written before the null check, so the
        // number appears even when no march is found.
        panel.indexCount.text = (index + 1).ToString();
        if(_marchData == null)
        {
            return;
        }
        if (_marchData != null)
        {
            if(_marchData.troopsInfo.troops != null)
            {
                // instantiate bars
                if (_details.Count < _marchData.troopsInfo.troops.Count)
                {
                    int start = _details.Count;
                    int end = _marchData.troopsInfo.troops.Count;
                    for (int i = start; i < end; ++i)
                    {
                        GameObject go = NGUITools.AddChild(panel.detailContainer.gameObject, panel.detailBarOrg.gameObject);
                        go.transform.localPosition = new Vector3(0, -(i + 1) * panel.detailBarOrgWidget.height, 0);
                        go.name = string.Format("{0}", 100 + i);
                        RallySlotBarDetail detail = go.GetComponent<RallySlotBarDetail>();
                        _details.Add(detail);
                    }
                }

                // setup bars
                int j = 0;
                // Rows are filled in the dictionary's enumeration order. Any leftover rows from an
                // earlier, larger march are hidden below.
                foreach (var troop in _marchData.troopsInfo.troops.Values)
                {
                    _details[j].Setup(troop);
                    _details[j].gameObject.SetActive(true);
                    ++j;
                }
                for (int i = j; i < _details.Count; ++i)
                {
                    _details[i].gameObject.SetActive(false);
                }

                // show container
                panel.detailContainer.transform.localPosition = new Vector3(0, -panel.basicContainerHalfHeight, 0);
                // Height grows with the visible rows only. For example, a title of 50 with 3 rows
                // gives 50 + 3·200 + 60 = 710.
                panel.detailContainer.height = panel.detailsTitle.height + j * panel.detailSlotPadding + panel.detailOffset;

                // Each Setup collapses the slot. Reverse tweens play only if it was expanded.
                detailExpended = false;

                // summary
                panel.troopsCount.text = Utils.ConvertNumberToNormalString(_marchData.troopsInfo.totalCount);
            }
        }
    }

    //------------------------------------------------------------------------
    public void OnSecond(int serverTime)
    {
        if (_marchData == null)
            return;

        panel.playerName.text = _marchData.ownerUserName;

        // A reinforcing march has no countdown, so the timer is swapped for the reinforced label
        // and ticking stops.
        if(_marchData.state == DB.MarchData.MarchState.reinforcing)
        {
            panel.marchTimeContainer.gameObject.SetActive(false);
            panel.LB_Reinforced.gameObject.SetActive(true);
            RemoveSecondUpdate();
        }
        else if (_marchData.state == DB.MarchData.MarchState.marching ||
                            _marchData.state == DB.MarchData.MarchState.returning)
        {
            if (NetServerTime.inst.ServerTimestamp < _marchData.timeDuration.endTime)
            {
                panel.marchTimeContainer.gameObject.SetActive(true);
                // Progress is elapsed time multiplied by the reciprocal of the duration. For
                // example, start 100, now 130 and a 60-second duration give 30/60 = 0.5.
                panel.marchTimeSlider.value = _marchData.timeDuration.oneOverTimeDuration * (NetServerTime.inst.ServerTimestamp - _marchData.timeDuration.startTime);
                panel.marchTimeLeftText.text = Utils.FormatTime(_marchData.timeDuration.endTime - NetServerTime.inst.ServerTimestamp, false, false);
                AddSecondUpdate();
            }
            else
            {
                // Past the end time the slot shows the same display as the reinforcing state.
                // States other than those handled here leave the labels and the subscription
                // unchanged.
                panel.marchTimeContainer.gameObject.SetActive(false);
                panel.LB_Reinforced.gameObject.SetActive(true);
                RemoveSecondUpdate();
            }
        }
    }
    //------------------------------------------------------------------------
    private void AddSecondUpdate()
    {
        // The flag keeps the handler from being added twice.
        if (!isSecondUpdate)
        {
            Oscillator.Instance.secondEvent += OnSecond;
            isSecondUpdate = true;
        }
    }

    private void RemoveSecondUpdate()
    {
        if (isSecondUpdate)
        {
            // The handler is only removed when the Oscillator reports it is available, but the
            // flag is cleared either way.
            if (Oscillator.IsAvailable)
            {
                Oscillator.Instance.secondEvent -= OnSecond;
            }
            isSecondUpdate = false;
        }
    }

    /// <summary>
    /// The flag survives OnDisable, so a slot that was ticking resumes when it is re-enabled.
    /// </summary>
    public void OnEnable()
    {
        if (isSecondUpdate)
        {
            Oscillator.Instance.secondEvent += OnSecond;
        }
    }

    public void OnDisable()
    {
        if (isSecondUpdate)
        {
            if (Oscillator.IsAvailable)
            {
                Oscillator.Instance.secondEvent -= OnSecond;
            }

        }
    }

    public void OnExpandButtonClick()
    {
        detailExpended = !detailExpended;
    }
}
