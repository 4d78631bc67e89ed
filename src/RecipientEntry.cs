/*
 * Input row for one mail recipient. It passes changes and submissions of its input field on as
 * events that carry this entry. Typing a semicolon, submitting, or deselecting the field all end
 * at OnInputLabelSubmit. That method removes every semicolon before it raises OnRecipientSubmit.
 * Show fills the input from the recipient label and resizes that label's collider.
 */
using UnityEngine;

public class RecipientEntry : MonoBehaviour 
{
    public delegate void RecipientChangeHandler(RecipientEntry sender);
    public event RecipientChangeHandler OnRecipientChange;
    public event RecipientChangeHandler OnRecipientSubmit;

    public UILabel recipient;
    public ExtendUIInput inputLabel;

    public void Show()
    {
        gameObject.SetActive(true);
        inputLabel.value = recipient.text;
        recipient.ResizeCollider();
    }

    public bool InputEnalbed
    {
        set
        {
            // Turning off the input's BoxCollider blocks clicks on the field and leaves its text
            // alone.
            inputLabel.GetComponent<BoxCollider>().enabled = value;        

        }
    }
    private void Awake()
    {
        inputLabel.onChange.Add(new EventDelegate(OnInputLabelChange));
        inputLabel.onSubmit.Add(new EventDelegate(OnInputLabelSubmit));
        inputLabel.OnExtendUIInputDeselectEvent += HandleOnExtendUIInputDeselectEvent;
    }


    private void HandleOnExtendUIInputDeselectEvent ()
    {
        OnInputLabelSubmit();
    }
    
    private void OnInputLabelChange()
    {
        string str = inputLabel.value;
        // A semicolon works as a separator: it sends the text to Submit and does not raise
        // OnRecipientChange.
        if (str.Length > 0 && str.Contains(";"))
        {
            inputLabel.Submit();
        }
        else
        {
            if (OnRecipientChange != null)
            {
                OnRecipientChange(this);
            }
        }        
    }

    private void OnInputLabelSubmit()
    {
        string str = inputLabel.value;
        if (str.Length > 0)
        {
            // Example: "bob;" becomes "bob". Semicolons anywhere in the text are removed too.
            inputLabel.value = str.Replace(";", string.Empty);
        }
        if (OnRecipientSubmit != null)
        {
            OnRecipientSubmit(this);
        }        
    }

    private void OnDestroy()
    {
        // Clear removes every delegate on these lists, including any that other code added.
        inputLabel.onChange.Clear();
        inputLabel.onSubmit.Clear();
        inputLabel.OnExtendUIInputDeselectEvent -= HandleOnExtendUIInputDeselectEvent;
    }
}
