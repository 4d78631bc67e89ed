/*
 * List entry for one suggested recipient. A button click raises OnSuggestionRecipientClicked with
 * this entry, so the listener can read recipientLabel. OnDestroy clears all of the button's click
 * delegates.
 */
using UnityEngine;

public class SuggestionRecipientEntry : MonoBehaviour {

    public delegate void SuggestionRecipientClickHandler(SuggestionRecipientEntry sender);
    public event SuggestionRecipientClickHandler OnSuggestionRecipientClicked;

    public UILabel recipientLabel;
    public UIButton btn;
    private void Awake()
    {
        btn.onClick.Add(new EventDelegate(OnClick));
    }

    private void OnDestroy()
    {
        btn.onClick.Clear();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    private void OnClick()
    {
        if (OnSuggestionRecipientClicked != null)
        {
            OnSuggestionRecipientClicked(this);
        }
    }
}
