/*
 * Fills one reward row from a resource, item or gold reward, with each Feed overload setting the
 * icon, label, amount and quality styling. Click shows an item tip anchored on border, press shows
 * it after a delay, and release hides it. All three use the id kept by the item overload.
 */
using UnityEngine;
using static SystemMessage;

public class RewardRender : MonoBehaviour
{
    public UITexture texture;
    public UILabel description;
    public UILabel amount;
    public UISprite spriteIcon;
    public Transform border;
    public UITexture background;

    /// <summary>
    /// Starts at 0 and keeps its last value through Feed calls for resources or gold.
    /// </summary>
    private int _itemId;
    
    public void Feed(SystemMessage.ResourceReward reward)
    {
        // The icon path comes from the resource name, so wood gives
        // Texture/BuildingConstruction/wood_icon; quality 0 styling is used.
        string name = "Texture/BuildingConstruction/" + reward.resourceName + "_icon";
        BuilderFactory.Instance.HandyBuild(texture, name, null);
        description.text = reward.amount + " " + Utils.XLAT(reward.resourceName);
        amount.text = Utils.FormatShortThousands(reward.amount);
        Utils.SetItemNormalName(description, 0);
        Utils.SetItemNormalBackground(background, 0);
    }

    public void OnClickHandler()
    {
        Utils.ShowItemTip(_itemId, border, 0, 0);
    }

    public void OnPressHandler()
    {
        Utils.DelayShowTip(_itemId, border, 0, 0);
    }

    public void OnReleaseHandler()
    {
        Utils.StopShowItemTip();
    }

    public void Feed(ItemReward reward)
    {
        // _itemId, the icon, the name and the quality styling are set only when the item exists;
        // an unknown id shows its amount alone.
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(reward.internalID);
        if (info != null)
        {
            _itemId = reward.internalID;
            BuilderFactory.Instance.HandyBuild(texture, info.ImagePath, null);
            description.text = Utils.XLAT(info.Loc_Name_Id);
            Utils.SetItemNormalName(description, info.Quality);
            Utils.SetItemNormalBackground(background, info.Quality);
        }
        amount.text = Utils.FormatShortThousands(reward.amount);
    }

    public void Feed(GoldReward reward)
    {
        string name = "Texture/BuildingConstruction/gold_coin";
        BuilderFactory.Instance.HandyBuild(texture, name, null);
        // A fixed label, not a localization key.
        description.text = "Gold";
        amount.text = Utils.FormatShortThousands(reward.amount);
        Utils.SetItemNormalName(description, 0);
        Utils.SetItemNormalBackground(background, 0);
    }
}
