/*
 * Drives one row of the account management list for a single platform account type. It shows the
 * bound state and offers bind, switch and unbind buttons, which go through confirmation boxes
 * before calling AccountManager. SetData must run first, since every handler reads the stored
 * type. The row subscribes to AccountManager's bind and unbind success events to redraw itself,
 * and Clear detaches them again.
 */
using UnityEngine;
using Funplus;

public class AccountBindItem : MonoBehaviour
{
    public UISprite icon;
    public UILabel typeName;
    public UIButton unbind;
    public UIButton bind;
    public UILabel bindOrSwitch;

    private FunplusAccountType _currentType;

    public void SetData(FunplusAccountType type)
    {
        _currentType = type;
        icon.spriteName = AccountManager.Instance.GetIcon(type);
        // When ReplaceLock holds, RefreshButton never shows the bind button for a bound account,
        // so unbind is moved into the bind button's slot.
        if (AccountManager.Instance.ReplaceLock())
        {
            Vector3 pos = bind.gameObject.transform.localPosition;
            unbind.gameObject.transform.localPosition = pos;
        }
        RefreshButton();
        // Removing before adding keeps a repeated SetData from subscribing the handler twice.
        RemoveEventHandler();
        AddEventHandler();
    }

    private void RefreshButton()
    {
        string buttonString = "account_bind_button";
        // Both buttons start hidden. A bound, unlocked account shows both buttons with the switch
        // text. A bound, locked account shows only unbind. An unbound account shows only bind with
        // the bind text.
        NGUITools.SetActive(unbind.gameObject, false);
        NGUITools.SetActive(bind.gameObject, false);
        if (AccountManager.Instance.IsBind(_currentType))
        {
            if (!AccountManager.Instance.ReplaceLock())
            {
                buttonString = "account_switch_binding_button";
                NGUITools.SetActive(bind.gameObject, true);
            }
            NGUITools.SetActive(unbind.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(bind.gameObject, true);
        }
        bindOrSwitch.text = I2.Loc.ScriptLocalization.Get(buttonString);

        if (!AccountManager.Instance.IsBind(_currentType))
        {
            typeName.text = I2.Loc.ScriptLocalization.Get("account_not_bound_status");
            typeName.color = Color.red; 
        }
        else
        {
            typeName.text = I2.Loc.ScriptLocalization.Get("account_bound_status");
            typeName.color = Color.green; 
        }
    }

    public void OnUnBind()
    {
        // Unbinding the last bound account is refused with an OK-only notice, so the player always
        // keeps at least one binding.
        if (AccountManager.Instance.IsLastBind(_currentType))
        {
            // Can't unbind.
            string wTitle = I2.Loc.ScriptLocalization.Get("account_warning_title");
            string wContent = I2.Loc.ScriptLocalization.Get("account_cannot_unbind_status");
            string wRightLabel = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm");
            string wLeftLabel = I2.Loc.ScriptLocalization.Get("id_uppercase_cancel");
            UI.UIManager.inst.ShowConfirmationBox(wTitle, wContent, wRightLabel, wLeftLabel, ChooseConfirmationBox.ButtonState.OK_CENTER);
        }
        else
        {
            ShowWarning();
        }
    }

    private void ShowWarning()
    {
        string wTitle = I2.Loc.ScriptLocalization.Get("account_warning_title");
        string wContent = I2.Loc.ScriptLocalization.Get("account_warning_unbind_description");
        string wRightLabel = I2.Loc.ScriptLocalization.Get("id_uppercase_cancel");
        string wLeftLabel = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm");
        ChooseConfirmationBox.ButtonState state = ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT;
        // UnBindAccount runs only if the player confirms; the cancel text is passed before the
        // confirm text.
        UI.UIManager.inst.ShowConfirmationBox(wTitle, wContent, wRightLabel, wLeftLabel, state, null, UnBindAccount);
    }

    private void UnBindAccount()
    {
        AccountManager.Instance.UnBindAccount(_currentType);
    }

    public void OnBindOrReplace()
    {
        if (AccountManager.Instance.IsBind(_currentType))
        {
            string wTitle = I2.Loc.ScriptLocalization.Get("account_warning_title");
            string wContent = I2.Loc.ScriptLocalization.Get("account_switch_binding_notice");
            string wRightLabel = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm");
            string wLeftLabel = I2.Loc.ScriptLocalization.Get("id_uppercase_cancel");

            // Passes cancel then confirm, the same label order ShowWarning uses, and runs Bind
            // only on confirmation; an unbound type binds at once without a prompt.
            UI.UIManager.inst.ShowConfirmationBox(wTitle, wContent, wLeftLabel, wRightLabel, ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, null, Bind);
        }
        else
        {
            Bind();
        }
    }

    private void Bind()
    {
        AccountManager.Instance.BindAccount(_currentType);
    } 

    public void Clear()
    {
        // Must be called before the row is discarded, because AccountManager's events otherwise
        // keep a reference to this handler.
        RemoveEventHandler();
    } 

    /// <summary>
    /// Used for both bind and unbind success, since either can change which buttons apply.
    /// </summary>
    private void OnBindAccountSuccessHandler()
    {
        RefreshButton();
    }

    private void AddEventHandler()
    {
        AccountManager.Instance.OnBindAccountSuccess += OnBindAccountSuccessHandler;
        AccountManager.Instance.OnUnBindAccountSuccess += OnBindAccountSuccessHandler;
    }

    private void RemoveEventHandler()
    {
        AccountManager.Instance.OnBindAccountSuccess -= OnBindAccountSuccessHandler;
        AccountManager.Instance.OnUnBindAccountSuccess -= OnBindAccountSuccessHandler;
    }
}
