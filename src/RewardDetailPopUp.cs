/*
 * Shows item rewards passed in by the caller as a map from item id to count, each as an icon
 * labeled "X" plus the count. OnShow takes the title, close callback and map from a Parameter and
 * builds one icon per entry, and OnHide disposes and destroys the icons. Each icon stores its item
 * id: a click shows an item tip at once, a press shows one after a delay, and a release stops it.
 * Claim only closes the popup, which runs the caller's callback.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class RewardDetailPopUp : Popup
{
	public new class Parameter : PopupParameter
	{
		public int reward_id;

		public string title;

		public Action onCloseHandler;

		public Dictionary<int, int> items;
	}

	public UILabel title;

	public UIButton claimBt;

	public UITable table;

	public Icon rewardItemPrefab;

	public UIScrollView scrollView;

	public UILabel normalTip;

	private List<Icon> items = new List<Icon>();

	private int reward_id;

	private int XPRewrds;

	private Dictionary<int, int> _items = new Dictionary<int, int>();

	public Action onCloseHandler;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Parameter parameter = orgParam as Parameter;
		if (parameter != null)
		{
			reward_id = parameter.reward_id;
			title.text = parameter.title;
			onCloseHandler = parameter.onCloseHandler;
			// The caller's dictionary is shared, not copied, and is read when the icons are built.
			_items = parameter.items;
			UpdateUI();
			AddEventHandler();
		}
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		Clear();
		RemoveEventHandler();
	}

	public void OnCloseHandler()
	{
		UIManager.inst.ClosePopup(base.ID, null);
		if (onCloseHandler != null)
		{
			onCloseHandler();
		}
	}

	private void Clear()
	{
		using (List<Icon>.Enumerator enumerator = items.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Icon icon = enumerator.Current;
				icon.Dispose();
				NGUITools.SetActive(icon.gameObject, false);
				UnityEngine.Object.Destroy(icon.gameObject);
			}
		}
		items.Clear();
	}

	private void AddEventHandler()
	{
	}

	private void RemoveEventHandler()
	{
	}

	private void UpdateUI()
	{
		CreateRewardItem();
		table.repositionNow = true;
		table.Reposition();
		scrollView.ResetPosition();
	}

	private void CreateRewardItem()
	{
		using (Dictionary<int, int>.KeyCollection.Enumerator enumerator = _items.Keys.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Icon icon = GetItem();
				ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(enumerator.Current);
				int count = _items[enumerator.Current];
				IconData iconData = new IconData(itemInfo.ImagePath, new string[1]
				{
					"X" + count.ToString()
				});
				// The click and press handlers read this item id back to choose the tip.
				iconData.Data = enumerator.Current;
				icon.StopAutoFillName();
				icon.OnIconClickDelegate = OnIconClick;
				icon.OnIconPressDelegate = OnIconPress;
				icon.OnIconRelaseDelegate = OnIconRelease;
				icon.FeedData(iconData);
			}
		}
	}

	private void OnIconClick(Icon icon)
	{
		IconData iconData = icon.data as IconData;
		if (iconData != null && iconData.Data != null)
		{
			// Data holds the boxed int set in CreateRewardItem, so this unboxing cast matches.
			int itemID = (int)iconData.Data;
			Utils.ShowItemTip(itemID, icon.mBorder, 0L, 0L, 0);
		}
	}

	private void OnIconPress(Icon icon)
	{
		IconData iconData = icon.data as IconData;
		if (iconData != null && iconData.Data != null)
		{
			int itemID = (int)iconData.Data;
			Utils.DelayShowTip(itemID, icon.mBorder, 0L, 0L, 0);
		}
	}

	private void OnIconRelease(Icon icon)
	{
		Utils.StopShowItemTip();
	}

	private Icon GetItem()
	{
		GameObject go = NGUITools.AddChild(table.gameObject, rewardItemPrefab.gameObject);
		Icon icon = go.GetComponent<Icon>();
		items.Add(icon);
		NGUITools.SetActive(go, true);
		return icon;
	}

	public void OnClaimClickHandler()
	{
		OnCloseHandler();
	}
}
