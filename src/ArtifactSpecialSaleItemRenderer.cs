/*
 * Shows one slot of the limited-time artifact sale and handles its buy and detail presses. SetData
 * stores the sale entry, subscribes a per-second tick and fills every label through UpdateUI.
 * ClearData unsubscribes that tick, so the two calls are meant to be paired. A null entry switches
 * the slot to its empty-sale node. After a confirmed purchase the entry is fetched again from
 * ArtifactSalePayload by slot and the UI is redrawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArtifactSpecialSaleItemRenderer : MonoBehaviour
{
    public UILabel timeLimitedText;
    public UILabel artifactName;
    public UILabel artifactLeftAmountText;
    public UILabel artifactNormalPriceText;
    public UILabel artifactSpecialPriceText;
    public UILabel artifactNoSpecialPriceText;
    public UITexture artifactTexture;
    public UITexture artifactFrame;
    public UIButton normalPriceButton;
    public UIButton specialPriceButton;
    public GameObject artifactDetailNode;
    public GameObject noArtifactSaleNode;

    private ArtifactSpecialSaleData _specialSaleData;
    /// <summary>
    /// Colour read from the no-special-price label when SetData runs; UpdateUI puts price labels
    /// back to it whenever the player can afford that price.
    /// </summary>
    private Color _priceOriginColor;

    public void SetData(ArtifactSpecialSaleData specialSaleData)
    {
        _specialSaleData = specialSaleData;
        _priceOriginColor = artifactNoSpecialPriceText.color;

        // Each call subscribes again, so a renderer needs ClearData before it gets new data, or
        // the countdown handler runs more than once per tick.
        AddEventHandler();
        UpdateUI();
    }

    public void ClearData()
    {
        RemoveEventHandler();
    }

    public void OnBuyBtnPressed()
    {
        if (_specialSaleData == null)
        {
            return;
        }

        // With too little gold the store opens instead of the confirm dialog, and no purchase
        // starts.
        if (PlayerData.inst.userData.currency.gold < _specialSaleData.Price)
        {
            Utils.ShowIAPStore(null);
            return;
        }

        ArtifactShopInfo artifactShopInfo = ConfigManager.inst.DB_ArtifactShop.Get(_specialSaleData.ConfigId);
        // The dialog gets the config's initial price (0 when no shop config exists) next to the
        // sale price, and a callback that runs after the purchase.
        ArtifactSalePayload.Instance.ShowArtifactBuyConfirm(_specialSaleData.ConfigId, null == artifactShopInfo ? 0 : artifactShopInfo.initialPrice, _specialSaleData.Price,
        () =>
        {
            List<ArtifactSpecialSaleData> list = ArtifactSalePayload.Instance.GetArtifactSpecialSaleDataList();
            // The Find predicate reads the old entry's Slot before the field is reassigned, so the
            // slot is matched with its own refreshed entry. If that slot is no longer listed, the
            // field becomes null and UpdateUI shows the empty node.
            _specialSaleData = null == list ? null : list.Find(x => x.Slot == _specialSaleData.Slot);
            // ReSharper disable once ConvertClosureToMethodGroup
            UpdateUI();
        });
    }

    public void OnArtifactPressed()
    {
        if (_specialSaleData != null)
        {
            ArtifactSalePayload.Instance.ShowArtifactDetail(_specialSaleData.ArtifactId);
        }
    }

    private void UpdateUI()
    {
        NGUITools.SetActive(artifactDetailNode, _specialSaleData != null);
        NGUITools.SetActive(noArtifactSaleNode, _specialSaleData == null);
        if (_specialSaleData == null)
        {
            return;
        }

        ArtifactShopInfo artifactShopInfo = ConfigManager.inst.DB_ArtifactShop.Get(_specialSaleData.ConfigId);

        if (artifactShopInfo != null)
        {
            artifactNoSpecialPriceText.text = artifactNormalPriceText.text = Utils.FormatThousands(artifactShopInfo.initialPrice.ToString());
            artifactNoSpecialPriceText.color = PlayerData.inst.userData.currency.gold < artifactShopInfo.initialPrice ? Color.red : _priceOriginColor;
            // Only one of the two buttons is shown: the normal-price one when the sale price
            // equals the initial price, and the special-price one otherwise. Without a shop config
            // neither button's visibility changes.
            NGUITools.SetActive(normalPriceButton.gameObject, artifactShopInfo.initialPrice == _specialSaleData.Price);
            NGUITools.SetActive(specialPriceButton.gameObject, artifactShopInfo.initialPrice != _specialSaleData.Price);
        }

        artifactSpecialPriceText.text = Utils.FormatThousands(_specialSaleData.Price.ToString());
        artifactSpecialPriceText.color = PlayerData.inst.userData.currency.gold < _specialSaleData.Price ? Color.red : _priceOriginColor;
        Dictionary<string, string> para = new Dictionary<string, string>();
        // The remaining amount is wrapped in colour markup, red when it is zero or less, and
        // passed as parameter "0" to the localized text.
        para.Add("0", (_specialSaleData.LeftAmount > 0 ? "[CFCFCF]" : "[FF0000]") + Utils.FormatThousands(_specialSaleData.LeftAmount.ToString()) + "[-]");
        artifactLeftAmountText.text = I2.Loc.ScriptLocalization.GetWithPara("artifact_temp_remaining_num", para, true);
        // Seconds left are EndTime minus the server timestamp, so an EndTime of 1000 at timestamp
        // 940 gives 60. OnSecondEvent repeats the same calculation on each tick.
        timeLimitedText.text = Utils.FormatTime((int) (_specialSaleData.EndTime - NetServerTime.inst.ServerTimestamp), true, false);

        ArtifactInfo artifactInfo = ConfigManager.inst.DB_Artifact.Get(_specialSaleData.ArtifactId);
        if (artifactInfo != null)
        {
            artifactName.text = artifactInfo.Name;
            BuilderFactory.Instance.HandyBuild(artifactFrame, artifactInfo.TimeLimitedArtifactFramePath, null);
            BuilderFactory.Instance.HandyBuild(artifactTexture, artifactInfo.ImagePath, null);
        }

        // Once stock reaches zero the buttons stay visible but are disabled.
        normalPriceButton.isEnabled = _specialSaleData.LeftAmount > 0;
        specialPriceButton.isEnabled = _specialSaleData.LeftAmount > 0;
    }

    /// <summary>
    /// The tick refreshes only the countdown, not stock, price or colours.
    /// </summary>
    private void OnSecondEvent(int time)
    {
        if (_specialSaleData == null)
        {
            return;
        }

        timeLimitedText.text = Utils.FormatTime((int) (_specialSaleData.EndTime - NetServerTime.inst.ServerTimestamp), true, false);
    }

    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += OnSecondEvent;
    }

    private void RemoveEventHandler()
    {
        Oscillator.Instance.secondEvent -= OnSecondEvent;
    }
}
