/*
 * Builds a titled row of reward icons. SetData instantiates one Icon child of the table per reward
 * pair and repositions the table, and Clear disposes every icon created so far.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class AnniversaryRewardContainer: MonoBehaviour
{
	public UILabel title;
	public UITable grid;
	public Icon itemPrefab;
	public UIScrollView scrollView;
	private List<Icon> _icons = new List<Icon>();

	/// <summary>
	/// Icons from earlier calls stay until Clear runs. With a null reward only the title is set.
	/// </summary>
	public void SetData(string title, Reward reward, int factor = 1)
	{
		this.title.text = title;
		if(reward == null)
			return;
		List<Reward.RewardsValuePair> rewards = reward.GetRewards();
		for(int i = 0; i < rewards.Count; i ++)
		{
			Reward.RewardsValuePair reward1 = rewards[i];
			Icon icon = GetIcon();
			ItemStaticInfo staticInfo = ConfigManager.inst.DB_Items.GetItem(reward1.internalID);
			// The shown amount is the reward value times factor. For example, value 20 with factor
			// 20 displays "400".
			IconData data = new IconData(staticInfo.ImagePath, (reward1.value * factor).ToString());

			data.Data = reward1.internalID;
			icon.FeedData(data);
		}
		
		grid.Reposition();
	}

	public void Clear()
	{
		for(int i = 0; i < _icons.Count; i ++)
		{
			_icons[i].Dispose();
		}
		_icons.Clear();
	}

	private Icon GetIcon()
	{
		GameObject go = NGUITools.AddChild(grid.gameObject, itemPrefab.gameObject);
		Vector3 scale = go.transform.localScale;
		// Only x and y are scaled to 0.75; z keeps the prefab's value.
		scale.x = scale.y = 0.75f;
		go.transform.localScale = scale;
		NGUITools.SetActive(go, true);
		Icon icon = go.GetComponent<Icon>();
		icon.StartAutoTip();
		icon.StopAutoFillName();
		_icons.Add(icon);
		return icon;
	}
}
