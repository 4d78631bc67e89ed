/*
 * Drives the rebate entry button on the HUD, refreshed every second: it shows the button and its
 * effect only while the event window is open, shows a badge with the number of claimable tiers,
 * and shows a countdown. Pressing it opens the rebate dialog.
 */
using UnityEngine;

using DB;

public class RebateHUD : MonoBehaviour
{
    private const string vfxPath = "Prefab/VFX/";
    private const string vfxUsedName = "fx_store_fanli";

    public GameObject rootNode;
    public GameObject tipInfoNode;
    public UILabel tipInfoCount;
    public UILabel timeText;

    /// <summary>
    /// On the first enable, OnEnable runs before Start. This flag lets Start do the first refresh,
    /// and OnEnable refresh only on later re-enables.
    /// </summary>
    private bool start;

    private GameObject vfxObj;
    private string vfxName = string.Empty;

    // Use this for initialization
    private void Start()
    {
        start = true;
        UpdateUI();
    }

    private void OnEnable()
    {
        if (start)
        {
            UpdateUI();
        }

        // Remove-then-add keeps a single tick subscription across repeated enables.
        Oscillator.Instance.secondEvent -= OnSecondEvent;
        Oscillator.Instance.secondEvent += OnSecondEvent;
    }

    private void OnDisable()
    {
        // Unsubscribes only while the engine is available, ready and not shutting down.
        if (GameEngine.IsAvailable && GameEngine.IsReady() && !GameEngine.IsShuttingDown)
        {
            Oscillator.Instance.secondEvent -= OnSecondEvent;
        }
    }

    private void OnSecondEvent(int time)
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        if (RebateByRechargePayload.Instance.CanShowRebateHUD)
        {
            NGUITools.SetActive(rootNode, true);

            SetVFX();
        }
        else
        {
            if (rootNode.activeInHierarchy)
            {
                NGUITools.SetActive(rootNode, false);
            }

            DeleteVFX();
        }

        // The badge is updated even when the button is hidden.
        int canCollectTotalCount = RebateByRechargePayload.Instance.CanCollectTotalCount;
        if (canCollectTotalCount > 0)
        {
            NGUITools.SetActive(tipInfoNode, true);
            this.tipInfoCount.text = RebateByRechargePayload.Instance.CanCollectTotalCount.ToString();
        }
        else
        {
            NGUITools.SetActive(tipInfoNode, false);
            this.tipInfoCount.text = string.Empty;
        }


        // The countdown is written every tick, whether or not the button is visible.
        this.timeText.text = Utils.FormatTime(RebateByRechargePayload.Instance.EndTime - NetServerTime.inst.ServerTimestamp, true,false);
    }

    public void OnRebateBtnPressed()
    {
        UIManager.inst.OpenDlg("Rebate/RebateByRechargeDlg", null, true, true, true);
    }

    private void SetVFX()
    {
        // The effect loads only once while vfxName matches. DeleteVFX clears the name, so the next
        // SetVFX loads it again.
        if (vfxName != vfxUsedName)
        {
            DeleteVFX();

            vfxName = vfxUsedName;
            // vfxObj first holds the loaded asset and is then replaced by its instance, so
            // DeleteVFX destroys only the instance.
            this.vfxObj = AssetManager.Instance.HandyLoad(vfxPath + vfxName, typeof(GameObject)) as GameObject;

            if (vfxObj != null)
            {
                this.vfxObj = GameObject.Instantiate(this.vfxObj) as GameObject;
                this.vfxObj.transform.parent = rootNode.transform;
                this.vfxObj.transform.localPosition = Vector3.zero;
                this.vfxObj.transform.localScale = Vector3.one;
            }
        }
    }

    private void DeleteVFX()
    {
        this.vfxName = string.Empty;
        if (null != vfxObj)
        {
            GameObject.Destroy(vfxObj);
            vfxObj = null;
        }
    }
}
