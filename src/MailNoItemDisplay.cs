/*
 * Shows the empty-mailbox panel. In the Mod category it shows only the contact-mod button, which
 * opens the mod help popup. Every other category shows the label and background instead. The
 * button text is localized again on each Show.
 */
using UnityEngine;

public class MailNoItemDisplay : MonoBehaviour
{
    public UILabel label;
    public UIButton modButton;
    public GameObject BG;

    public UILabel modButtonTxt;
    protected void Awake()
    {
        // The click handler is added once in Awake and is never removed, because the button
        // belongs to this object.
        EventDelegate.Add(modButton.onClick,OnModButton);
    }

    public void Show(MailCategory catgory)
    {
        modButtonTxt.text = Utils.XLAT("settings_game_help_mod_contact");
        gameObject.SetActive(true);
        if(catgory == MailCategory.Mod)
        {
            modButton.gameObject.SetActive(true);
            label.gameObject.SetActive(false);
            BG.gameObject.SetActive(false); 
        }
        else
        {
            modButton.gameObject.SetActive(false);
            label.gameObject.SetActive(true);
            BG.gameObject.SetActive(true); 
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void OnModButton()
    {
        UI.UIManager.inst.OpenPopup("Mod/ModHelpPopup", null);
    }
}
