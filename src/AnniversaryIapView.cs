/*
 * Panel for the anniversary IAP package. Show activates it, builds the frame and props textures,
 * and subscribes to Oscillator's per-second tick. Each tick, RefreshUI updates the props amount,
 * the localized countdown and the free-props marker. Hide, also called from OnDisable, deactivates
 * it and unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class AnniversaryIapView : MonoBehaviour
{
    [SerializeField] private UITexture _textureFrame;
    [SerializeField] private UITexture _textureProps;
    [SerializeField] private UILabel _labelPropsAmount;
    [SerializeField] private UILabel _labelRemained;
    [SerializeField] private GameObject _objHasFreeProps;
    /// <summary>
    /// Reused parameter map for the localized countdown; its key "0" fills the "id_finishes_in"
    /// string.
    /// </summary>
    private Dictionary<string, string> _timeParam = new Dictionary<string, string>();

    public void Show()
    {
        NGUITools.SetActive(gameObject, true);
        BuilderFactory.Instance.HandyBuild(_textureFrame, "Texture/STATIC_TEXTURE/bg_annv_package", null, true, true, string.Empty);
        BuilderFactory.Instance.HandyBuild(_textureProps, AnniversaryIapPayload.Instance.PropsImagePath, null, true, false, string.Empty);
        Oscillator.Instance.secondEvent -= OnSecondEvent;
        // Remove-then-add keeps a single subscription when Show is called repeatedly.
        Oscillator.Instance.secondEvent += OnSecondEvent;
        RefreshUI();
    }

    public void Hide()
    {
        NGUITools.SetActive(gameObject, false);
        // Unsubscribes only while Oscillator reports itself available.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondEvent;
        }
    }

    public void OnPropsClicked()
    {
        AnniversaryIapPayload.Instance.RequestServerData((ret, data) =>
        {
            if (ret)
            {
                // The props popup opens only after the payload's server request succeeds.
                UIManager.inst.OpenPopup("Anniversary/AnniversaryIapPropsPopup", (Popup.PopupParameter)null);
            }
        });
    }

    public void OnJoinEventClicked()
    {
        UIManager.inst.OpenDlg("Anniversary/AnniversaryIapMainDlg", new AnniversaryIapMainDlg.Parameter()
        {
            showCloseButton = false
        }, true, true, true);
    }

    void OnDisable()
    {
        Hide();
    }

    void OnSecondEvent(int time)
    {
        RefreshUI();
    }
    
    void RefreshUI()
    {
        _labelPropsAmount.text = Utils.FormatThousands(AnniversaryIapPayload.Instance.PropsAmount.ToString());
        // Cleared before Add on each tick, because adding key "0" again would throw.
        _timeParam.Clear();
        _timeParam.Add("0", Utils.FormatTime((int)(AnniversaryIapPayload.Instance.EndTime - NetServerTime.inst.ServerTimestamp), true, false));
        _labelRemained.text = I2.Loc.ScriptLocalization.GetWithPara("id_finishes_in", _timeParam, true);
        // The free-props marker shows when at least one prop can be claimed.
        NGUITools.SetActive(_objHasFreeProps, AnniversaryIapPayload.Instance.AnnvIapData.CanReceivePropsNum > 0);
    }
}
