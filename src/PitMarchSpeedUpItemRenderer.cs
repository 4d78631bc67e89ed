/*
 * Shows the pit speed-up gold cost from the pit payload. It colors the price and enables the buy
 * button only when the host player's currency covers the cost. A press is reported through a
 * parameterless callback. Initialize stores that callback and draws immediately.
 */
using System;
using UnityEngine;

public class PitMarchSpeedUpItemRenderer : MonoBehaviour
{
	public UILabel 				m_ItemName;
	public UILabel 				m_ItemDesc;
	public UILabel 				m_ItemPrice;
	public UIButton 			m_BuyButton;
	
	System.Action 				m_Callback;
	
	public void Initialize(System.Action callback)
	{
		m_Callback = callback;
		UpdateUI();
	}
	
	public void UpdateUI()
	{
		int gold = PitExplorePayload.Instance.PitSpeedUpCost;
		m_ItemPrice.text = Utils.FormatThousands(gold.ToString());
		
		if (PlayerData.inst.hostPlayer.Currency >= gold)
		{
			m_ItemPrice.color = Color.white;
			m_BuyButton.isEnabled = true;
		}
		else
		{
			m_ItemPrice.color = Color.red;
			m_BuyButton.isEnabled = false;
		}
	}
	
	public void OnBuyAndUse()
	{
		if (m_Callback != null)
			m_Callback();
	}
}
