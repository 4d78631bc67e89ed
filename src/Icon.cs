/*
 * Renders one item icon from an IconData: text labels, a texture, optional toggled objects and a
 * background. Init reads the IconData and fills the labels and texture through SetData. It then
 * derives an item ID from IconData.Data to set the background and overwrite the first label with
 * the item name. Press, release and click handlers first invoke any external delegate, then show
 * or cancel item tips once StartAutoTip has been called. Dispose releases the texture and drops
 * the delegates so a pooled icon keeps no old listeners.
 */
using System;
using UI;
using UnityEngine;

public class Icon : ComponentRenderBase
{
	public UILabel[] labels;
	public UITexture texture;
	public GameObject[] visibles;
	public Transform mBorder;
	public UITexture iconBackground; //边框框

	//用于外部扩展点击事件
	public Action<Icon> OnIconPressDelegate;

	public Action<Icon> OnIconRelaseDelegate;

	public Action<Icon> OnIconClickDelegate;
	
	/// <summary>
	/// Off by default, so taps only run the external delegates until StartAutoTip enables the
	/// built-in tips.
	/// </summary>
	private bool autoShowTip = false;
	
	/// <summary>
	/// Must be cleared before Init runs, because Init calls LoadItemName; IconListComponent calls
	/// StopAutoFillName before FeedData for this reason.
	/// </summary>
	private bool autoFillName = true;
	
	public void StartAutoTip()
	{
		autoShowTip = true;
	}
	
	public void StopAutoFillName()
	{
		autoFillName = false;
	}
	
	public void OnClickHandler()
	{
		if (OnIconClickDelegate != null)
		{
			OnIconClickDelegate(this);
		}
		if (autoShowTip)
		{
			// The item ID comes from Data.ToString(), so a boxed int 1001 or the string "1001"
			// both yield 1001; text such as "abc" fails TryParse and no tip is shown.
			var icondata = data as IconData;
			if (icondata != null && icondata.Data != null)
			{
				string itemIDString = icondata.Data.ToString();
				int itemID = 0;
				if (int.TryParse(itemIDString, out itemID))
				{
					Utils.ShowItemTip(itemID, mBorder);
				}
			}
		}
	}
	
	protected virtual void LoadItemName()
	{
		if (!autoFillName)
		{
			return;
		}
		
		if (labels != null && labels.Length > 0)
		{
			var icondata = data as IconData;
			if (icondata != null && icondata.Data != null)
			{
				string itemIDString = icondata.Data.ToString();
				int itemID = 0;
				if (int.TryParse(itemIDString, out itemID))
				{
					// Runs after SetData in Init, so a parsed item ID replaces whatever
					// contents[0] put into the first label.
					Utils.SetItemName(labels[0], itemID);
				}
			}
		}
	}
	
	protected virtual void LoadBackground()
	{
		if (iconBackground != null)
		{			
			// When Data is null nothing changes here, so a background set earlier through
			// LoadDefaultBackgroud stays in place.
			var icondata = data as IconData;
			if (icondata != null && icondata.Data != null)
			{
				string itemIDString = icondata.Data.ToString();
				int itemID = 0;
				if (int.TryParse(itemIDString, out itemID))
				{
					Utils.SetItemBackground(iconBackground, itemID);
				}
			}
		}
	}
	
	public void OnPressHandler()
	{
		if (OnIconPressDelegate != null)
		{
			OnIconPressDelegate(this);
		}
		if (autoShowTip)
		{
			var icondata = data as IconData;
			if (icondata != null && icondata.Data != null)
			{
				string itemIDString = icondata.Data.ToString();
				int itemID = 0;
				if (int.TryParse(itemIDString, out itemID))
				{
					// Press schedules a delayed tip and OnReleaseHandler cancels it, so a quick
					// tap that releases before the delay ends shows no tip.
					Utils.DelayShowTip(itemID, mBorder);
				}
			}
		}
	}
	
	public void OnReleaseHandler()
	{
		if (OnIconRelaseDelegate != null)
		{
			OnIconRelaseDelegate(this);
		}

		if (autoShowTip)
		{
			Utils.StopShowItemTip();
		}
	}
	
	public void LoadDefaultBackgroud()
	{
		if(iconBackground!=null)
		{
			Utils.SetItemNormalBackground(iconBackground,0);
		}
		
	}
	
	public override void Init()
	{
		var icondata = data as IconData;
		
		// A non-null seticon sends the texture through CustomIconLoader with both the default path
		// and the custom URL; otherwise the plain path is built directly.
		if(icondata.seticon != null)
		{			
			SetData(icondata.image, icondata.seticon, icondata.contents);
		}
		else
		{
			SetData(icondata.image, icondata.contents);
		}
		
		LoadBackground();
		LoadItemName();
		 
		if (icondata.visibles != null)
		{
			SetVisibles(icondata.visibles);
		}
	}

	public void Empty()
	{
		NGUITools.SetActive(gameObject,false);
	}

	public override void Dispose()
	{
		if (texture != null)
		{						
			BuilderFactory.Instance.Release(texture);
		}

		OnIconPressDelegate = null;
		OnIconRelaseDelegate = null;
		OnIconClickDelegate = null;
	}

	/// <summary>
	/// Only the first label is written, so labels must hold at least one entry.
	/// </summary>
	public void SetSingleData(string content, string path)
	{
		// must be text
		labels[0].text = content;

		if (texture != null)
		{
			BuilderFactory.Instance.HandyBuild(texture, path, null, false, false, String.Empty);
		}
	}
	
	public void SetData(string path, params string[] contents)
	{
		// Forwards to the virtual overload, so a subclass that overrides SetData(string[], string)
		// also changes this entry point.
		SetData(contents, path);
	}

	public void SetData(string path, string customIconUrl, string[] contents)
	{
		// Labels and contents are matched by index, and any extra on either side is skipped: with
		// 3 labels and 2 contents, labels[2] keeps its old text.
		for (int i = 0; i < labels.Length; ++i)
		{
			if (i < contents.Length && labels[i])
			{				
				labels[i].text = contents[i];
			}
		}

		if (texture != null)
		{
			CustomIconLoader.Instance.requestCustomIcon(texture,path,customIconUrl, false);
		}
	}

	public virtual void SetData(string[] contents, string path)
	{
		for (int i = 0; i < labels.Length; ++i)
		{
			if (i < contents.Length && labels[i])
			{
				labels[i].text = contents[i];
			}
		}

		if (texture != null)
		{
			BuilderFactory.Instance.HandyBuild(texture, path, null, false, true, String.Empty);
		}
	}

	public void SetVisibles(bool[] allVisibleState)
	{
		if (visibles != null)
		{
			// Walks the requested states, not the objects: states beyond visibles.Length are
			// ignored, and objects past the end of allVisibleState are left as they are.
			for (int i = 0; i < allVisibleState.Length; ++i)
			{
				if (i < visibles.Length)
				{
					visibles[i].SetActive(allVisibleState[i]);
				}
			}
		}
	}
}
