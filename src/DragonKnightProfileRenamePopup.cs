/*
 * Renames the dragon knight, either by spending an owned rename item or by buying one and using
 * it. SetDetails fills the labels, shows just one of the two action buttons depending on the owned
 * count, and disables both until a name passes. Each edit sanitises the text and restarts a
 * coroutine that waits one second and asks the server whether the name is available; the reply
 * enables the visible button. Either button sends the name with a buy flag, then the popup closes
 * with a toast, and closing runs the optional callback.
 */
using DB;
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using UnityEngine;
using I2.Loc;
using UI;

public class DragonKnightProfileRenamePopup : Popup
{
    public const string POPUP_TYPE = "DragonKnight/DragonKnightProfileRenamePopup";

    public UILabel mPropsOwnedValue;

    public UILabel mCharsRemainingValue;

    public UILabel mEnterNameLabel;

    public UIInput mPlayerNameInput;

    public UILabel mUseBtnValue;

    public UILabel mGetAndUseBtnValue;

    public UILabel mPlayerNameInputLabel;

    public UIButton mUseBtn;

    public UIButton mGetAndUseBtn;

    public UISprite mBusySprite;

    public UISprite mStatusSprite;

    public UILabel mErrorMsg;

    public UILabel leastLabel;

    public UILabel tipLabel;

    public UILabel title;

    private const string COST_SHOPITEM_NAME = "shopitem_dragon_knight_rename";

    /// <summary>
    /// Used only in the counter text, which counts UTF-8 bytes; nothing here truncates the input.
    /// </summary>
    private const int MAX_LETTER_NUM = 10;

    /// <summary>
    /// The pending CheckName coroutine, kept so a newer edit can stop it.
    /// </summary>
    private IEnumerator _CR;

    private int _itemsAvailable;

    /// <summary>
    /// True for 0.1 s after SetDetails so that clearing the input there does not start a name
    /// check.
    /// </summary>
    private bool _ignoreInput;

    private Action closeCallBack;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        DragonKnightProfileRenamePopup.Parameter parameter = orgParam as DragonKnightProfileRenamePopup.Parameter;
        if (parameter != null)
        {
            this.closeCallBack = parameter.closeCallBack;
        }
        this.SetDetails();
    }

    /// <summary>
    /// The callback is cleared after running so it fires once per opening.
    /// </summary>
    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        if (this.closeCallBack != null)
        {
            this.closeCallBack();
        }
        this.mUseBtn.isEnabled = true;
        this.mGetAndUseBtn.isEnabled = true;
        this.closeCallBack = null;
    }

    public void OnCloseBtnClick()
    {
        UIManager.inst.ClosePopup(this.ID, null);
    }

    private void SetDetails()
    {
        DragonKnightData dragonKnightData = DBManager.inst.DB_DragonKnight.GetDragonKnightData(0L);
        this._ignoreInput = true;
        this.mPlayerNameInput.value = string.Empty;
        // Assumes a knight record exists; the current name is shown as placeholder text.
        this.mPlayerNameInput.defaultText = Utils.XLAT(dragonKnightData.Name);
        Utils.ExecuteInSecs(0.1f, delegate()
        {
            this._ignoreInput = false;
        });
        this.leastLabel.text = Utils.XLAT("rename_leastchar");
        this.tipLabel.text = Utils.XLAT("dragon_knight_rename_tip");
        this.title.text = Utils.XLAT("dragon_knight_rename_title");
        this._itemsAvailable = ItemBag.Instance.GetItemCountByShopID("shopitem_dragon_knight_rename");
        int shopItemPrice = ItemBag.Instance.GetShopItemPrice("shopitem_dragon_knight_rename");
        ShopStaticInfo shopData = ConfigManager.inst.DB_Shop.GetShopData("shopitem_dragon_knight_rename");
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(shopData.Item_InternalId);
        this.mPropsOwnedValue.text = this._itemsAvailable.ToString();
        // Exactly one action button is visible: use an owned item, or buy and use.
        if (this._itemsAvailable > 0)
        {
            this.mUseBtn.gameObject.SetActive(true);
            this.mGetAndUseBtn.gameObject.SetActive(false);
        }
        else
        {
            this.mUseBtn.gameObject.SetActive(false);
            this.mGetAndUseBtn.gameObject.SetActive(true);
        }
        this.mUseBtnValue.text = "1";
        Utils.SetPriceToLabel(this.mGetAndUseBtnValue, shopItemPrice);
        this.mCharsRemainingValue.text = "0/" + MAX_LETTER_NUM;
        this.mStatusSprite.spriteName = "red_cross";
        this.mBusySprite.gameObject.SetActive(false);
        this.mUseBtn.isEnabled = false;
        this.mGetAndUseBtn.isEnabled = false;
        this.mCharsRemainingValue.gameObject.SetActive(false);
        this.mStatusSprite.gameObject.SetActive(false);
        this.mErrorMsg.gameObject.SetActive(false);
        this.mPlayerNameInput.onValidate = this.InputValidator;
    }

    /// <summary>
    /// Returning '\0' rejects the typed character, which happens for surrogate code units, so
    /// characters outside the Basic Multilingual Plane, such as many emoji, cannot be entered.
    /// </summary>
    private char InputValidator(string text, int charIndex, char addedChar)
    {
        char result;
        if (this.isValidateCharacter(addedChar))
        {
            result = addedChar;
        }
        else
        {
            result = '\0';
        }
        return result;
    }

    private bool isValidateCharacter(char codePoint)
    {
        return char.GetUnicodeCategory(codePoint) != UnicodeCategory.Surrogate;
    }

    public void OnCloseBtn()
    {
        base.gameObject.SetActive(false);
    }

    public void OnInputChanged()
    {
        if (!this._ignoreInput)
        {
            this.mCharsRemainingValue.gameObject.SetActive(true);
            this.mStatusSprite.gameObject.SetActive(true);
            this.mErrorMsg.gameObject.SetActive(false);
            // Square brackets become full-width ones so they are not read as NGUI markup; newlines
            // are removed.
            this.mPlayerNameInput.value = this.mPlayerNameInput.value.Replace("[", "【");
            this.mPlayerNameInput.value = this.mPlayerNameInput.value.Replace("]", "】");
            this.mPlayerNameInput.value = this.mPlayerNameInput.value.Replace("\n", string.Empty);
            // Counts UTF-8 bytes, not characters: "abc" shows "3/10", while each CJK character
            // adds 3.
            byte[] bytes = Encoding.UTF8.GetBytes(this.mPlayerNameInput.value);
            this.mStatusSprite.spriteName = "red_cross";
            this.mCharsRemainingValue.text = string.Format("{0}/" + MAX_LETTER_NUM, bytes.Length);
            this.mCharsRemainingValue.gameObject.SetActive(false);
            this.mUseBtn.isEnabled = false;
            this.mGetAndUseBtn.isEnabled = false;
            this.mErrorMsg.gameObject.SetActive(false);
            // Stops a check still waiting so only the latest text reaches the server; a request
            // already sent can still reply.
            if (this._CR != null)
            {
                base.StopCoroutine(this._CR);
            }
            base.StartCoroutine(this._CR = this.CheckName());
        }
    }

    /// <summary>
    /// An empty label hides the status and ends without a request. Otherwise the one-second wait
    /// debounces typing before the busy sprite shows and the name goes to
    /// "City:checkCityNameAvailable".
    /// </summary>
    private IEnumerator CheckName()
    {
        this.mStatusSprite.spriteName = "red_cross";
        if (this.mPlayerNameInputLabel.text == string.Empty)
        {
            this.mCharsRemainingValue.gameObject.SetActive(false);
            this.mStatusSprite.gameObject.SetActive(false);
            this.mUseBtn.isEnabled = false;
            this.mGetAndUseBtn.isEnabled = false;
            this._CR = null;
            yield break;
        }
        yield return new WaitForSeconds(1f);
        this.mStatusSprite.gameObject.SetActive(false);
        this.mBusySprite.gameObject.SetActive(true);
        MessageHub.inst.GetPortByAction("City:checkCityNameAvailable").SendRequest(Utils.Hash(new object[]
        {
            "name",
            this.mPlayerNameInput.value
        }), delegate(bool ret, object data)
        {
            this.CheckCityCallback(ret, data);
        }, true);
        this._CR = null;
        yield break;
    }

    /// <summary>
    /// Success shows a green tick and enables whichever button SetDetails made visible; failure
    /// shows the invalid-name message and leaves both disabled.
    /// </summary>
    private void CheckCityCallback(bool ret, object data)
    {
        if (ret)
        {
            this.mStatusSprite.gameObject.SetActive(true);
            this.mBusySprite.gameObject.SetActive(false);
            this.mStatusSprite.spriteName = "green_tick";
            if (this._itemsAvailable > 0)
            {
                this.mUseBtn.isEnabled = true;
            }
            else
            {
                this.mGetAndUseBtn.isEnabled = true;
            }
        }
        else
        {
            this.mStatusSprite.gameObject.SetActive(true);
            this.mBusySprite.gameObject.SetActive(false);
            this.mStatusSprite.spriteName = "red_cross";
            this.mErrorMsg.gameObject.SetActive(true);
            this.mErrorMsg.text = Utils.XLAT("id_invalid_name");
        }
    }

    /// <summary>
    /// Uses one owned rename item with buy set to false; the callback shows the toast and closes
    /// whatever ret is.
    /// </summary>
    public void OnUseBtnPressed()
    {
        bool flag = false;
        int internalId = ConfigManager.inst.DB_Shop.GetShopData("shopitem_dragon_knight_rename").Item_InternalId;
        this.mUseBtn.isEnabled = false;
        Hashtable data = Utils.Hash(new object[]
        {
            "buy",
            flag,
            "name",
            this.mPlayerNameInput.value
        });
        ItemBag.Instance.UseItem(internalId, 1, data, delegate(bool ret, object result)
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_player_profile_name_change"), null, 4f, false);
            this.OnCloseBtnClick();
        });
    }

    /// <summary>
    /// Sends buy set to true. The price is compared with the player's currency first; on a
    /// shortfall the not-enough-gold tip shows and the popup closes without a request. The button
    /// is disabled at once to block repeated presses.
    /// </summary>
    public void OnGetAndUseBtnPressed()
    {
        bool flag = true;
        this.mGetAndUseBtn.isEnabled = false;
        Hashtable data = Utils.Hash(new object[]
        {
            "buy",
            flag,
            "name",
            this.mPlayerNameInput.value
        });
        int shopItemPrice = ItemBag.Instance.GetShopItemPrice("shopitem_dragon_knight_rename");
        bool flag2 = shopItemPrice > PlayerData.inst.hostPlayer.Currency;
        if (flag2)
        {
            Utils.ShowNotEnoughGoldTip();
            this.OnCloseBtnClick();
        }
        else
        {
            ItemBag.Instance.BuyAndUseShopItem("shopitem_dragon_knight_rename", data, delegate(bool ret, object result)
            {
                this.OnCloseBtnClick();
                UIManager.inst.toast.Show(Utils.XLAT("toast_player_profile_name_change"), null, 4f, false);
            }, 1);
        }
    }

    /// <summary>
    /// Lets the opener pass a callback that OnClose runs.
    /// </summary>
    public class Parameter : Popup.PopupParameter
    {
        public Action closeCallBack;
    }
}
