/*
 * Lists one pooled row per vault slot config entry, keyed by slot id. OnShow stores an optional
 * callback, prepares the pool and the banner texture, then builds the rows. OnHide runs the
 * callback and sends every row back to the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UI;

public class VaultDlg : Dialog {

    public class Parameter : Dialog.DialogParameter
    {
        /// <summary>
        /// Run each time the dialog hides; ShowVault passes its caller's callback here.
        /// </summary>
        public Action func;
    }

    public UITexture bkgTexture;
    public UIScrollView scrollView;
    public UIGrid grid;

    public GameObject itemPrefab;
    public GameObject itemRoot;

    private Action func;

    private Dictionary<int, VaultSlotItemRenderer> itemDict = new Dictionary<int, VaultSlotItemRenderer>();
    private GameObjectPool itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter data = orgParam as Parameter;
        if(data != null)
        {
            // A null func keeps whatever callback was stored before.
            if(data.func != null)
            {
                this.func = data.func;
            }                
        }

        // The pool must be initialized before ShowVaultContent takes rows from it.
        this.itemPool.Initialize(this.itemPrefab, this.itemRoot);
        BuilderFactory.Instance.HandyBuild(this.bkgTexture, "Texture/GUI_Textures/vault_top_banner", null, true, true, string.Empty);

        this.ShowVaultContent();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        if (func != null)
        {
            func();
        }

        this.ClearData();
    }

    private void UpdateUI()
    {
        this.ClearData();
        this.ShowVaultContent();
    }

    private void ShowVaultContent()
    {
        List<TreasuryInfo> treasuryInfoList = ConfigManager.inst.DB_Treasury.GetTreasuryInfoList();
        if(treasuryInfoList != null)
        {
            for(int i = 0; i < treasuryInfoList.Count; ++i)
            {
                VaultSlotItemRenderer itemRenderer = this.CreateItemRenderer(treasuryInfoList[i]);
                // Dictionary.Add throws on a repeated key, so config internalIds must be unique
                // and itemDict must be empty first; UpdateUI clears before rebuilding.
                this.itemDict.Add(treasuryInfoList[i].internalId, itemRenderer);
            }
        }

        this.Reposition();
    }

    private void ClearData()
    {
        foreach(KeyValuePair<int, VaultSlotItemRenderer> kvp in this.itemDict)
        {
            // Each row's ClearData unsubscribes its per-second handler before the object is hidden
            // and released.
            kvp.Value.ClearData();

            GameObject temp = kvp.Value.gameObject;
            temp.SetActive(false);
            this.itemPool.Release(temp);
        }
        this.itemDict.Clear();

        this.itemPool.Clear();
    }

    private void Reposition()
    {
        // reposition
        grid.repositionNow = true;
        grid.Reposition();
        this.scrollView.ResetPosition();

        // reset scroll view
        this.scrollView.gameObject.SetActive(false);
        this.scrollView.gameObject.SetActive(true);
    }

    private VaultSlotItemRenderer CreateItemRenderer(TreasuryInfo treasuryInfo)
    {
        GameObject go = this.itemPool.AddChild(grid.gameObject);
        go.SetActive(true);
        
        VaultSlotItemRenderer itemRenderer = go.GetComponent<VaultSlotItemRenderer>();
        itemRenderer.SetData(treasuryInfo);

        return itemRenderer;
    }
}
