/*
 * Holds one gem config entry and draws its icon, item background and level; the owning list sets
 * the selection marker through Select, and press and release show and hide the tip for the gem's
 * item.
 */
using System;
using UnityEngine;

/// <summary>
/// A cell of the gem handbook: one gem of the gem table, its icon and level. A click reports the
/// cell through OnSelectedHandler.
/// </summary>
public class GemHandbookComponent : MonoBehaviour
{
    public UITexture icon;
    public UITexture background;
    public UILabel level;
    public GameObject selected;

    public ConfigEquipmentGemInfo gemConfigInfo;

    public event Action<GemHandbookComponent> OnSelectedHandler;

    public bool Select
    {
        set { NGUITools.SetActive(selected, value); }
    }

    public void FeedData(ConfigEquipmentGemInfo gemConfig)
    {
        gemConfigInfo = gemConfig;
        // Feeding always clears the selection marker; a null config leaves the previous icon and
        // level in place.
        Select = false;
        if (gemConfig == null)
            return;
        if (icon != null)
            BuilderFactory.Instance.HandyBuild(icon, gemConfig.IconPath);
        if (background != null)
            Utils.SetItemBackground(background, gemConfig.itemID);
        if (level != null)
            level.text = string.Format("+{0}", gemConfig.level);
    }

    public void OnClick()
    {
        if (OnSelectedHandler != null)
            OnSelectedHandler(this);
    }

    public void OnPressItem()
    {
        if (gemConfigInfo != null)
            Utils.DelayShowTip(gemConfigInfo.itemID, transform);
    }

    public void OnReleaseItem()
    {
        Utils.StopShowItemTip();
    }

    private void OnDestroy()
    {
        // Releases the icon texture that FeedData built through HandyBuild.
        if (icon != null)
            BuilderFactory.Instance.Release(icon);
    }
}
