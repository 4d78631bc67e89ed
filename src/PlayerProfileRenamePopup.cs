using System.Collections;
using System.Text;
using UnityEngine;
using UI;
using I2.Loc;

/// <summary>
/// Rename popup: the name is checked with the server one second after typing stops, then an owned
/// rename item is used or one is bought with gold and used.
/// </summary>
public class PlayerProfileRenamePopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public System.Action closeCallBack;
    }

    private const string COST_SHOPITEM_NAME = "shopitem_player_rename";
    private const int MAX_LETTER_NUM = 10;

    public UILabel mPropsOwnedValue;                // Text indicating number of rename item the player has in his possession
    public UILabel mCharsRemainingValue;        // Max num of characters remaining
    public UILabel mEnterNameLabel;
    public UIInput mPlayerNameInput;            // UI input
    public UILabel mUseBtnValue;                // Qty showns on "Use" button
    public UILabel mGetAndUseBtnValue;      // You dont have anymore rename item, get and use another: x $
    public UILabel mPlayerNameInputLabel;// Actual display of the filtered input string
    public UIButton mUseBtn;                     // Actual button
    public UIButton mGetAndUseBtn;          // Buy and use a rename item instead
    public UISprite mBusySprite;
    public UISprite mStatusSprite;                // Cross and tick
    public UILabel mErrorMsg;                      // The error message about what didnt pass checking
    public UITexture mRenameImage;
    public UILabel leastLabel;
    public UILabel tipLabel;
    public UILabel title;

    private IEnumerator _CR;
    private int _itemsAvailable;                        // How many rename items does the player have
    private bool _ignoreInput;                          // State boolean for whether or not to continue processing the current player input
    private System.Action closeCallBack;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter p = orgParam as Parameter;
        if (p != null)
        {
            // Kept so OnClose can call it once; cleared there so a later open without a Parameter
            // does not call a stale callback.
            closeCallBack = p.closeCallBack;
        }

        SetDetails();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        // The callback runs before the buttons are re-enabled and before the field is cleared.
        if(closeCallBack != null)
           closeCallBack();

        mUseBtn.isEnabled = true;
        mGetAndUseBtn.isEnabled = true;

        closeCallBack = null;
    }

    public void OnCloseBtnClick()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    public void SetDetails()
    {
        // Clearing the input raises a change; ignoring input for 0.1s keeps that reset from
        // starting a name check.
        _ignoreInput = true;
        mPlayerNameInput.value = string.Empty;

		Utils.ExecuteInSecs(0.1f, delegate {
			_ignoreInput = false;
		});

        leastLabel.text = Utils.XLAT("rename_leastchar");
        tipLabel.text = Utils.XLAT("rename_tips");
        title.text = Utils.XLAT("rename_name");

        // The item count decides which single button is shown, and later which button a passed
        // check enables.
        _itemsAvailable = ItemBag.Instance.GetItemCountByShopID(COST_SHOPITEM_NAME);
        int itemCost = ItemBag.Instance.GetShopItemPrice(COST_SHOPITEM_NAME);

        var shop_data = ConfigManager.inst.DB_Shop.GetShopData(COST_SHOPITEM_NAME);
        var item = ConfigManager.inst.DB_Items.GetItem(shop_data.Item_InternalId);
        BuilderFactory.Instance.HandyBuild(mRenameImage, item.ImagePath, null, true, false, string.Empty);

        mPropsOwnedValue.text = _itemsAvailable.ToString();

        if(_itemsAvailable > 0)
        {
            mUseBtn.gameObject.SetActive(true);
            mGetAndUseBtn.gameObject.SetActive(false);
        }
        else
        {
            mUseBtn.gameObject.SetActive(false);
            mGetAndUseBtn.gameObject.SetActive(true);
        }

        
        mUseBtnValue.text = "1";

        Utils.SetPriceToLabel(mGetAndUseBtnValue, itemCost);
        
        // The counter starts at zero out of MAX_LETTER_NUM, but typed input is counted in UTF-8
        // bytes, not characters.
        mCharsRemainingValue.text = "0/" + MAX_LETTER_NUM;

        mStatusSprite.spriteName = "red_cross";
        mBusySprite.gameObject.SetActive(false);
        // Both buttons stay disabled until the server accepts a name.
        mUseBtn.isEnabled = false;
        mGetAndUseBtn.isEnabled = false;
        mCharsRemainingValue.gameObject.SetActive(false);
        mStatusSprite.gameObject.SetActive(false);
        mErrorMsg.gameObject.SetActive(false);

        // Each typed character goes through InputValidator before it reaches the input.
        mPlayerNameInput.onValidate = InputValidator;       // set up filter the player's input text
    }

    private char InputValidator(string text, int charIndex, char addedChar)
    {
        if(isValidateCharacter(addedChar))
        {
            return addedChar;
        }
        // Returning '\0' drops the character, so surrogate halves (emoji and other characters
        // outside the BMP) never enter the name.
        return '\0';
    }

    private bool isValidateCharacter(char codePoint)
    {
        return char.GetUnicodeCategory(codePoint) != System.Globalization.UnicodeCategory.Surrogate;
    }

    public void OnCloseBtn()
    {
        this.gameObject.SetActive(false);
    }

    public void OnInputChanged()
    {
        if(_ignoreInput)
            return;

        mCharsRemainingValue.gameObject.SetActive(true);
        mStatusSprite.gameObject.SetActive(true);
        mErrorMsg.gameObject.SetActive(false);

        const char REPLACE_BEFORE = '[';
        const char REPLACE_AFTER = '【';

        const char REPLACE_BEFORE_2 = ']';
        const char REPLACE_AFTER_2 = '】';

        // Square brackets become full-width brackets, since NGUI labels read square brackets as
        // markup such as colour tags.
        mPlayerNameInput.value = mPlayerNameInput.value.Replace(REPLACE_BEFORE, REPLACE_AFTER);
        mPlayerNameInput.value = mPlayerNameInput.value.Replace(REPLACE_BEFORE_2, REPLACE_AFTER_2);
        mPlayerNameInput.value = mPlayerNameInput.value.Replace("\n", string.Empty); // remove line breaks, uinput default doesnt though
        // UTF-8 byte count, so one CJK character counts as 3: "abc" shows 3/10 and three CJK
        // characters show 9/10.
        byte[] inputBytes = Encoding.UTF8.GetBytes(mPlayerNameInput.value);     // Get the number of bytes of the input string in utf8 encoding for checking length

        mStatusSprite.spriteName = "red_cross";

        mCharsRemainingValue.text = string.Format("{0}/" + MAX_LETTER_NUM, inputBytes.Length);      // Display the number of characters

        mCharsRemainingValue.gameObject.SetActive(false);
        // Any edit invalidates the last check, so both buttons go disabled until the new name
        // passes.
        mUseBtn.isEnabled = false;
        mGetAndUseBtn.isEnabled = false;
        mErrorMsg.gameObject.SetActive(false);

        // Stopping the pending check restarts the one-second wait, so only the last edit reaches
        // the server.
        if (_CR != null)
        {
            StopCoroutine(_CR);
        }

        StartCoroutine(_CR = CheckName());      // start corountine to check against server and see if name is ok
    }

    private IEnumerator CheckName()
    {
        mStatusSprite.spriteName = "red_cross";

        // This reads the display label rather than the input value; an empty name ends the check
        // with no request.
        if (mPlayerNameInputLabel.text == string.Empty)
        {
            mCharsRemainingValue.gameObject.SetActive(false);
            mStatusSprite.gameObject.SetActive(false);
            mUseBtn.isEnabled = false;
            mGetAndUseBtn.isEnabled = false;
            _CR = null;
            yield break;
        }

        // Wait one second after the last change before asking the server.
        yield return new WaitForSeconds(1f);  // This is to prevent hammering the server with every input change by the user

        mStatusSprite.gameObject.SetActive(false);
        mBusySprite.gameObject.SetActive(true);
        MessageHub.inst.GetPortByAction("City:checkCityNameAvailable").SendRequest(Utils.Hash("name", mPlayerNameInput.value), CheckCityCallback, true);
        // Cleared before the reply comes back, so a later edit does not stop a finished coroutine;
        // the reply still arrives through CheckCityCallback.
        _CR = null;
    }

    private void CheckCityCallback(bool ret, object data)
    {
        if (ret == true)  // our name check game back without any error/exception - meaning we can rename.
        {
            mStatusSprite.gameObject.SetActive(true);
            mBusySprite.gameObject.SetActive(false);
            mStatusSprite.spriteName = "green_tick";

            // Only the button that is visible gets enabled, matching the choice made in
            // SetDetails.
            if(_itemsAvailable > 0)
            {
                mUseBtn.isEnabled = true;
            }
            else
            {
                mGetAndUseBtn.isEnabled = true;
            }
        }
        else  // when the check returns an error (from our named check function) then its  not a valid new name
        {
            mStatusSprite.gameObject.SetActive(true);
            mBusySprite.gameObject.SetActive(false);
            mStatusSprite.spriteName = "red_cross";
            mErrorMsg.gameObject.SetActive(true);

            Hashtable hash = data as Hashtable;
            // Every failure shows the same localized message, whatever the server returned.
            mErrorMsg.text = ScriptLocalization.Get("rename_invalid_player_name", true);
        }

    }

    public void OnUseBtnPressed()
    {
        // The illegal-word check runs again on the client even after the server accepted the name.
        if (IllegalWordsUtils.WarningIllegalWords(mPlayerNameInput.value))
        {
            return;
        }

        bool buy = false;
        int renameItemId = ConfigManager.inst.DB_Shop.GetShopData(COST_SHOPITEM_NAME).Item_InternalId;      // ID of rename card in inventory
        // Disabled before the request so a double tap does not spend two items; OnClose re-enables
        // it.
        mUseBtn.isEnabled = false;
        Hashtable postData = Utils.Hash("buy", buy, "name", mPlayerNameInput.value);

        ItemBag.Instance.UseItem(renameItemId, 1, postData, ( bool ret_use_item, object data_use_item) =>
        {
            if (!ret_use_item)
            {
                mUseBtn.isEnabled = true;
                return;
            }
            UIManager.inst.toast.Show(Utils.XLAT("toast_player_profile_name_change"), null, 4f, false);
            OnCloseBtnClick();
        });
    }

    public void OnGetAndUseBtnPressed()
    {
        if (IllegalWordsUtils.WarningIllegalWords(mPlayerNameInput.value))
        {
            return;
        }

        bool buy = true;
        mGetAndUseBtn.isEnabled = false;
        Hashtable ht = Utils.Hash("buy", buy, "name", mPlayerNameInput.value);

        // check to see if player can afford product
        int itemCost = ItemBag.Instance.GetShopItemPrice(COST_SHOPITEM_NAME);        // cost of item
        // The price is read again at press time; without enough gold the tip is shown and the
        // popup closes with nothing sent.
        if (itemCost > PlayerData.inst.hostPlayer.Currency)
        {
            Utils.ShowNotEnoughGoldTip();
            OnCloseBtnClick();
            return;
        }

		ItemBag.Instance.BuyAndUseShopItem(COST_SHOPITEM_NAME, ht, (bool ret_buy_item, object data_buy_item) =>
	                                       {
            if (!ret_buy_item)
            {
                mGetAndUseBtn.isEnabled = true;
                return;
            }
            OnCloseBtnClick();
            UIManager.inst.toast.Show(Utils.XLAT("toast_player_profile_name_change"), null, 4f, false);
        },1);
    }

}
