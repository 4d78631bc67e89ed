/*
 * Drives one donation column in the alliance tech donate view. SetData copies a decoded donate
 * slot into a Data value, and SetDetail shows the cost, icon and rewards while recording the
 * player's current stock of that resource. OnDonateHandler then does one of three things: it
 * offers to clear the shared donate cooldown for gold, reports a shortfall, or calls
 * OnDonateDelegater with the column index and zero gold. A shortfall in a regular resource opens a
 * purchase popup, and that popup's buy callback donates with a gold amount instead. currentValue,
 * m_lackRes and resourceType are set in SetDetail and read by the click handlers, so SetData must
 * run before any click.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using UI;

public class AllianceTechDonateItem : MonoBehaviour
{

    public UILabel title;
    public UILabel allianceDonation;
    public UILabel allianceXp;
    public UILabel honorValue;
    public RewardNormalItem[] rewardItems;

    public int index;
    public UISprite resourceIcon;
    public UILabel donateValue;

    public GameObject closeContent;

    private AllianceTechDonateItem.Data _data;
    public Action<int,int> OnDonateDelegater;

    private long currentValue;
    /// <summary>
    /// Set while the cooldown popup is open so repeated clicks don't open more popups. Both the
    /// confirm and close callbacks reset it.
    /// </summary>
    private bool displayClearCD;

    public Action OnRefreshHandler;

    /// <summary>
    /// Cleared and refilled on every open SetDetail. It holds the missing amount keyed by the
    /// resource's texture path and is handed to the purchase popup.
    /// </summary>
    private Dictionary<string, long> m_lackRes = new Dictionary<string, long>(4);
    private Dictionary<string, int> m_lackitem = new Dictionary<string, int>(1);

    private ItemBag.ItemType resourceType = ItemBag.ItemType.food;

    public void OnDonateHandler()
    {
        if (!PlayerData.inst.allianceTechManager.canDonate)
        {
            if (!displayClearCD)
            {
                displayClearCD = true;
                int clearGoldNum = 0;
                GameConfigInfo clearGoldCost = ConfigManager.inst.DB_GameConfig.GetData("alliance_donate_cd_second_per_gold");
                int unitPrice = 1;
                if (clearGoldCost != null)
                {
                    unitPrice = clearGoldCost.ValueInt;
                }
                // Seconds left on the alliance donate cooldown: the manager's stored timestamp
                // minus current server time.
                int restTime = PlayerData.inst.allianceTechManager.codeDownTime - NetServerTime.inst.ServerTimestamp;
                clearGoldNum = ItemBag.CalculateCost(restTime, unitPrice);

                GoldConsumePopup.Parameter goldParam = new GoldConsumePopup.Parameter();
                goldParam.confirmButtonClickEvent = ConFirmCallBack;
                goldParam.closeButtonCallbackEvent = OnClosePopUpHandler;
                goldParam.lefttime = restTime;
                goldParam.goldNum = clearGoldNum;
                goldParam.unitprice = unitPrice;
                Dictionary<string, string> para = new Dictionary<string, string>();
                para.Add("num", clearGoldNum.ToString());
                goldParam.description = I2.Loc.ScriptLocalization.GetWithPara("confirm_gold_spend_cooldown_instant_desc", para, true);
                UIManager.inst.OpenPopup("GoldConsumePopup", goldParam);
            }
            return;
        }
        // Compares the cost with the stock captured at the last SetDetail, not with a fresh read.
        if (_data.count> currentValue)
        {
            // Gold cannot be bought with gold. A gold shortfall therefore closes the top popup and
            // shows the not-enough-gold tip instead of the purchase popup.
            if(_data.type=="gold")
            {
                UIManager.inst.CloseTopPopup(null);
                Utils.ShowNotEnoughGoldTip();
                return;
            }
			ResNotEngough();
		}
		else if(OnDonateDelegater!=null)
        {
            OnDonateDelegater(index, 0);
        }
    }

    private void OnClosePopUpHandler()
    {
        displayClearCD = false;
    }

    private void ConFirmCallBack()
    {
        displayClearCD = false;
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        // On success the manager re-decodes the returned payload, which refreshes the timestamps
        // that canDonate reads. OnRefreshHandler then lets the owner redraw.
        RequestManager.inst.SendRequest("AllianceTech:clearCdTime", postData, (bool ret, object arg1) =>
        {
            if (ret)
            {
                PlayerData.inst.allianceTechManager.Update(arg1);
                if (OnRefreshHandler != null)
                {
                    OnRefreshHandler();
                }
            }
        }, true);
    }

    private void ResNotEngough()
    {
        Hashtable resources = new Hashtable();
        // The required map is keyed by the ItemType chosen in SetDetail and carries the full
        // donation count, not just the missing part.
        resources.Add(resourceType, _data.count);
        Hashtable requireRes = new Hashtable();
        requireRes.Add("resources", resources);

        int gold = ItemBag.CalculateCost(requireRes);

        UIManager.inst.OpenPopup("BuildingResPopUp", new BuildingResPopUp.Parameter
        {
            lackItem = m_lackitem,lackRes= m_lackRes,requireRes= requireRes,action= I2.Loc.ScriptLocalization.Get("id_uppercase_donate", true), gold= gold,
            buyResourCallBack=OnInstBuyPressed,title = I2.Loc.ScriptLocalization.Get("alliance_knowledge_donate_not_enough_resources", true),
            content=I2.Loc.ScriptLocalization.Get("alliance_knowledge_donate_not_enough_resources_description", true)
        });
    }

    /// <summary>
    /// Runs when the player buys the shortfall. The gold amount is passed through OnDonateDelegater
    /// so the donation can include it; it is only checked against the player's currency first.
    /// </summary>
    private void OnInstBuyPressed(int gold)
    {
        if (PlayerData.inst.hostPlayer.Currency < gold)
        {
            Utils.ShowNotEnoughGoldTip();
            return;
        }
        if (OnDonateDelegater != null)
        {
            OnDonateDelegater(index, gold);
        }
    }

    public void SetData(AllianceTechDonateData.AllianceTechDonateStruct allianceTechDonateStruct)
    {
        AllianceTechDonateItem.Data data = new AllianceTechDonateItem.Data();

        // A null struct or an empty type means the column is closed, and SetDetail then shows
        // placeholders.
        if (allianceTechDonateStruct == null || string.IsNullOrEmpty(allianceTechDonateStruct.type))
        {
            data.isOpen = false;
            SetDetail(data);
            return;
        }
        data.type = allianceTechDonateStruct.type;
        data.count = allianceTechDonateStruct.count;
        data.honorValue = allianceTechDonateStruct.rewardHonor;
        data.allianceFund = allianceTechDonateStruct.rewardFund;
        data.allianceXp = allianceTechDonateStruct.rewardXp;
        data.allianceDonation = allianceTechDonateStruct.rewardDonation;

        // An empty type has already returned above, so isOpen is always true here.
        data.isOpen = !string.IsNullOrEmpty(allianceTechDonateStruct.type);

        SetDetail(data);
    }

    private void SetDetail(AllianceTechDonateItem.Data data)
    {
        _data = data;
        if (data.isOpen)
        {
            if (closeContent != null)
            {
                NGUITools.SetActive(closeContent, false);
            }
            DB.CityData cityData = DB.DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);

            string iconPath = string.Empty;
            currentValue = 0;
            m_lackRes.Clear();
            m_lackitem.Clear();
            string itemPath = string.Empty;

            // The guard checks only that the array is non-empty, yet three elements are indexed:
            // donation, xp and honor, in that order. rewardFund is not displayed.
            if (rewardItems != null && rewardItems.Length > 0)
            {
                rewardItems[0].SetData(data.allianceDonation, RewardNormalItem.RewardType.none);
                rewardItems[1].SetData(data.allianceXp, RewardNormalItem.RewardType.none);
                rewardItems[2].SetData(data.honorValue, RewardNormalItem.RewardType.none);
            }
            // An unknown type leaves the icon empty and currentValue at 0, so any positive count
            // shows as lacking.
            switch (data.type)
            {
                case "food":
                    iconPath = "food_icon";
                    resourceType = ItemBag.ItemType.food;
                    itemPath = "Texture/BuildingConstruction/food_icon";
                    currentValue = (long)cityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.FOOD);
                    break;
                case "wood":
                    iconPath = "wood_icon";
                    resourceType = ItemBag.ItemType.wood;
                    itemPath = "Texture/BuildingConstruction/wood_icon";
                    currentValue = (long)cityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.WOOD);
                    break;
                case "ore":
                    iconPath = "ore_icon";
                    resourceType = ItemBag.ItemType.ore;
                    itemPath = "Texture/BuildingConstruction/ore_icon";
                    currentValue = (long)cityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.ORE);
                    break;
                case "silver":
                    iconPath = "silver_icon";
                    resourceType = ItemBag.ItemType.silver;
                    itemPath = "Texture/BuildingConstruction/silver_icon";
                    currentValue = (long)cityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.SILVER);
                    break;
                case "gold":
                    // Gold sets no resourceType or itemPath, because a gold shortfall never
                    // reaches the purchase popup.
                    iconPath = "icon_currency_premium";
                    currentValue = PlayerData.inst.userData.currency.gold;
                    break;
                default:
                    break;
            }
            // Example: a count of 5000 with 3200 in stock records 1800 as lacking and turns the
            // amount red.
            if (currentValue < data.count)
            {
                m_lackRes.Add(itemPath, data.count - currentValue);
            }
            resourceIcon.spriteName = iconPath;
            donateValue.text = data.count.ToString();
            donateValue.color = (currentValue < data.count) ? new Color(0.90588236f, 0.07058824f, 0) : Color.white;
        }
        else
        {
            Clear();
            if (closeContent != null)
            {
                NGUITools.SetActive(closeContent, true);
            }
        }
    }

    /// <summary>
    /// Shows placeholders for a closed column. The rewardItems entries are not reset here.
    /// </summary>
    private void Clear()
    {
        donateValue.color = UnityEngine.Color.white;
        honorValue.text = "?";
        allianceDonation.text = "?";
        allianceXp.text = "?";
        string iconPath = "?";
        resourceIcon.spriteName = iconPath;
        donateValue.text = "?";
    }

    public struct Data
    {
        public long honorValue;
        public long allianceDonation;
        public long allianceFund;
        public long allianceXp;

        public string type;
        public long count;

        public bool isOpen;
    }
}
