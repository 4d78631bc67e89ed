/*
 * Shows how much reinforcement room a target has before the player sends troops there. Show copies
 * the request data and looks up the target tile on the pit map or the PVP map. For wonders and
 * wonder towers it reads the current and max troops from the tile; for any other target it asks
 * the server with PVP:getReinforceList and handles the reply in OnReinforceDataFresh. Both paths
 * end in _freshData, which sets leftReinforceCount and either shows the count, the bar and an
 * enabled button, or shows a warning and disables the button. isClose follows the object's active
 * state, so a reply that arrives after the popup is disabled is dropped.
 */
using System;
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// 集结队列数据分配窗口
/// </summary>
public class ReinforceAllocPopup : MonoBehaviour
{
    public class Data
    {
        /// <summary>
        /// Stays -1 until set; Copy overwrites it with the caller's value.
        /// </summary>
        public long targetCityId = -1;     // targetLocation对应的细胞城市ID
        public long targetUid;
        public long tileOwnerId;
        public Coordinate targetLocation;        // Raid目标坐标

        public Action<int> OnPopupCallback;

        /// <summary>
        /// Copies each field into this popup's own Data, so later changes to the caller's object do
        /// not reach it.
        /// </summary>
        public void Copy(Data orgData)
        {
            this.targetUid = orgData.targetUid;
            this.tileOwnerId = orgData.tileOwnerId;
            this.targetCityId = orgData.targetCityId;
            this.targetLocation = orgData.targetLocation;
            this.OnPopupCallback = orgData.OnPopupCallback;
        }
    }

    [Serializable]
    public class Panel
    {
        public Transform reinforceContainer;
        public UIProgressBar reinforceProgress;
        public UILabel reinforceCount;
        public UILabel noEmbassyWarning;
        public UIButton BT_cancel;
        public UIButton BT_reinforce;
    }

    private bool isClose;

    [SerializeField] Panel panel;
    private Data data = new Data();

    public void OnEnable()
    {
        isClose = false;
    }

    public void OnDisable()
    {
        isClose = true;
    }

    private int leftReinforceCount = 0;
    /// <summary>
    /// Last capacity received from the server. It is kept between replies, so a reply without
    /// "capacity" reuses the previous value.
    /// </summary>
    private int totalCapacity = 0;
    public void Show(Data inData)
    {
        this.gameObject.SetActive(true);
        this.data.Copy(inData);

        TileData tileData = null;
        // The map is chosen from the K part of the target coordinate.
        if (MapUtils.IsPitWorld(this.data.targetLocation.K))
        {
            tileData = PitMapData.MapData.GetReferenceAt(this.data.targetLocation);
        }
        else
        {
            tileData = PVPMapData.MapData.GetReferenceAt(this.data.targetLocation);
        }

        if (tileData != null)
        {
            // The owner comes from the tile; with no tile it becomes 0, and the request below then
            // relies on targetUid.
            this.data.tileOwnerId = tileData.OwnerID;

            if (WonderUtils.IsWonder(this.data.targetLocation))
            {
                long totalTroop = tileData.WonderData.CurrentTroopsCount;
                long maxCapacity = tileData.WonderData.MaxTroopsCount;
                _freshData(totalTroop, maxCapacity);
                // Wonder and tower counts come from the tile, so no request is sent for them.
                return;
            }

            if (WonderUtils.IsWonderTower(this.data.targetLocation))
            {
                long totalTroop = tileData.WonderTowerData.CurrentTroopsCount;
                long maxCapacity = tileData.WonderTowerData.MaxTroopsCount;
                _freshData(totalTroop, maxCapacity);
                return;
            }
        }
        else
        {
            this.data.tileOwnerId = 0;
        }

        Hashtable ht = new Hashtable();

        ht["uid"] = PlayerData.inst.uid;
        // A non-zero targetUid takes priority; otherwise the tile owner is queried.
        ht["opp_uid"] = data.targetUid == 0 ? data.tileOwnerId : data.targetUid;

        MessageHub.inst.GetPortByAction("PVP:getReinforceList").SendRequest(ht, OnReinforceDataFresh);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void OnReinforceDataFresh(bool result, object orgData)
    {
        // Replies that arrive after OnDisable leave the panel unchanged.
        if (isClose)
        {
            return;
        }

        long totalTroop = 0L;
        if (result)
        {
            // On success the reply is read as a Hashtable, and values are parsed from their string
            // form with int.Parse.
            Hashtable response = orgData as Hashtable;

            if (response.ContainsKey("capacity_info"))
            {
                response = response["capacity_info"] as Hashtable;
                if (response != null)
                {
                    if (response.ContainsKey("troops_amount"))
                        totalTroop = int.Parse(response["troops_amount"].ToString());

                    if (response.ContainsKey("capacity"))
                        totalCapacity = int.Parse(response["capacity"].ToString());
                }
            }

            // With no capacity_info, totalTroop is 0 and the stored capacity is used; a capacity
            // of 0 leads to the no-embassy warning.
            _freshData(totalTroop, totalCapacity);
        }
    }

    private void _freshData(long totalTroop, long totalCapacity)
    {
        // Three outcomes: a capacity of 0 or less means no embassy, no room left means full, and
        // anything else shows the bar. Example: a capacity of 5000 with 3200 troops leaves 1800,
        // shows 3200 over 5000 and sets the bar to 0.64.
        if (totalCapacity > 0)
        {
            leftReinforceCount = (int)(totalCapacity - totalTroop);
            if (leftReinforceCount > 0)
            {
                this.panel.reinforceContainer.gameObject.SetActive(true);
                this.panel.noEmbassyWarning.gameObject.SetActive(false);
                this.panel.BT_reinforce.isEnabled = true;
                this.panel.reinforceCount.text = string.Format("{0}/{1}", Utils.ConvertNumberToNormalString(totalTroop), Utils.ConvertNumberToNormalString(totalCapacity));
                this.panel.reinforceProgress.value = (float)totalTroop / (float)totalCapacity;

                if(leftReinforceCount == 0)
                {
                    UI.UIManager.inst.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter()
                    {
                        title = Utils.XLAT("id_uppercase_warning"),
                        description = "No space left *",
                        buttonClickEvent = delegate ()
                        {
                            UI.UIManager.inst.CloseAllPopup();
                            UI.UIManager.inst.BackToPreDlg();
                        },
                        closeButtonCallbackEvent = delegate ()
                        {
                            UI.UIManager.inst.CloseAllPopup();
                            UI.UIManager.inst.BackToPreDlg();
                        }
                    });
                }
            }
            else
            {
                this.panel.reinforceContainer.gameObject.SetActive(false);
                this.panel.noEmbassyWarning.gameObject.SetActive(true);
                this.panel.noEmbassyWarning.text = Utils.XLAT("embassy_reinforcement_capacity_full");
                this.panel.BT_reinforce.isEnabled = false;
            }
        }
        else
        {
            this.panel.reinforceContainer.gameObject.SetActive(false);
            this.panel.noEmbassyWarning.gameObject.SetActive(true);
            this.panel.noEmbassyWarning.text = Utils.XLAT("embassy_target_no_embassy");
            this.panel.BT_reinforce.isEnabled = false;
        }
    }

    /// <summary>
    /// Cancel returns to the previous dialog instead of only hiding the popup.
    /// </summary>
    public void OnCancelReinforceButtonClick()
    {
        UI.UIManager.inst.BackToPreDlg();
    }

    public void OnReinforceButtonClick()
    {
        // Hides first, then passes the remaining room to the caller; with no callback, only the
        // hide happens.
        this.Hide();

        if (this.data.OnPopupCallback != null) this.data.OnPopupCallback(this.leftReinforceCount);
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset. It finds the children
    /// by fixed paths, stores their components in the panel and rewires both buttons; a missing
    /// path throws.
    /// </summary>
    public void Reset()
    {
        GameObject dlg = null;

        dlg = transform.Find("ReinforceContainer").gameObject;
        this.panel.reinforceContainer = dlg.transform;

        dlg = transform.Find("ReinforceContainer/ProcessBar").gameObject;
        this.panel.reinforceProgress = dlg.GetComponent<UISlider>();

        dlg = transform.Find("ReinforceContainer/ProcessBar/RatioValue").gameObject;
        this.panel.reinforceCount = dlg.GetComponent<UILabel>();

        dlg = transform.Find("NoEmbassyWarning").gameObject;
        this.panel.noEmbassyWarning = dlg.GetComponent<UILabel>();

        dlg = transform.Find("CancelBtn").gameObject;
        this.panel.BT_cancel = dlg.GetComponent<UIButton>();
        // Clearing first means a repeated Reset does not add the same handler twice.
        this.panel.BT_cancel.onClick.Clear();
        this.panel.BT_cancel.onClick.Add(new EventDelegate(OnCancelReinforceButtonClick));

        dlg = transform.Find("ReinforceBtn").gameObject;
        this.panel.BT_reinforce = dlg.GetComponent<UIButton>();
        this.panel.BT_reinforce.onClick.Clear();
        this.panel.BT_reinforce.onClick.Add(new EventDelegate(OnReinforceButtonClick));
    }
}
