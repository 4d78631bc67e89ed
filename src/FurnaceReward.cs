/*
 * Shows one furnace reward: the reward item's icon, its quality frame and an "x" count label.
 * Clicking reports rewardItemId through OnItemUnSelected, and press and release show and hide the
 * item tip.
 */
using UnityEngine;

public class FurnaceReward : MonoBehaviour
{
	public UITexture background;
	public UITexture icon;
    public UILabel itemCount;
	public int rewardItemId;
	public int rewardCount;
	public System.Action<int> OnItemUnSelected;

	public void OnItemPress()
	{
        Utils.DelayShowTip(rewardItemId, background.transform);
	}

    public void OnClickHandler()
    {
        if (null != OnItemUnSelected)
        {
            OnItemUnSelected(rewardItemId);
        }
    }

	public void OnItemRelease()
	{
        Utils.StopShowItemTip();
	}

	public void Refresh(int count)
	{
        if (count <= 0)
        {
            NGUITools.SetActive(gameObject, false);
            rewardCount = 0;
        }
        else
        {
            NGUITools.SetActive(gameObject, true);
        }
	}

	public void Dispose()
	{
        BuilderFactory.Instance.Release(icon);
        BuilderFactory.Instance.Release(background);
	}

	public void SetData(int itemId, int count)
	{
		// Textures are rebuilt only when the reward item changes, so repeated count updates reuse
		// the loaded images.
		if (this.rewardItemId != itemId)
		{
			this.rewardItemId = itemId;
			var itemStaticData = ConfigManager.inst.DB_Items.GetItem(itemId);
			if (itemStaticData != null)
			{
                BuilderFactory.Instance.Build(icon, itemStaticData.ImagePath, null, true, false, true);
                BuilderFactory.Instance.Build(background, Utils.GetQualityImagePath(itemStaticData.Quality), null, true, false, true);
            }
		}

        // A count of 0 or less hides the slot. Example: SetData(id, 5) shows it with rewardCount 5
        // and the label x5.
        if (count <= 0)
        {
            NGUITools.SetActive(gameObject, false);
            rewardCount = 0;
        }
        else
        {
            NGUITools.SetActive(gameObject, true);
        }
        rewardCount = count;
        // rewardCount is never kept below 0.
        if (rewardCount < 0)
        {
            rewardCount = 0;
        }
        itemCount.text = "x" + count;
	}
}
