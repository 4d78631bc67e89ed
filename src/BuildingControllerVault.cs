/*
 * Drives the city vault building's treasury prop. On init it loads the treasury prefab
 * asynchronously under vaultRootNode, hooks coin clicks and building selection to open the vault
 * panel, and requests vault data once to set the door animation and effects. A per-second
 * oscillator tick then keeps the door in line with the slot state: closed when SlotId is 0 and the
 * panel is not open, otherwise open, with the coin effect once EndTime has passed. Disabling or
 * disposing sets isVaultBuildingHide so late request callbacks do nothing.
 */
using System.Collections;
using UI;
using UnityEngine;
using DB;

/** 
 *Building Controller Vault
 */
public class BuildingControllerVault : BuildingControllerNew
{
    private const string prefabPath = "Prefab/City/treasury";
    public Transform vaultRootNode;

    private Treasury treasury;
    private bool requestVaultDataFlag = false;
    private bool isVaultPanelOpened = false;
    private bool isVaultBuildingHide = false;

    #region monobehaviour interfaces
    private void OnEnable()
    {
        // Removing before adding keeps a single subscription when both OnEnable and InitBuilding
        // run.
        Oscillator.Instance.secondEvent -= OnSecondHandler;
        Oscillator.Instance.secondEvent += OnSecondHandler;
    }

    private void OnDisable()
    {
        // Guards against the oscillator being unavailable when this object is disabled.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondHandler;
        }
        // Makes a pending vault data callback ignore its result while the building is hidden.
        isVaultBuildingHide = true;
    }
    #endregion

    public override void InitBuilding()
    {
        base.InitBuilding();
        onBuildingSelected += OnBuildingSelected;
        Oscillator.Instance.secondEvent -= OnSecondHandler;
        Oscillator.Instance.secondEvent += OnSecondHandler;
        AssetManager.Instance.LoadAsync(prefabPath, (obj, ret) =>
        {
            // A failed load leaves treasury null; the tick and the click paths check for that.
            if (obj == null)
                return;
            GameObject go = Utils.DuplicateGOB(obj as GameObject, vaultRootNode);
            treasury = go.GetComponent<Treasury>();
            treasury.onCoinClicked += ShowVaultContent;
            isVaultBuildingHide = false;
            UpdateVaultStatus();
            // The asset is released after it has been duplicated; the copy under vaultRootNode
            // stays.
            AssetManager.Instance.UnLoadAsset(prefabPath);
        }, null);
    }

    public override void Dispose()
    {
        base.Dispose();
        onBuildingSelected -= OnBuildingSelected;
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondHandler;
        }
        ClearData();
        isVaultBuildingHide = true;
    }

    private void ClearData()
    {
        if (treasury != null)
        {
            Object.Destroy(treasury.gameObject);
        }

        treasury = null;
        // Clearing the flag lets the next load request vault data again.
        requestVaultDataFlag = false;
        isVaultPanelOpened = false;
    }

    private void OnSecondHandler(int time)
    {
        TreasuryData data = DB.DBManager.inst.DB_Treasury.GetTreasuryData();
        if (null == data || null == treasury)
        {
            return;
        }

        var clipInfo = treasury.doorAnimator.GetCurrentAnimatorStateInfo(0);
        if (data.SlotId == 0)
        {
            // The door is not forced closed while the panel is open, so the open animation from
            // ShowVaultContent stays.
            if (!clipInfo.IsName("treasury_door_close") && !isVaultPanelOpened)
            {
                treasury.doorAnimator.Play("treasury_door_close", 0, 0f);
            }
        }
        else
        {
            if (!clipInfo.IsName("treasury_door_open"))
            {
                treasury.doorAnimator.Play("treasury_door_open", 0, 0f);
            }
            // The coin effect is turned on once the slot's end time has passed; the tick never
            // turns it off.
            if (NetServerTime.inst.ServerTimestamp >= data.EndTime)
            {
                NGUITools.SetActive(treasury.coinEffect, true);
            }
        }
    }

    private void UpdateVaultStatus()
    {
        // The request is sent only once per load; any exception in the callback is swallowed.
        if (!requestVaultDataFlag)
        {
            if (null != treasury)
            {
                // Both effects are hidden until the reply decides which one to show.
                NGUITools.SetActive(treasury.coinEffect, false);
                NGUITools.SetActive(treasury.doorEffect, false);
            }
            VaultFunHelper.Instance.RequestVaultData((success, arg2) =>
            {
                try
                {
                    if (success && !isVaultBuildingHide)
                    {
                        TreasuryData data = DB.DBManager.inst.DB_Treasury.GetTreasuryData();
                        if (data != null && treasury != null && treasury.gameObject.activeInHierarchy && treasury.doorAnimator != null)
                        {
                            if (data.SlotId != 0)
                            {
                                treasury.doorAnimator.Play("treasury_door_open", 0, 0f);
                                // Open slot: the door opens and its effect appears after 0.35 s.
                                // Empty slot: the door closes and the coin effect shows at once.
                                StartCoroutine(ShowVaultEffect(treasury != null ? treasury.doorEffect : null, true, 0.35f));
                            }
                            else
                            {
                                treasury.doorAnimator.Play("treasury_door_close", 0, 0f);
                                StartCoroutine(ShowVaultEffect(treasury != null ? treasury.coinEffect : null, true, 0f));
                            }
                        }
                    }
                }
                catch
                { }
            });
            requestVaultDataFlag = true;
        }
    }

    private void OnBuildingSelected()
    {
        ShowVaultContent();
    }

    private void ShowVaultContent()
    {
        // Nothing opens while the IAP store is disabled.
        if (!Utils.IsIAPStoreEnabled)
        {
            return;
        }
        // Keeps OnSecondHandler from closing the door while the panel is shown; cleared in the
        // close callback.
        isVaultPanelOpened = true;

        TreasuryData data = DB.DBManager.inst.DB_Treasury.GetTreasuryData();
        if (null != data)
        {
            if (data.SlotId == 0 && null != treasury && null != treasury.doorAnimator)
            {
                treasury.doorAnimator.Play("treasury_door_open", 0, 0f);
                AudioManager.Instance.StopAndPlaySound("sfx_city_vault_open");
                StartCoroutine(ShowVaultEffect(treasury.doorEffect, true, 0.35f));
            }
            else
            {
                AudioManager.Instance.StopAndPlaySound("sfx_city_vault_in_use");
            }
        }

        // The callback restores the door by the slot state captured before opening. The door
        // effect is switched just before the current clip ends (its length minus 0.05 s).
        VaultFunHelper.Instance.ShowVault(() =>
        {
            if (null != data && null != treasury && null != treasury.doorAnimator)
            {
                var clipInfo = treasury.doorAnimator.GetCurrentAnimatorStateInfo(0);
                if (data.SlotId == 0)
                {
                    if (!clipInfo.IsName("treasury_door_close"))
                    {
                        treasury.doorAnimator.Play("treasury_door_close", 0, 0f);
                        AudioManager.Instance.StopAndPlaySound("sfx_city_vault_close");
                    }
                    StartCoroutine(ShowVaultEffect(treasury.coinEffect, true, 0f));
                    StartCoroutine(ShowVaultEffect(treasury.doorEffect, false, clipInfo.length - 0.05f));
                }
                else
                {
                    if (!clipInfo.IsName("treasury_door_open"))
                    {
                        treasury.doorAnimator.Play("treasury_door_open", 0, 0f);
                        AudioManager.Instance.StopAndPlaySound("sfx_city_vault_open");
                    }
                    StartCoroutine(ShowVaultEffect(treasury.doorEffect, true, clipInfo.length - 0.05f));
                    StartCoroutine(ShowVaultEffect(treasury.coinEffect, false, 0f));
                }
            }
            isVaultPanelOpened = false;
        });
    }

    /// <summary>
    /// Waits delay seconds, then sets the effect active or inactive; a null effect is ignored.
    /// </summary>
    private IEnumerator ShowVaultEffect(GameObject effect, bool show, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (null != effect)
        {
            NGUITools.SetActive(effect, show);
        }
    }
}
