/*
 * Drives the trading building in the city: selecting it opens the touch circle, whose buttons
 * AddActionButton builds for the store, the magic store, the public and non-public auction scenes
 * and, when the exchange switch is on, the trading hall. InitBuilding hooks the selection and
 * per-second events and loads an info board prefab under boardRoot. Dispose unhooks both events
 * and destroys the board. Each second ShowBuildingTipInfo resets both hint objects and shows the
 * overdue-goods hint only while the trading hall is available and holds overdue goods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UI;
using Pathfinding.Serialization.JsonFx;

public class BuildingControllerBlackMarket : BuildingControllerNew
{
	private const string path = "Prefab/City/InfoBoard";

	[SerializeField]
	GameObject _hasOverdueGoods;

	[SerializeField]
	GameObject _hasWorldAuctionGoods;

	public Transform boardRoot;
	private GameObject infoBoard;

	private HubPort loadItem = MessageHub.inst.GetPortByAction("npcstore:loadGoods");


	/// <summary>
	/// Outside the editor, a click event is recorded first by serializing a BIClick inside a
	/// BIFormat to JSON. In the editor only the store dialog opens.
	/// </summary>
	public void OnBulidngClick()
	{
		if (!Application.isEditor)
		{
			BIClick _click = new BIClick();
			_click.key = "npcstore";
			_click.value = "click";

			BIFormat _dataItem = new BIFormat();
			_dataItem.d_c1 = _click;

			string bi_msg = JsonWriter.Serialize(_dataItem);
			Ixnelix.IxnelixBi.Instance.TraceEvent("clickbuilding", bi_msg);
		}

		UIManager.inst.OpenDlg("NpcStoreDialog", null, true);
	}

	private void OpenMagicStoreDlg()
	{
		UIManager.inst.OpenDlg("MagicStoreDialog", null, true);
	}

    /// <summary>
    /// Fills the touch circle list with four buttons in fixed order, then a fifth only when
    /// PlayerData.inst.ExchangeSwitch is on, and sets the circle title. The click sound plays on
    /// every call.
    /// </summary>
    public override void AddActionButton(ref List<CityCircleBtnPara> ccbp)
    {
		AudioManager.Instance.PlaySound("sfx_city_click_trading_post");

        CityCircleBtnPara p = new CityCircleBtnPara(AtlasType.Gui_2, "icon_market_place", "id_marketplace", new EventDelegate(delegate()
		{
			OnBulidngClick();
		}));

		ccbp.Add(p);

		p = new CityCircleBtnPara(AtlasType.Gui_2, "icon_magic_store", "id_magic_store", new EventDelegate(delegate()
		{
			OpenMagicStoreDlg();
		}));

		ccbp.Add(p);

		p = new CityCircleBtnPara(AtlasType.Gui_2, "icon_auction_house", "id_auction", new EventDelegate(delegate()
		{
			AuctionHelper.Instance.ShowAuctionScene(AuctionHelper.AuctionType.PUBLIC_AUCTION);
		}));

		ccbp.Add(p);

		p = new CityCircleBtnPara(AtlasType.Gui_2, "icon_black_market", "id_black_market", new EventDelegate(delegate()
		{
			AuctionHelper.Instance.ShowAuctionScene(AuctionHelper.AuctionType.NON_PUBLIC_AUCTION);
		}));

		ccbp.Add(p);


        if (PlayerData.inst.ExchangeSwitch)
        {
            p = new CityCircleBtnPara(AtlasType.Gui_2, "icon_trading_hall", "id_exchange_hall", new EventDelegate(delegate ()
            {
                // The button is listed whenever the switch is on, but the trading hall opens only
                // if the payload allows it; otherwise a localized toast is shown instead.
                if (TradingHallPayload.Instance.ShouldShowTradingHall)
                {
                    TradingHallPayload.Instance.ShowFirstScene();
                }
                else
                {
                    UIManager.inst.toast.Show(Utils.XLAT("toast_exchange_hall_not_open"));
                }
            }));

            ccbp.Add(p);
        }

        CityTouchCircle.Instance.Title = Utils.XLAT("exchange_name");
    }

	public override void InitBuilding()
	{
		base.InitBuilding ();
		
		onBuildingSelected += OnBuildingSelected;
		Oscillator.Instance.secondEvent += OnSecondEvent;

		// The board is loaded only while none exists. The callback copies the loaded prefab under
		// boardRoot, initialises the copy and then unloads the loaded asset, leaving the copy in
		// the scene.
		if (null == infoBoard) {
			AssetManager.Instance.LoadAsync (path, (obj, ret) => {
				infoBoard = Utils.DuplicateGOB(obj as GameObject, boardRoot);
				InfoBoard ib = infoBoard.GetComponent<InfoBoard>();		
				ib.Init("trading_post_scrolling_title");
				AssetManager.Instance.UnLoadAsset(path);
			});
		}
	}

	public override void Dispose()
	{
		base.Dispose ();

		onBuildingSelected -= OnBuildingSelected;
		// Oscillator may already be gone during teardown, so the per-second handler is removed
		// only while it is available.
		if (Oscillator.IsAvailable)
		{
			Oscillator.Instance.secondEvent -= OnSecondEvent;
		}
		
		// Clearing the field after destroying the board lets a later InitBuilding pass its null
		// check and load a fresh board.
		if(null != infoBoard)
		{
			UnityEngine.Object.Destroy(infoBoard);
			infoBoard = null;
		}
	}

	public void OnTradingHallClicked()
	{
		TradingHallPayload.Instance.ShowFirstScene(1);
	}

	public void OnWorldAuctionClicked()
	{
		AuctionHelper.Instance.ShowAuctionScene(AuctionHelper.AuctionType.WORLD_AUCTION);
	}

	void OnSecondEvent(int time)
	{
		ShowBuildingTipInfo();
	}

	void ShowBuildingTipInfo()
	{
		// Both hints are hidden first, so a hint stays visible only while its condition still
		// holds on each tick. For example, if the overdue count drops from 2 to 0, the hint
		// disappears on the next second.
		NGUITools.SetActive(_hasOverdueGoods, false);
		NGUITools.SetActive(_hasWorldAuctionGoods, false);
		if (PlayerData.inst.ExchangeSwitch && TradingHallPayload.Instance.ShouldShowTradingHall
			&& TradingHallPayload.Instance.GoodOverdueCount > 0)
		{
			NGUITools.SetActive(_hasOverdueGoods, true);
		}
	}

	void OnBuildingSelected()
	{
		CitadelSystem.inst.OpenTouchCircle();
	}
}
