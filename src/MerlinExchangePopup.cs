/*
 * Lets the player pick how many units of one shop item to buy with Merlin coins, then sends the
 * exchange. The slider and the text input both set _exchangeCount, which runs from 1 to the number
 * of affordable units. _proxy.MaxSize holds that number minus one and is computed once in OnShow.
 * The plus and minus buttons tween the slider while held.
 */
using UI;
using UnityEngine;

public class MerlinExchangePopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public MerlinTrialsShopInfo shopInfo;
    }

    [SerializeField]
    private UILabel _labelTitle;
    [SerializeField]
    private UILabel _labelItemDescription;
    [SerializeField]
    private ItemIconRenderer _itemIcon;
    [SerializeField]
    private UITexture _textureMerlinCoin;
    [SerializeField]
    private UILabel _labelMerlinCoinCount;
    [SerializeField]
    private UIButton _buttonExchange;
    [SerializeField]
    private UIProgressBar _progressBar;
    [SerializeField]
    private UILabel _labelInputCount;
    [SerializeField]
    private UIInput _inputExchangeCount;

    private MerlinTrialsShopInfo _shopInfo;
    private int _exchangeCount = 0;
    private bool _autoFix = true;

    private ProgressBarTweenProxy _proxy = new ProgressBarTweenProxy();
    /// <summary>
    /// Added after scaling the slider, so a slider at 0 still means one unit.
    /// </summary>
    private int _proxyMinSize = 1;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter parameter = orgParam as Parameter;
        if (parameter != null)
        {
            _shopInfo = parameter.shopInfo;
        }

        if (_shopInfo != null && _shopInfo.price > 0)
        {
            // Example: 1000 coins at price 300 buys 3 units, so MaxSize is 2. With a price of 0 or
            // no shop info, MaxSize keeps its previous value.
            _proxy.MaxSize = (int)(PlayerData.inst.userData.MerlinCoin / _shopInfo.price) - 1;
        }
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public void OnSliderValueChanged()
    {
        // Slider value 0.5 with MaxSize 2 gives RoundToInt(1.0) + 1 = 2 units, and the cost label
        // shows 2 × price.
        _exchangeCount = Mathf.RoundToInt((_proxy.MaxSize) * _progressBar.value) + _proxyMinSize;
        _labelInputCount.text = _exchangeCount.ToString();
        _labelMerlinCoinCount.text = (_exchangeCount * _shopInfo.price).ToString();
    }

    public void OnSliderSubtractBtnDown()
    {
        // While a button is held, _autoFix is false, so OnInputChange does not move the slider the
        // tween is driving.
        _autoFix = false;

        _proxy.Slider = _progressBar;
        _proxy.Play(-1);
    }

    public void OnSliderSubtractBtnUp()
    {
        _autoFix = true;

        _proxy.Stop();
    }

    public void OnSliderPlusBtnDown()
    {
        _autoFix = false;

        _proxy.Slider = _progressBar;
        _proxy.Play(1);
    }

    public void OnSliderPlusBtnUp()
    {
        _autoFix = true;

        _proxy.Stop();
    }

    /// <summary>
    /// Parses the typed text: non-numeric text becomes 0 and an overflowing number becomes
    /// int.MaxValue. The finally block then clamps the result to 1 through MaxSize + 1. Example:
    /// MaxSize 2 and input "10" give a count of 3 and a slider value of (3 - 1) / 2 = 1.0.
    /// </summary>
    public void OnInputChange()
    {
        if (_shopInfo == null)
        {
            return;
        }

        int newVal = 0;
        // 尝试预处理可能发生运行时错误的语句
        try
        {
            newVal = System.Convert.ToInt32(_inputExchangeCount.value);
        }
        catch (System.FormatException)
        { // 捕获并处理 FormatException 类异常
            newVal = 0;
        }
        catch (System.OverflowException)
        { // 捕获并处理 OverflowException 类异常
            newVal = int.MaxValue;
        }
        finally
        {
            _exchangeCount = Mathf.Clamp(newVal, 1, _proxy.MaxSize + 1);
            if (_autoFix)
            {
                // Inverse of the slider mapping; when MaxSize is 0 (only one unit affordable) the
                // slider is set to 0 instead of dividing by zero.
                _progressBar.value = _proxy.MaxSize != 0 ? (float)(_exchangeCount - 1) / (float)_proxy.MaxSize : 0f;
            }
            // Writes the clamped count back, so the field never keeps a value outside the
            // affordable range.
            _inputExchangeCount.value = _exchangeCount.ToString();
            _labelInputCount.text = _exchangeCount.ToString();
            _labelMerlinCoinCount.text = (_exchangeCount * _shopInfo.price).ToString();
        }

    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnExchangePressed()
    {
        if (_shopInfo == null)
        {
            return;
        }

        // The button is disabled before the request is sent. On success the popup shows the
        // collect effect for the bought count and closes.
        _buttonExchange.isEnabled = false;
        MerlinTrialsPayload.Instance.ExchangeMerlinReward(_shopInfo, _exchangeCount, (result, data) => {
            if (result)
            {
                DicePayload.Instance.ShowCollectEffect(_shopInfo.itemId, _exchangeCount);

                OnClosePressed();
            }
        });
    }

    /// <summary>
    /// Fills only the icon, title, description and coin texture. The count and cost labels are
    /// filled by the slider and input handlers.
    /// </summary>
    private void UpdateUI()
    {
        if (_shopInfo == null)
        {
            return;
        }

        _itemIcon.SetData(_shopInfo.itemId);

        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(_shopInfo.itemId);
        if (itemInfo != null)
        {
            _labelTitle.text = itemInfo.LocName;
            _labelItemDescription.text = itemInfo.LocDescription;
        }

        BuilderFactory.Instance.HandyBuild(_textureMerlinCoin, MerlinTrialsPayload.Instance.MerlinCoinImagePath);
    }
}
