/*
 * A popup that speeds up one march. It shows the march state, a countdown and a progress bar, and
 * lists speed-up offers. Outside the pit, the item renderers report use or purchase through
 * OnUseOrPurchase, which sends item requests carrying the march id and owner. Inside the pit, the
 * pit renderers trigger an Abyss speed-up request instead. Successful requests play a sound and
 * run Update, which closes the popup once the march is missing, finished or past its end time.
 * Otherwise Update refreshes the display and aims the tile camera at the troops. Item database
 * events are subscribed in OnOpen and removed in OnClose.
 */
using DB;
using March;
using UI;
using System.Collections;
using UnityEngine;

public class MarchSpeedUpPopup : Popup
{
	public class Parameter : PopupParameter
	{
		public MarchData	marchData;
	}

	public UIProgressBar				m_Progress;
	public UILabel						m_Status;
	public UILabel						m_Timer;
	public UIGrid						m_Grid;
	public UIGrid						m_PitGrid;

	public MarchSpeedUpItemRenderer[]	m_Items;
	public PitMarchSpeedUpItemRenderer[]m_PitItems;

	Parameter							m_Parameter;
	March.March							m_MarchControler;

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		
		// A parameter of any other type aborts opening before the item events are subscribed.
		m_Parameter = orgParam as Parameter;
		if (m_Parameter == null)
			return;
		
		// The march controller is looked up by id in the march system. Update uses its troops view
		// to steer the camera.
		m_MarchControler = GameEngine.Instance.marchSystem.marches[m_Parameter.marchData.marchId];
		
		// Exactly one of the two grids is active, chosen by whether the player is in the pit.
		NGUITools.SetActive(m_Grid.gameObject, !PlayerData.inst.IsInPit);
		NGUITools.SetActive(m_PitGrid.gameObject, PlayerData.inst.IsInPit);
		
		if (PlayerData.inst.IsInPit)
		{
			UpdatePitItems();
		}
		else
		{
			UpdateItems();
		}
		// Runs once now so the countdown is filled when the popup opens. It closes the popup at
		// once if the march can no longer be sped up.
		Update();
		
		// Any item change or removal re-initializes the regular renderers, so owned counts and
		// prices are recomputed.
		DBManager.inst.DB_Item.onDataChanged += OnItemDataChanged;
		DBManager.inst.DB_Item.onDataRemoved += OnItemDataRemoved;
	}
	
	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		
		DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
		DBManager.inst.DB_Item.onDataRemoved -= OnItemDataRemoved;
	}

	void UpdateItems()
	{
		for (int i = 0; i < m_Items.Length; i++)
		{
			MarchSpeedUpItemRenderer render = m_Items[i];
			render.Initialize(OnUseOrPurchase);
		}
	}
	
	void UpdatePitItems()
	{
		for (int i = 0; i < m_PitItems.Length; i++)
		{
			PitMarchSpeedUpItemRenderer render = m_PitItems[i];
			render.Initialize(OnUsePitSpeedUp);
		}
		m_PitGrid.Reposition();
	}

	void OnItemDataChanged(int itemId)
	{
		UpdateItems();
	}
	
	void OnItemDataRemoved(int itemId)
	{
		UpdateItems();
	}
	
	public void OnClosePressed()
	{
		UIManager.inst.ClosePopup(ID);
	}
	
	void OnUsePitSpeedUp()
	{
		Hashtable postData = new Hashtable();
		// The owner uid is read from the march database at send time, not from the parameter's
		// copy.
		postData.Add("march_id", m_Parameter.marchData.marchId);
		postData.Add("march_owner_uid", DBManager.inst.DB_March.Get(
			m_Parameter.marchData.marchId).ownerUid);
		MessageHub.inst.GetPortByAction("Abyss:marchSpeedUp").SendRequest(postData, 
		(ret, args) =>
		{
			if (ret)
			{
				Hashtable hash = args as Hashtable;
				// A reply carrying errno ends the handling without storing or refreshing anything.
				if (hash != null && hash.ContainsKey("errno"))
				{
					int errorCode = 0;
					int.TryParse(hash["errno"].ToString(), out errorCode);
					return;
				}
				
				if (hash != null && hash.ContainsKey("march_speedup"))
				{
					int speedUpTimes = 0;
					int.TryParse(hash["march_speedup"] as string, out speedUpTimes);
					PitExplorePayload.Instance.PitSpeedUpTimes = speedUpTimes;
				}
				// The reply arrives asynchronously, so the refresh is gated on the popup object
				// itself.
				if (this != null)
				{
					UpdatePitItems();
					AudioManager.Instance.PlaySound("sfx_march_speed_up", false);
					Update();
				}
			}
		});
	}
	
	void OnUseOrPurchase(ShopStaticInfo shopInfo, bool purchase)
	{
		if (purchase)
		{
			MarchData data = m_Parameter.marchData;
			// Closes the popup instead of buying when the march is gone or in none of the four
			// states that can be sped up.
			if (data == null || (data.state & ( MarchData.MarchState.marching | MarchData.MarchState.returning | MarchData.MarchState.encamped | MarchData.MarchState.gathering)) == 0)
			{
				OnClosePressed();
				return;
			}
			
			long userCurrency = PlayerData.inst.hostPlayer.Currency;
			int price = ItemBag.Instance.GetShopItemPrice(shopInfo.ID);
			// If the price is above the host player's currency, the not-enough-gold tip is shown
			// and every popup is closed.
			if (price > userCurrency)
			{
				Utils.ShowNotEnoughGoldTip();
				UIManager.inst.CloseAllPopup();
				return;
			}
				
			Hashtable postData = new Hashtable();
			postData.Add("march_id", data.marchId);
			postData.Add("march_owner_uid", DBManager.inst.DB_March.Get(
				data.marchId).ownerUid);
			postData.Add("march_type", "pvp");
			
			ItemBag.Instance.BuyAndUseShopItem(shopInfo.ID, postData, OnUseCallback);
		}
		else
		{
			MarchData data = m_Parameter.marchData;
			Hashtable postData = new Hashtable();
			postData.Add("march_id", data.marchId);
			postData.Add("march_owner_uid", DBManager.inst.DB_March.Get(
				data.marchId).ownerUid);
			postData.Add("march_type", "pvp");
			
			if (data == null || (data.state & ( MarchData.MarchState.marching | MarchData.MarchState.returning | MarchData.MarchState.encamped | MarchData.MarchState.gathering)) == 0)
			{
				OnClosePressed();
				return;
			}
			// Uses one owned item, identified by its internal id, on the march.
			ItemBag.Instance.UseItem(shopInfo.Item_InternalId, 1, postData, OnUseCallback);
		}
	}
	
	void OnUseCallback(bool ret, object data)
	{
		if (ret)
		{
			// Any exception thrown during the refresh is logged as the popup having been closed
			// and is not rethrown.
			try
			{
				AudioManager.Instance.PlaySound("sfx_march_speed_up", false);
				Update();
			}
			catch
			{
				D.warn("[MarchSpeedUpPopup]OnUseCallback: popup has been closed.");
			}
		}
	}

	void Update()
	{
		// Closes when the march is missing, done, neither on its way, encamped nor gathering, or
		// already past its end time.
		if (m_Parameter.marchData == null || 
			m_Parameter.marchData.state == MarchData.MarchState.done ||
			(m_Parameter.marchData.state & ( MarchData.MarchState.marching | MarchData.MarchState.returning | MarchData.MarchState.encamped | MarchData.MarchState.gathering)) == 0 ||
			m_Parameter.marchData.endTime - NetServerTime.inst.ServerTimestamp <= 0)
		{
			OnClosePressed();
			return;
		}
		
		if (m_Parameter.marchData != null)
		{
			m_Status.text = m_Parameter.marchData.loc_marchState;
			// Progress is the elapsed share of the march. For example, start 1000, end 1200 and
			// server time 1150 give timeLeft 50, timeLength 200 and a value of 0.75. The check
			// above guarantees timeLeft is positive here.
			int timeLeft = m_Parameter.marchData.endTime - NetServerTime.inst.ServerTimestamp;
			int timeLength = m_Parameter.marchData.endTime - m_Parameter.marchData.startTime;
			m_Progress.value = 1f - ((float)timeLeft / timeLength);
			m_Timer.text = Utils.FormatTime(timeLeft);
		}
		if (m_MarchControler != null && 
			m_MarchControler.troopsView != null &&
			m_MarchControler.troopsView._circleBtnParent != null)
		{
			// Keeps the tile camera aimed at the troops' circle button and updates the map's
			// current K, X, Y from the camera position, so the map follows the march while the
			// popup is open.
			UIManager.inst.tileCamera.SetTargetLookPosition(m_MarchControler.troopsView._circleBtnParent.position);
			Vector3 currentPos = UIManager.inst.tileCamera.transform.position;
			PVPSystem.Instance.Map.CurrentKXY = m_Parameter.marchData.MapData.ConvertWorldPositionToTileKXY(currentPos);
		}
	}
}
