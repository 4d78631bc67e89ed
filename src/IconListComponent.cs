/*
 * Binds a fixed list of Icons to a list of IconData by position, hiding icons that have no entry.
 * Init applies the name-fill setting and a default background before each icon receives its data.
 * It then replaces each icon's click, press and release delegates with handlers that show, delay
 * or stop an item tip.
 */
using System.Collections.Generic;

public class IconListComponent:ComponentRenderBase
{  
	public List<Icon> icons;
	
	/// <summary>
	/// Cleared by StopAutoFillIconName, which has to be called before Init to take effect.
	/// </summary>
	private bool _autoFill = true;
	
	public void StopAutoFillIconName()
	{
		_autoFill = false;
	}
	
    public override void Init()
    {
        List<IconData> datas = (data as IconListComponentData).data;

        for(int i = 0;i < icons.Count;i++)
        {
            if(i < datas.Count)
            {
				if(!_autoFill)
				{
					icons[i].StopAutoFillName();
				}
				// The default background is applied before FeedData; because Data is null,
				// Icon.LoadBackground then leaves it in place.
				if(datas[i].Data==null)
				{
					icons[i].LoadDefaultBackgroud();
				}
                icons[i].FeedData(datas[i]);
				// These are plain assignments, so any delegate set on the icon earlier is replaced
				// rather than joined.
				icons[i].OnIconClickDelegate = OnIconClick;
				icons[i].OnIconPressDelegate = OnIconPress;
				icons[i].OnIconRelaseDelegate = OnIconRelease;
                icons[i].gameObject.SetActive(true);
            }
            else
            {
                icons[i].gameObject.SetActive(false);
            }
        }
    }
	
	private void OnIconClick(Icon icon)
	{
		IconData iconData = icon.data as IconData;
		if (iconData != null && iconData.Data != null)
		{
			// Here Data must hold a boxed int; Icon itself parses the ToString() text instead.
			int itemId = (int)iconData.Data;
			Utils.ShowItemTip(itemId, icon.mBorder);
		}
	}
	
	private void OnIconPress(Icon icon)
	{
		IconData iconData = icon.data as IconData;
		if (iconData != null && iconData.Data != null)
		{
			int itemId = (int)iconData.Data;
			Utils.DelayShowTip(itemId, icon.mBorder);
		}
	}
	
	private void OnIconRelease(Icon icon)
	{
		Utils.StopShowItemTip();
	}

    public override void Dispose()
    {
        foreach (var icon in icons)
        {
            icon.Dispose();
        }
    }
}
