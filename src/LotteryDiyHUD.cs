/*
 * Refreshes the lottery entrance once per second, driven by the Oscillator second event. The
 * countdown label shows EndTime minus server time, and the root node plus a theme effect appear
 * only while the payload says the lottery can show.
 */
using UnityEngine;

public class LotteryDiyHUD : MonoBehaviour
{
    private const string vfxPath = "Prefab/LotteryDiy/";

    public GameObject rootNode;
    public UILabel remainTime;

    private GameObject vfxObj;
    private string vfxName = string.Empty;

    private void OnEnable()
    {
        // Removing before adding keeps a single subscription when the object is enabled more than
        // once.
        Oscillator.Instance.secondEvent -= OnSecondEvent;
        Oscillator.Instance.secondEvent += OnSecondEvent;
    }

    private void OnSecondEvent(int time)
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        if (remainTime != null)
        {
            int deltaTime = LotteryDiyPayload.Instance.LotteryData.EndTime - NetServerTime.inst.ServerTimestamp;
            remainTime.text = Utils.FormatTime(deltaTime);
        }

        if (LotteryDiyPayload.Instance.CanLotteryShow())
        {
            NGUITools.SetActive(rootNode, true);

            SetVFX(LotteryDiyPayload.Instance.LotteryData.ThemeEffect);
        }
        else
        {
            if (rootNode.activeInHierarchy)
            {
                NGUITools.SetActive(rootNode, false);
            }

            DeleteVFX();
        }
    }

    private void SetVFX(string vfxUsedName)
    {
        // The effect is rebuilt only when the theme name changes; if loading fails, the name is
        // still recorded, so the same name is not retried.
        if (vfxName != vfxUsedName)
        {
            DeleteVFX();

            vfxName = vfxUsedName;
            vfxObj = AssetManager.Instance.HandyLoad(vfxPath + vfxName, typeof(GameObject)) as GameObject;
            if (vfxObj != null)
            {
                vfxObj = Instantiate(vfxObj) as GameObject;
                vfxObj.transform.parent = rootNode.transform;
                vfxObj.transform.localPosition = Vector3.zero;
                vfxObj.transform.localScale = Vector3.one;
            }
        }
    }

    private void DeleteVFX()
    {
        // Resetting the name makes the next SetVFX load the effect again.
        vfxName = string.Empty;

        if (vfxObj != null)
        {
            Destroy(vfxObj);
            vfxObj = null;
        }
    }

    public void OnEntranceClicked()
    {
        LotteryDiyPayload.Instance.ShowFirstLotteryScene();
    }
}
