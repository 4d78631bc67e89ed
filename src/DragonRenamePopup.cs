/*
 * Runs the paid dragon rename popup. SetDetails prefills the current name and picks one of two
 * buttons: "use" when the player owns a rename item, or "get and use" showing the shop price. Both
 * buttons stay disabled until the edited name passes the byte-length check and differs from the
 * stored name. Pressing either button runs an illegal-word check, sends the name in the request's
 * extra data and closes the popup in the response callback.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UI;
using DB;
using I2.Loc;

public class DragonRenamePopup : Popup
{
    public UILabel mPropsOwnedValue;
    public UILabel mCharsRemainingValue;
    public UIInput mCityNameInput;
    public UILabel mUseBtnValue;
    public UILabel mGetAndUseBtnValue;
    public UILabel mCityNameInputLabel;
    public UIButton mUseBtn;
    public UIButton mGetAndUseBtn;
    public UISprite mStatusSprite;
    public UITexture icon;
    private int _itemsAvailable;

    private const string CHANGE_NAME_SHOPITEM_ID = "shopitem_dragon_rename";
    private const string ICON_PATH = "Texture/ItemIcons/item_dragon_rename";

    public void SetDetails()
    {
        BuilderFactory.Instance.HandyBuild(icon, ICON_PATH, null, true, false, string.Empty);
        // Reads the stored name from the dragon table keyed by the local player's uid, so the
        // player starts by editing the current name.
        mCityNameInput.value = DBManager.inst.DB_Dragon.Datas[PlayerData.inst.uid].Name;
        _itemsAvailable = ItemBag.Instance.GetItemCountByShopID(CHANGE_NAME_SHOPITEM_ID);
        int price = ItemBag.Instance.GetShopItemPrice(CHANGE_NAME_SHOPITEM_ID);

        // The count follows an inline colour tag inside the label text.
        mPropsOwnedValue.text = ScriptLocalization.Get("id_own_colon")+"[aaaaaa]" + _itemsAvailable.ToString();

        if (_itemsAvailable > 0)
        {
            mUseBtn.gameObject.SetActive(true);
            mGetAndUseBtn.gameObject.SetActive(false);
        }
        else
        {
            mUseBtn.gameObject.SetActive(false);
            mGetAndUseBtn.gameObject.SetActive(true);
        }
        mGetAndUseBtnValue.text = Utils.FormatThousands(price.ToString());
        var utf8Encoding = System.Text.Encoding.UTF8;
        var utf8EncodingBytes = utf8Encoding.GetBytes(mCityNameInputLabel.text);
        mCharsRemainingValue.text = string.Format("{0}/15", utf8EncodingBytes.Length);

        // Both buttons start disabled with a red cross, so the unchanged current name cannot be
        // resubmitted before an edit.
        mStatusSprite.spriteName = "red_cross";
        mUseBtn.isEnabled = false;
        mGetAndUseBtn.isEnabled = false;
    }

    public void OnCloseBtn()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnInputChanged()
    {
        // Requires a valid length (3 to 15 UTF-8 bytes via CheckName) and a name different from
        // the stored one; both buttons share this state.
        if (CheckName()
            && mCityNameInput.value != DBManager.inst.DB_Dragon.Datas[PlayerData.inst.uid].Name)
        {
            mStatusSprite.spriteName = "green_tick";
            mUseBtn.isEnabled = true;
            mGetAndUseBtn.isEnabled = true;
        }
        else
        {
            mStatusSprite.spriteName = "red_cross";
            mUseBtn.isEnabled = false;
            mGetAndUseBtn.isEnabled = false;
        }
        string inputText = mCityNameInputLabel.text;
        int byteCount = 0;
        if (inputText.Length > 0)
        {
            var utf8Encoding = System.Text.Encoding.UTF8;
            var utf8EncodingBytes = utf8Encoding.GetBytes(inputText);
            byteCount = utf8EncodingBytes.Length;
        }
        mCharsRemainingValue.text = string.Format("{0}/15", byteCount);
    }

    private bool CheckName()
    {
        string inputText = mCityNameInputLabel.text;
        if (inputText.Length == 0)
        {
            return false;
        }
        var utf8Encoding = System.Text.Encoding.UTF8;
        var utf8EncodingBytes = utf8Encoding.GetBytes(inputText);
        return utf8EncodingBytes.Length >= 3 && utf8EncodingBytes.Length <= 15;
    }

    public void OnUseBtnPressed()
    {
        // A true result from the word check stops the request before any item is used.
        if (IllegalWordsUtils.WarningIllegalWords(mCityNameInput.value))
        {
            return;
        }
        bool buy = false;
        Hashtable extra = Utils.Hash(
            "buy", buy,
            "name", mCityNameInput.value
        );
        ItemBag.Instance.UseItemByShopItemID(CHANGE_NAME_SHOPITEM_ID, extra, 
            (bool success, object data) => {
                // Closes the popup whatever success reports.
                OnCloseBtn();
            }
        );
    }

    public void OnGetAndUseBtnPressed()
    {
        if (IllegalWordsUtils.WarningIllegalWords(mCityNameInput.value))
        {
            return;
        }
        int price = ItemBag.Instance.GetShopItemPrice(CHANGE_NAME_SHOPITEM_ID);

        // Compares the price with the host player's currency before buying; when short, it shows
        // the not-enough-gold tip and closes without a request.
        if (price > PlayerData.inst.hostPlayer.Currency)
        {
            Utils.ShowNotEnoughGoldTip();
            OnCloseBtn();
            return;
        }
        // buy is true here and false in OnUseBtnPressed, so the same extra layout tells the two
        // requests apart.
        bool buy = true;
        Hashtable extra = Utils.Hash(
            "buy", buy,
            "name", mCityNameInput.value
        );
        ItemBag.Instance.BuyAndUseShopItem(CHANGE_NAME_SHOPITEM_ID, extra,
            (bool arg1, object arg2) => {
                OnCloseBtn();
            }
        );
    }

    public override void OnShow(UIControler.UIParameter orgParam = null)
	{
		base.OnShow(orgParam);
        SetDetails();
	}
}
