/*
 * Controls the daily-delivery building. It shows a collect hint when the month card or the
 * subscription has a reward waiting, or an activate hint when the month card is not active. Hints
 * are tracked only when the IAP store is enabled; in that case InitBuilding checks state once and
 * rechecks on month card data updates and subscription events. OpenMonthCard and the touch-circle
 * buttons send the player to the month card popup or the subscription flow, chosen from the same
 * active and collectable checks.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public class BuildingControllerDock : BuildingControllerNew
{
    public GameObject activehint;
    public GameObject collecthint;

	public override void InitBuilding()
	{
		base.InitBuilding();

        if (Utils.IsIAPStoreEnabled)
        {
            onBuildingSelected += OnBuildingSelected;
            CheckState();
            DB.DBManager.inst.DB_MonthCard.onDataUpdated += OnDBChanged;
            SubscriptionEvents.updateEvent.AddListener(CheckState);
        }
        else
        {
            activehint.SetActive(false);
            collecthint.SetActive(false);
        }
    }
    public override void Dispose()
	{
		base.Dispose();
            onBuildingSelected -= OnBuildingSelected;
            DB.DBManager.inst.DB_MonthCard.onDataUpdated -= OnDBChanged;
            SubscriptionEvents.updateEvent.RemoveListener(CheckState);
    }

	void OnDBChanged(long uid)
    {
		if(uid == PlayerData.inst.uid)
        {
			CheckState();
        }
    }

	/// <summary>
	/// Resets both hints, then shows at most one: collect if either source can be collected,
	/// otherwise activate if the month card is not active. With an active card and nothing to
	/// collect, both hints stay hidden.
	/// </summary>
	void CheckState()
    {
	    activehint.SetActive(false);
	    collecthint.SetActive(false);

        DB.MonthCardData mcData = DB.DBManager.inst.DB_MonthCard.Get(PlayerData.inst.uid);
        bool monthcardActive = IsMonthCardActive();

        bool subscriptionActive = SubscriptionSystem.Instance.IsActive();

        bool monthcardCanCollect = IsMonthCardCanCollect();
        bool subscriptionCanCollect = SubscriptionSystem.Instance.CanCollect();

		if (monthcardCanCollect || subscriptionCanCollect)
	    {
            collecthint.SetActive(true);
	    }
        else if (!monthcardActive)
	    {
	        activehint.SetActive(true);   
	    }
    }

    /// <summary>
    /// The card counts as active while the server update time is before its expiration date; at or
    /// after that moment it is inactive.
    /// </summary>
    private bool IsMonthCardActive()
    {
        DB.MonthCardData mcData = DB.DBManager.inst.DB_MonthCard.Get(PlayerData.inst.uid);
	    bool isMonthcardActive = NetServerTime.inst.UpdateTime < mcData.expiration_date;
	    return isMonthcardActive;
    }

    /// <summary>
    /// Collectable means active with no award taken today. For example, a card claimed yesterday
    /// and expiring tomorrow returns true.
    /// </summary>
    private bool IsMonthCardCanCollect()
    {
        DB.MonthCardData mcData = DB.DBManager.inst.DB_MonthCard.Get(PlayerData.inst.uid);
        bool monthcardActive = IsMonthCardActive();
        bool notGetAward = !NetServerTime.inst.IsToday(mcData.last_award_time);
	    return monthcardActive && notGetAward;
	}

	void OnBuildingSelected()
	{
        CitadelSystem.inst.OpenTouchCircle();
	}

	/// <summary>
	/// Outside the editor, records a click event as serialized JSON before choosing what to open.
	/// </summary>
	public void OpenMonthCard()
	{
		if (!Application.isEditor)
		{
			BIClick _click = new BIClick();
			_click.key = "monthcard";
			_click.value = "click";

			BIFormat _dataItem = new BIFormat();
			_dataItem.d_c1 = _click;

			string bi_msg = JsonWriter.Serialize(_dataItem);
			Ixnelix.IxnelixBi.Instance.TraceEvent("clickbuilding", bi_msg);
		}

        AudioManager.Instance.StopAndPlaySound("sfx_city_click_signin_rewards");

        // With subscriptions open, the first matching case wins: a collectable month card, then a
        // collectable subscription, then an inactive month card, then an inactive subscription. If
        // both are active with nothing to collect, nothing opens. With subscriptions closed, the
        // month card popup always opens.
        if (SubscriptionSystem.Instance.OpenSubscribe)
        {
            bool monthcardActive = IsMonthCardActive();
            bool subscriptionActive = SubscriptionSystem.Instance.IsActive();

            bool monthcardCanCollect = IsMonthCardCanCollect();
            bool subscriptionCanCollect = SubscriptionSystem.Instance.CanCollect();

            if (monthcardCanCollect)
            {
                ShowMonthCard();
            }
            else if (subscriptionCanCollect)
            {
                SubscriptionSystem.Instance.Start();
            }
            else if (!monthcardActive)
            {
                ShowMonthCard();
            }
            else if (!subscriptionActive)
            {
                SubscriptionSystem.Instance.Start();
            }
        }
        else
        {
            ShowMonthCard();
        }
	}


	private void ShowMonthCard()
    {
		Utils.ShowMonthCardPopup();
	}

    public override void AddActionButton(ref List<CityCircleBtnPara> ftl)
    {
		AudioManager.Instance.PlaySound("sfx_city_click_tavern");
		CityTouchCircle.Instance.Title = Utils.XLAT("daily_delivery_building_name");

		CityCircleBtnPara p = new CityCircleBtnPara(AtlasType.Gui_2, "icon_month_card", "id_daily_delivery", new EventDelegate(delegate()
		{
			ShowMonthCard();
		}));
		ftl.Add(p);

		// The subscription button appears only when subscriptions are open and the channel is
		// Google Play. Its icon and label text key come from SubscriptionSystem.
		if (SubscriptionSystem.Instance.OpenSubscribe && CustomDefine.Channel == CustomDefine.ChannelEnum.GooglePlay)
        {
		    p = new CityCircleBtnPara(AtlasType.Gui_2, SubscriptionSystem.Instance.CircleMenuIcon, 
		                                SubscriptionSystem.Instance.CircleMenuTextKey, new EventDelegate(delegate()
		    {
		        SubscriptionSystem.Instance.Start();
		    }));
		    ftl.Add(p);
		}

    }
}
