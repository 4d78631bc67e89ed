/*
 * Confirmation popup for buying one time-limited artifact from the shop. OnShow copies the shop
 * id, the prices and the completion callback from its Parameter, pins the quantity controls to 1,
 * and UpdateUI fills in name, description, images and prices from config. OnBuyBtnPressed sends a
 * purchase of one through ArtifactSalePayload; on success it runs the caller's callback, plays a
 * sound, shows a toast and closes, while on failure the popup stays open.
 */
using System;
using UnityEngine;
using DB;
using UI;

public class ArtifactConfirmBuyPopup : UI.Popup
{
    public class Parameter : UI.Popup.PopupParameter
    {
        public int artifactShopId;
        public long normalPrice;
        /// <summary>
        /// -1 means there is no special price, and UpdateUI then shows only the normal price.
        /// </summary>
        public long specialPrice = -1;
        public Action onBuyFinished;
    }

    private const int ARTIFACT_BUY_MAX_COUNT = 1;

    public UILabel artifactName;
    public UILabel artifactDesc;
    public UITexture artifactTexture;
    public UITexture artifactFrame;
    public UIInput buyCountInput;
    public UISlider buyCountSlider;
    public UILabel artifactNormalPrice;
    public UILabel artifactSpecialPrice;
    public UILabel artifactNoSpecialPrice;

    private int _artifactShopId;
    private long _normalPrice;
    private long _specialPrice;
    private Action _onBuyFinished;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter parameter = orgParam as Parameter;
        if (parameter != null)
        {
            _artifactShopId = parameter.artifactShopId;
            _normalPrice = parameter.normalPrice;
            _specialPrice = parameter.specialPrice;
            _onBuyFinished = parameter.onBuyFinished;
        }
        
        // The quantity is fixed at 1: the slider is disabled and the buy request always sends 1.
        buyCountSlider.value = 1;
        buyCountSlider.enabled = false;
        buyCountInput.value = 1.ToString();
        UpdateUI();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnBuyBtnPressed()
    {
        // The callback runs only when ret is true; the toast needs both the shop entry and its
        // artifact to be in config, but the popup closes regardless.
        ArtifactSalePayload.Instance.BuyLimitedArtifact(_artifactShopId, 1, (ret, data) =>
        {
            if (ret)
            {
                if (_onBuyFinished != null)
                {
                    _onBuyFinished();
                }

                ArtifactShopInfo artifactShopInfo = ConfigManager.inst.DB_ArtifactShop.Get(_artifactShopId);
                if (artifactShopInfo != null)
                {
                    ArtifactInfo artifactInfo = ConfigManager.inst.DB_Artifact.Get(artifactShopInfo.artifactId);
                    if (artifactInfo != null)
                    {
                        AudioManager.Instance.StopAndPlaySound("sfx_item_buy");
                        ToastManager.Instance.AddBasicToast(artifactInfo.ImagePath, "toast_item_buy_item_title", "toast_artifact_buy_success").SetPriority(-1);
                    }
                }
                OnCloseBtnPressed();
            }
        });
    }

    private void UpdateUI()
    {
        // Two price layouts: the normal-plus-special node when a special price exists and differs,
        // otherwise the single-price node. For example, normal 500 and special 400 show both
        // prices, while special -1 or 500 shows 500 alone.
        NGUITools.SetActive(artifactNormalPrice.transform.parent.gameObject, _specialPrice != _normalPrice && _specialPrice >= 0);
        NGUITools.SetActive(artifactNoSpecialPrice.transform.parent.gameObject, _specialPrice == _normalPrice || _specialPrice < 0);
        ArtifactShopInfo artifactShopInfo = ConfigManager.inst.DB_ArtifactShop.Get(_artifactShopId);
        if (artifactShopInfo != null)
        {
            ArtifactInfo artifactInfo = ConfigManager.inst.DB_Artifact.Get(artifactShopInfo.artifactId);
            if (artifactInfo != null)
            {
                artifactName.text = artifactInfo.Name;
                artifactDesc.text = artifactInfo.activeEffect == "magic_source_stone" ? artifactInfo.GetSpecialDescription(artifactInfo.deleteTypeParam, (int)artifactInfo.activeEffectValue) : artifactInfo.Description; ;
                BuilderFactory.Instance.HandyBuild(artifactFrame, artifactInfo.TimeLimitedArtifactFramePath, null);
                BuilderFactory.Instance.HandyBuild(artifactTexture, artifactInfo.ImagePath, null);
            }
        }

        // Both normal-price labels get the same text, so whichever layout is visible shows the
        // right price.
        artifactNoSpecialPrice.text = artifactNormalPrice.text = Utils.FormatThousands(_normalPrice.ToString());
        artifactSpecialPrice.text = Utils.FormatThousands(_specialPrice.ToString());
    }
}
