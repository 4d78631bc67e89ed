/*
 * Lays out a variable number of Icons in an NGUI table. CreateIcon clears the previous set, takes
 * icons first from the preassigned icons array and then from a lazily initialized GameObject pool,
 * feeds each one its data, and hides unused preassigned icons. The table repositions one frame-ish
 * delay later, and OnRepositionComplete fires from the table's reposition callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class IconGroup : MonoBehaviour
{
	public UITable table;
	public Icon iconPrefab;
	public Icon[] icons;
	public Action OnRepositionComplete;

	/// <summary>
	/// Guards the one-time pool Initialize, done on the first request past the preassigned icons.
	/// </summary>
	private bool init = false;
	/// <summary>
	/// Set in OnDestroy so the delayed reposition callback does not touch the table after the
	/// object is destroyed.
	/// </summary>
	private bool isDestroy;

	private List<Icon> list = new List<Icon>();
	public List<Icon> TotalIcons{ get { return list; } }

	private GameObjectPool pools = new GameObjectPool();

	public void Clear()
	{
		for(int i = 0; i < list.Count; ++i)
		{
			list[i].Dispose();
			pools.Release(list[i].gameObject);
		}
		if (table != null)
		{
			table.repositionNow = true;
			table.Reposition();

			// Unsubscribing here keeps OnReposition attached at most once, since CreateIcon
			// subscribes again after every Clear.
			table.onReposition -= OnReposition;
		}

		list.Clear();
	}

	private void OnReposition()
	{
		if(OnRepositionComplete != null)
		{
			OnRepositionComplete();
		}
	}

	public void Dispose()
	{
		Clear();
		pools.Clear();
		OnRepositionComplete = null;
	}


	public void CreateIcon(List<IconData> datas)
	{
		Clear();

		for (int i = 0; i < datas.Count; ++i)
		{
			IconData icondata = datas[i];
			Icon icon = GetIcon(i);
			icon.FeedData(icondata);
			NGUITools.SetActive(icon.gameObject, true);

			list.Add(icon);
		}

		// Example: with 2 preassigned icons and 1 data entry, icons[1] is hidden; with 5 entries,
		// entries 2 to 4 come from the pool instead.
		if(icons.Length > datas.Count)
		{
			for(int i = datas.Count; i < icons.Length; ++i)
			{
				Icon icon = icons[i];
				NGUITools.SetActive(icon.gameObject, false);
			}
		}

		if (table != null)
		{
			table.onReposition += OnReposition;
			table.repositionNow = true;
		}
		
		
		// Reposition is deferred by a short delay rather than run immediately after activating the
		// icons.
		Utils.ExecuteInSecs(0.001f, () => 
		{
		
			if(!isDestroy&&table!=null&&table.gameObject != null) {
				table.Reposition();
				
			}
		}
		
		);

		
	}

	void OnDestroy()
	{
		isDestroy=true;
	}

	Icon GetIcon(int index)
	{
		Icon icon = null;
		if (icons.Length > index)
			return icons[index];
		if (!init)
		{
			init = true;
			pools.Initialize(this.iconPrefab.gameObject, gameObject);
		}

		var go = pools.AddChild(table.gameObject);
		NGUITools.SetActive(go, true);
		icon = go.GetComponent<Icon>();

		return icon;
	}

}
