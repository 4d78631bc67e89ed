/*
 * Draws one entry of the Merlin coin shop with its icon, name colored by quality, and coin price.
 * The price turns red when the player holds fewer coins than the price. A press opens the exchange
 * popup when at least one unit is affordable and shows a toast otherwise.
 */
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class MerlinExchangeSlot : MonoBehaviour
{
    [SerializeField]
    private ItemIconRenderer _itemIcon;
    [SerializeField]
    private UILabel _labelItemName;
    [SerializeField]
    private UILabel _labelCoinNeed;
    [SerializeField]
    private UITexture _textureMerlinCoin;


    private MerlinTrialsShopInfo _shopInfo;
    private Color _coinCountColor;

    public void SetData(MerlinTrialsShopInfo shopInfo)
    {
        _shopInfo = shopInfo;
        // Keeps the label's current color as the "affordable" color, so UpdateUI can switch back
        // to it after showing red.
        _coinCountColor = _labelCoinNeed.color;
        UpdateUI();
    }

    public void RefreshUI()
    {
        UpdateUI();
    }

    public void OnExchangePressed()
    {
        if (_shopInfo == null)
        {
            return;
        }

        // Needing at least one unit's price matches the popup's lowest count of 1.
        if (PlayerData.inst.userData.MerlinCoin >= _shopInfo.price)
        {
            UIManager.inst.OpenPopup("MerlinTrials/MerlinExchangePopup", new MerlinExchangePopup.Parameter { shopInfo = _shopInfo });
        }
        else
        {
            // The toast text takes the Merlin coin name as placeholder "0" and stays up for 4
            // seconds.
            UIManager.inst.toast.Show(ScriptLocalization.GetWithPara("toast_insufficient_items_cannot_buy", new Dictionary<string, string>() { { "0", MerlinTrialsPayload.Instance.MerlinCoinName } }, true), null, 4f, true);
        }
    }

    private void UpdateUI()
    {
        if (_shopInfo == null)
        {
            return;
        }

        _itemIcon.SetData(_shopInfo.itemId);

        _labelCoinNeed.text = Utils.FormatThousands(_shopInfo.price.ToString());
        _labelCoinNeed.color = (PlayerData.inst.userData.MerlinCoin >= _shopInfo.price) ? _coinCountColor : Color.red;

        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(_shopInfo.itemId);
        if (itemInfo != null)
        {
            _labelItemName.text = itemInfo.LocName;
            // 品质颜色
            EquipmentManager.Instance.ConfigQualityLabelWithColor(_labelItemName, itemInfo.Quality);
        }

        BuilderFactory.Instance.HandyBuild(_textureMerlinCoin, MerlinTrialsPayload.Instance.MerlinCoinImagePath);
    }
}
