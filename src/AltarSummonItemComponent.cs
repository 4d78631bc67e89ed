/*
 * Renders one reward slot on the orbit. Given a data object holding a reward id, it looks the
 * reward up in config and either hides its content and releases the icon, or builds the item icon
 * and shows its count. Clicks are forwarded through onItemClick, which the orbit controller sets.
 */
using System;
using UI;
using UnityEngine;

public class AltarSummonItemComponent : ComponentRenderBase
{
    [SerializeField]
    private UITexture _icon;
    
    [SerializeField]
    private UILabel _itemCount;
    
    [SerializeField]
    private GameObject _content;
    
    /// <summary>
    /// The slot index assigned by the orbit controller, which also serves as the key into its depth
    /// table.
    /// </summary>
    [HideInInspector]
    public int id;
    
    public Action onItemClick;
    
    private int rewardId;
    
    public void OnClick()
    {
        if (onItemClick != null)
        {
            onItemClick();
        }
    }
    
    #region ComponentRenderBase overrides
    
    public override void Init()
    {
        base.Init();
        // Data of any other type leaves the slot as it was.
        var d = data as AltarSummonItemComponentData;
        if (d == null)
        {
            return;
        }
        
        rewardId = d.rewardId;
        // A freshly created slot carries reward id 0; when no config entry matches the id, the
        // slot is shown empty.
        ConfigAltarSummonRewardInfo rewardConfig = ConfigManager.inst.DB_ConfigAltarSummonRewardMain.GetData(rewardId);
        if (rewardConfig == null)
        {
            ShowEmpty();
            return;
        }
        
        ShowItem(rewardConfig);
    }
    
    private void ShowEmpty()
    {
        _content.SetActive(false);
        // Releases whatever the builder placed on the icon, so an emptied slot shows nothing.
        BuilderFactory.Instance.Release(_icon);
    }
    
    private void ShowItem(ConfigAltarSummonRewardInfo rewardConfig)
    {
        _content.SetActive(true);
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(rewardConfig.itemId);
        BuilderFactory.Instance.HandyBuild((UIWidget)_icon, info.ImagePath, null, true, false, string.Empty);
        _itemCount.text = rewardConfig.itemCount.ToString();
        AdjustLocalEulerAnges();
    }
    
    /// <summary>
    /// Zeroes the local rotation of every child under the icon, so built content is not tilted
    /// relative to the icon itself.
    /// </summary>
    private void AdjustLocalEulerAnges()
    {
        Transform itemRoot = _icon.transform;
        for (int i = 0; i < itemRoot.childCount; i++)
        {
            Transform child = itemRoot.GetChild(i);
            child.localEulerAngles = Vector3.zero;
        }
    }
    
    public override void Dispose()
    {
        base.Dispose();
    }
    
    #endregion
}
