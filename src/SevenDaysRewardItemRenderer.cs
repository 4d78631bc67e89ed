/*
 * One reward entry with an item icon and count. Expired and Normal switch the expired object
 * between a grey look and the normal look.
 */
using UnityEngine;
using DB;
using I2.Loc;
using UI;

public class SevenDaysRewardItemRenderer : MonoBehaviour 
{
	public ItemIconRenderer itemRender;
	public GameObject expired;
	public UILabel count;
	
	public void SetData(int itemId,int count)
	{
		itemRender.SetData (itemId, string.Empty, false);
		this.count.text=count.ToString();
	}
	
	public void Expired()
	{
		GreyUtility.Grey(expired);
	}
	
	public void Normal()
	{
		GreyUtility.Normal(expired);
	}
}
