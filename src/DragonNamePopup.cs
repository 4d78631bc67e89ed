/*
 * Shows the dragon-naming popup with a live preview of the player's dragon and a name field
 * prefilled with a localized placeholder. Each edit recounts the name in UTF-8 bytes and turns the
 * OK state on or off by the same 3-to-15-byte rule that CheckName applies. Closing the popup by
 * any path goes through OnClose, which saves the name, disposes the preview and may start the
 * dragon skill tutorial. The preview is created in SetDetails on every show and released on close.
 */
using UnityEngine;
using System;
using System.Text;
using UI;

public class DragonNamePopup :Popup
{
    public UILabel mCharsRemainingValue;

    public UIInput mCityNameInput;

    public UILabel mCityNameInputLabel;

    public UIButton mOkBtn;

    public UISprite mStatusSprite;

    public Transform dragonroot;

    private DragonView _dragonView;

    /// <summary>
    /// Runs on every show, so the field is reset to the placeholder each time. The popup starts in
    /// the accepted state without calling CheckName.
    /// </summary>
    public void SetDetails()
    {
        mCityNameInput.value = Utils.XLAT("dragon_init_name_placeholder");

        var utf8Encoding = System.Text.Encoding.UTF8;
        // The counter counts UTF-8 bytes, not characters: three characters that each take 3 bytes
        // display as "9/15".
        var utf8EncodingBytes = utf8Encoding.GetBytes(mCityNameInput.text);
        mCharsRemainingValue.text = string.Format("{0}/15", utf8EncodingBytes.Length);
        
        mStatusSprite.spriteName = "green_tick";
        mOkBtn.isEnabled = true;
        CreateDragon();
    }

    public void OnCloseBtn()
    {
        UIManager.inst.CloseTopPopup();
    }

    public void OnInputChanged()
    {
        // Reads the label's text rather than the input's value, the same source CheckName uses, so
        // the counter and the tick agree.
        string inputText = mCityNameInputLabel.text;
        int byteCount = 0;
        if (inputText.Length > 0)
        {
            var utf8Encoding = System.Text.Encoding.UTF8;
            var utf8EncodingBytes = utf8Encoding.GetBytes(inputText);
            byteCount = utf8EncodingBytes.Length;
        }
        mCharsRemainingValue.text = string.Format("{0}/15", byteCount);
        if (CheckName())
        {
            mStatusSprite.spriteName = "green_tick";
            mOkBtn.isEnabled = true;
        }
        else
        {
            mStatusSprite.spriteName = "red_cross";
            mOkBtn.isEnabled = false;
        }
    }

    /// <summary>
    /// Accepts 3 to 15 bytes inclusive: "ab" (2 bytes) fails, five 3-byte characters (15) pass, and
    /// six (18) fail.
    /// </summary>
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

    /// <summary>
    /// Only closes the popup; the rename itself happens in OnClose, so the close button saves a
    /// name too.
    /// </summary>
    public void OnOKBtnPressed()
    {
        OnCloseBtn();
    }


    private void CreateDragon()
    {
        // Disposes any earlier view first, because OnShow can run again while a view from the
        // previous show still exists.
        ReleaseDragon();

        DragonViewData _dragonViewData = DragonUtils.GetDragonViewData(PlayerData.inst.dragonData, 0);
        _dragonView = new DragonView();
        _dragonView.Mount(dragonroot, Vector3.zero, Quaternion.Euler(Vector3.one), Vector3.one);
        _dragonView.LoadAsync(_dragonViewData, true,
            (bool ret, UnityEngine.Object asset) => 
            {
                if (ret)
                {
                    // The layer is set only after a successful load, when the loaded renderers
                    // exist, so the model draws on the same layer as its root.
                    _dragonView.SetRendererLayer(dragonroot.gameObject.layer);
                }
            });
        // Subscribed after LoadAsync starts, and the handler's matching branch has no body.
        _dragonView.OnStateChange += OnDragonViewStateChange;
    }

    private void OnDragonViewStateChange(SpriteView.State arg1, SpriteView.State arg2)
    {
        if (arg1 == SpriteView.State.Initialized && arg2 == SpriteView.State.Loaded)
        {
            
        }
    }

    private void ReleaseDragon()
    {
        if (_dragonView != null)
        {
            _dragonView.Dispose();
        }
    }


    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        SetDetails();
    }

    
    public override void OnClose(UIControler.UIParameter orgParam)
    {
        // An empty or invalid input falls back to the placeholder name, so RenameDragon never gets
        // an empty string or a name outside 3 to 15 bytes.
        string dragonName = mCityNameInput.value;
        if (dragonName.Length == 0 || !CheckName())
        {
            dragonName = Utils.XLAT("dragon_init_name_placeholder");
        }
        PlayerData.inst.dragonController.RenameDragon(dragonName);
        base.OnClose(orgParam);

        // The dragon view is released only after the rename request and the base close.
        ReleaseDragon();

        if(!NewTutorial.skipTutorial)
        {
            string state = NewTutorial.Instance.GetRecordPoint("Tutorial_dragon_skill");
            // Any recorded state other than "finished" restarts the skill tutorial from that
            // stored point.
            if(state != "finished")
            {
                NewTutorial.Instance.InitTutorial("Tutorial_dragon_skill");
                NewTutorial.Instance.LoadTutorialData(state);
            }
        }

    }
}
