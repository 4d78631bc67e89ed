/*
 * Renders one regular artifact shop row: name, frame, image and gold price, with the price shown
 * in red while the player cannot afford it. SetData stores the shop entry, remembers the label's
 * current color and subscribes to user-data updates so the color follows the player's gold.
 * ClearData must be called before the row is reused, so that this subscription is dropped. The buy
 * button opens either the gold store or the purchase confirm popup, and the result comes back
 * through onBuyFinished.
 */
using UnityEngine;
using DB;
using System;


public class ArtifactNormalSaleItemRenderer : MonoBehaviour
{
    public UILabel artifactName;
    public UITexture artifactFrame;
    public UITexture artifactTexture;
    public UILabel artifactSalePrice;
    /// <summary>
    /// Raised after a confirmed purchase finishes; the owning dialog hooks it to refresh its
    /// special-sale view.
    /// </summary>
    public Action onBuyFinished;

    private ArtifactShopInfo _artifactShopInfo;
    private Color _artifactPriceColor;

    public void SetData(ArtifactShopInfo artifactShopInfo)
    {
        _artifactShopInfo = artifactShopInfo;
        // Captured before UpdateUI can set the color to red, so OnUserDataUpdated can restore it
        // once the player has enough gold.
        _artifactPriceColor = artifactSalePrice.color;
        AddEventHandler();
        UpdateUI();
    }

    public void ClearData()
    {
        RemoveEventHandler();
    }

    private void UpdateUI()
    {
        if (_artifactShopInfo == null)
            return;

        var artifact = ConfigManager.inst.DB_Artifact.Get(_artifactShopInfo.artifactId);
        if (artifact != null)
        {
            artifactName.text = artifact.Name;
            BuilderFactory.Instance.HandyBuild(artifactFrame, artifact.TimeLimitedArtifactFramePath, null, true, false, string.Empty);
            BuilderFactory.Instance.HandyBuild(artifactTexture, artifact.ImagePath, null, true, false, string.Empty);
        }

        artifactSalePrice.text = Utils.FormatThousands(_artifactShopInfo.price.ToString());
        // This only turns the price red; switching back to the stored color happens in
        // OnUserDataUpdated.
        if (PlayerData.inst.userData.currency.gold < _artifactShopInfo.price)
        {
            artifactSalePrice.color = Color.red;
        }
    }

    private void OnUserDataUpdated(long uid)
    {
        if (_artifactShopInfo == null)
            return;
        // Updates for other users are ignored.
        if (uid == PlayerData.inst.uid)
        {
            if (PlayerData.inst.userData.currency.gold < _artifactShopInfo.price)
                artifactSalePrice.color = Color.red;
            else
                artifactSalePrice.color = _artifactPriceColor;
        }
    }

    public void OnBuyBtnPressed()
    {
        if (_artifactShopInfo == null)
            return;

        // When gold is short, the store opens instead of the confirm popup.
        if (PlayerData.inst.userData.currency.gold < _artifactShopInfo.price)
        {
            Utils.ShowIAPStore(null);
            return;
        }
        // Passes -1 as the special price, the same default ShowArtifactBuyConfirm uses; the lambda
        // reads onBuyFinished when the purchase finishes, not when the button is pressed.
        ArtifactSalePayload.Instance.ShowArtifactBuyConfirm(_artifactShopInfo.internalId, _artifactShopInfo.price, -1, () => {
            if (onBuyFinished != null)
                onBuyFinished();
        });
    }

    public void OnArtifactPressed()
    {
        if (_artifactShopInfo != null)
        {
            ArtifactSalePayload.Instance.ShowArtifactDetail(_artifactShopInfo.artifactId);
        }
    }

    private void AddEventHandler()
    {
        DBManager.inst.DB_User.onDataUpdate += OnUserDataUpdated;
    }

    private void RemoveEventHandler()
    {
        DBManager.inst.DB_User.onDataUpdate -= OnUserDataUpdated;
    }
}
