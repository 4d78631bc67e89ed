/*
 * One wish button for the single resource type named by m_Type. UpdateUI shows the boosted amount
 * a wish would give at the city's highest wish well level, and its cost: free with a gem icon
 * while gems remain, otherwise a gold price. A click checks gold when no gems are left, plays a
 * sound and sends a Wishing:wish request. On success, the shared WishWellPayload is decoded and
 * the callback stored by the last UpdateUI runs.
 */
using System.Collections;
using UnityEngine;


public class WishWellItemRenderer : MonoBehaviour
{
    public delegate void OnWishCallback();

    public string m_Type;
    public UILabel m_Count;
    public UILabel m_Price;
    public UITexture m_Icon;
    public UITexture m_ItemIcon;
    private OnWishCallback m_OnWish;

    private void Start()
    {
        // The icon path is built from the type, so ore gives
        // Texture/BuildingConstruction/ore_icon.
        BuilderFactory.Instance.HandyBuild(m_ItemIcon, "Texture/BuildingConstruction/" + m_Type + "_icon");
    }

    public void UpdateUI(OnWishCallback callback)
    {
        m_OnWish = callback;

        var wishWellLevel = CityManager.inst.GetHighestBuildingLevelFor("wish_well");
        var wishWellData = ConfigManager.inst.DB_WishWell.GetWishWellDataByLevel(wishWellLevel);

        // The boost is looked up by this type's total wish count. A base of 1000 with a boost of
        // 0.25 gives 1250, and the int cast drops any fraction.
        double goldWishesPercentage = ConfigManager.inst.DB_WishWellTimes.GetBoostValue(WishWellPayload.Instance.GetTotalWishes(m_Type));
        int gains = GetBaseValueByType(wishWellData);
        int newGain = (int)(gains * (1 + goldWishesPercentage));
        m_Count.text = Utils.FormatThousands(newGain.ToString());

        if (WishWellPayload.Instance.gems > 0)
        {
            m_Price.text = Utils.XLAT("id_uppercase_free");
            m_Price.color = Color.white;
            BuilderFactory.Instance.HandyBuild(m_Icon, "Texture/ItemIcons/item_wishing_well_gem");
        }
        else
        {
            // The price depends on how many gold wishes of this type have already been made.
            var price = ConfigManager.inst.DB_WishWellTimes.GetPriceValue(WishWellPayload.Instance.GetGoldWishes(m_Type));
            Utils.SetPriceToLabel(m_Price, price);
            BuilderFactory.Instance.HandyBuild(m_Icon, "Texture/BuildingConstruction/gold_coin");
        }
    }

    public void OnItemClicked()
    {
        // Gold is checked only when no gems remain; with gems left, the request is sent regardless
        // of gold.
        if(WishWellPayload.Instance.gems <= 0)
        {
            var price = ConfigManager.inst.DB_WishWellTimes.GetPriceValue(WishWellPayload.Instance.GetGoldWishes(m_Type));
            if(price > PlayerData.inst.hostPlayer.Currency)
            {
                Utils.ShowNotEnoughGoldTip();
                return;
            }            
        }
        PlaySound();

        var hash = new Hashtable();

        hash["type"] = m_Type;

        MessageHub.inst.GetPortByAction("Wishing:wish").SendRequest(hash, (bool ret, object data) =>
        {
            if (ret)
            {
                AudioManager.Instance.StopAndPlaySound("sfx_city_make_wish");
                // Decoding updates the shared payload and raises its onWishWellDataUpdated before
                // the callback runs.
                WishWellPayload.Instance.Decode(data as Hashtable);

                if (m_OnWish != null)
                    m_OnWish();
            }
        });
    }

    private int GetBaseValueByType(WishWellData wishWellData)
    {
        switch(m_Type)
        {
            case "food":
                return wishWellData.Food;
            case "wood":
                return wishWellData.Wood;
            case "ore":
                return wishWellData.Ore;
            case "silver":
                return wishWellData.Silver;
            case "steel":
                return wishWellData.Steel;
            default:
                // Unknown types give a base of 0, so the shown gain is 0.
                return 0;
        }
    }

    private void PlaySound()
    {
        switch(m_Type)
        {
            case "food":
                AudioManager.Instance.StopAndPlaySound("sfx_city_wish_food");
                break;
            case "wood":
                AudioManager.Instance.StopAndPlaySound("sfx_city_wish_wood");
                break;
            case "ore":
                AudioManager.Instance.StopAndPlaySound("sfx_city_wish_ore");
                break;
            case "silver":
                AudioManager.Instance.StopAndPlaySound("sfx_city_wish_silver");
                break;
            case "steel":
                AudioManager.Instance.StopAndPlaySound("sfx_city_wish_silver");
                break;
        }
    }
}
