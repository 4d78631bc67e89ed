/*
 * Drives the chat input bar, which has two tabs. Index 0 uses normalContent and normalInput, and
 * every other index uses the alliance objects. Setting SelectedIndex shows the matching content
 * and clears its field, and InputText reads or writes whichever input that index picks. Start
 * reads the megaphone item's internal id and count, then subscribes to item-data and keyboard-area
 * events, which Dispose removes. When the on-screen keyboard opens or closes, keyboardRelated is
 * moved or restored and the chat view is scrolled to the bottom.
 */
using UnityEngine;
using DB;
using UI;

public class ChatInputContainer : MonoBehaviour
{
    public GameObject normalContent;
    public GameObject allianContent;
    public ExtendUIInput normalInput;
    public ExtendUIInput allianceInput;

    private int _selectedIndex;
    /// <summary>
    /// Every assignment calls ChangeState, even one that repeats the current value, so it also
    /// clears the newly selected input's text.
    /// </summary>
    public int SelectedIndex 
    {
        get
        {
            return _selectedIndex;
        }
        set
        {
            _selectedIndex = value;
            ChangeState();
        }
    }
    /// <summary>
    /// Only index 0 maps to normalInput; 1 and any other value map to allianceInput, unlike CheckBt
    /// and Clear, which act only on 0 or 1.
    /// </summary>
    public string InputText
    {
        get {
            if (SelectedIndex == 0)
            {
                return normalInput.value;
            }
            else
            {
                return allianceInput.value;
            }
        }
        set {
            if (SelectedIndex == 0)
            {
                normalInput.value = value;
            }
            else
            {
                allianceInput.value = value;
            }
        }
    }

    [HeaderAttribute("ModInput")]
    public GameObject inputArea;

    public GameObject normalMegaphone;
    public GameObject megaphoneActive;


    public UILabel megaphoneCount;

    /// <summary>
    /// Config key looked up in Start; the internalId found there is what OnItemDataChanged compares
    /// incoming ids against.
    /// </summary>
    private string itemId = "item_megaphone";

    private int itemInternalId;


    bool isActiveMegaphone;

    public UIButton normalSendBt;
    public UIButton allianceSendBt;
    public UILabel defaultText;
    public UILabel allianDefaultText;

    /// <summary>
    /// Cached right-anchor offset of inputArea; the value 0 is treated as not yet captured.
    /// </summary>
    private int orignalAbs;


    private void AddEventHandler()
    {
        DBManager.inst.DB_Item.onDataChanged += OnItemDataChanged;

        normalInput.OnKeayboardAreaChange += HandleOnKeayboardAreaChange;
        allianceInput.OnKeayboardAreaChange += HandleOnKeayboardAreaChange;
    }

    private void RemoveEventHandler()
    {
        DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;

        normalInput.OnKeayboardAreaChange -= HandleOnKeayboardAreaChange;
        allianceInput.OnKeayboardAreaChange -= HandleOnKeayboardAreaChange;

    }

    public Transform keyboardRelated;
    public Transform keyboardBaseLine;

    public ChatScrollView chatScrollView;

    Vector3 originalKeyboardRelatedPosition;

    /// <summary>
    /// A positive height means the keyboard is showing. Both transforms are converted to screen
    /// points and keyboardRelated is raised by the keyboard height minus the baseline's screen y,
    /// so the baseline meets the keyboard's top edge. For example, a height of 600 and a baseline
    /// at y 100 raise it by 500 pixels before it is converted back to world space.
    /// </summary>
    void HandleOnKeayboardAreaChange(Rect area)
    {
        if (area.height > 0)
        {
            Vector3 screenPointKeyboard = UIManager.inst.ui2DCamera.WorldToScreenPoint(keyboardRelated.position);

            Vector3 screenPointBaseLine = UIManager.inst.ui2DCamera.WorldToScreenPoint(keyboardBaseLine.position);

            Vector3 targetScreenPoint = screenPointKeyboard + Vector3.up * (area.height - screenPointBaseLine.y);

            Vector3 viewportCenter = UIManager.inst.ui2DCamera.ScreenToWorldPoint(targetScreenPoint);

            keyboardRelated.position = viewportCenter;
            chatScrollView.SetMessageBottom(-1);
        }
        else
            {
            // Restores the local position captured in Start.
            keyboardRelated.localPosition = originalKeyboardRelatedPosition;

            

            // In this branch the scroll to the bottom waits 0.01 seconds instead of running at
            // once.
            Utils.ExecuteInSecs(0.010f, () =>
            {
            
            chatScrollView.SetMessageBottom(-1);

                }) ;
        }
    }

    /// <summary>
    /// Reacts only to the megaphone item. Counts of 100 or more show as "99+": 99 shows "99", and
    /// 100 shows "99+".
    /// </summary>
    private void OnItemDataChanged(int itemId)
    {
        if (itemId == itemInternalId)
        {
            int count = ItemBag.Instance.GetItemCount(itemId);
            if (count < 100)
            {
                megaphoneCount.text = count.ToString();
            }
            else
            {
                megaphoneCount.text = "99+";
            }
        }
    }

    void Start()
    {
        // If the item is missing from config, itemInternalId stays 0 and the count label is left
        // as it was.
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(itemId);
        if (null != item)
        {
            itemInternalId = item.internalId;
            int count = ItemBag.Instance.GetItemCount(itemId);
            if (count < 100)
            {
                megaphoneCount.text = count.ToString();
            }
            else
            {
                megaphoneCount.text = "99+";
            }
        }
        // Removing before adding leaves at most one subscription of each handler.
        RemoveEventHandler();
        normalSendBt.isEnabled = false;
        allianceSendBt.isEnabled = false;
        AddEventHandler();
        // Captured here, before any keyboard move, as the rest position that
        // HandleOnKeayboardAreaChange restores.
        originalKeyboardRelatedPosition = keyboardRelated.localPosition;
        
    }

    public void Dispose()
    {
        RemoveEventHandler();
    }

    /// <summary>
    /// Enables only the active tab's send button, and only when its text is non-empty; other
    /// indexes change nothing.
    /// </summary>
    public void CheckBt()
    {
        if (SelectedIndex == 0)
        {
            normalSendBt.isEnabled = !string.IsNullOrEmpty(normalInput.value);
        }
        else if (SelectedIndex == 1)
        {
            allianceSendBt.isEnabled = !string.IsNullOrEmpty(allianceInput.value);
        }
    }

    void ChangeState()
    {
        NGUITools.SetActive(normalContent, SelectedIndex == 0);
        NGUITools.SetActive(allianContent, SelectedIndex == 1);

        Clear();

    }

    /// <summary>
    /// True only on the normal tab with the megaphone toggled on.
    /// </summary>
    public bool IsUseMegahone()
    {
        if (SelectedIndex == 0 && isActiveMegaphone == true)
        {
            return true;
        }

        return false;
    }
    public void OpenMegaphone()
    {
        // Setting SelectedIndex first switches to the normal tab and clears its text, then the
        // megaphone is turned on.
        SelectedIndex = 0;
        isActiveMegaphone = true;

        NGUITools.SetActive(megaphoneActive, isActiveMegaphone);
    }
    public void OnMegaphoneClick()
    {
        isActiveMegaphone = !isActiveMegaphone;

        NGUITools.SetActive(megaphoneActive, isActiveMegaphone);
    }

    /// <summary>
    /// Appends the chosen emoji to normalInput whichever tab is selected.
    /// </summary>
    public void OnKingdomEmojiInputClick()
    {
        EmojiManager.Instance.ShowEmojiInput(delegate(string obj)
        {
            normalInput.value += obj;
        });
    }

    public void OnAllianceEmojiInputClick()
    {
        EmojiManager.Instance.ShowEmojiInput(delegate(string obj)
        {
            allianceInput.value += obj;
        });
    }

    /// <summary>
    /// Clears only the active input but resets both placeholder labels to the localized limit text.
    /// </summary>
    public void Clear()
    {
        if (SelectedIndex == 0)
        {
            normalInput.value = string.Empty;
        }
        else if (SelectedIndex == 1)
        {
            allianceInput.value = string.Empty;
        }
        defaultText.text = Utils.XLAT("chat_message_character_limit");
        allianDefaultText.text = Utils.XLAT("chat_message_character_limit");
    }

    /// <summary>
    /// The first call with a nonzero anchor caches it, and later calls set the anchor relative to
    /// that value: with an original of 20, use gives 170 and no use gives 20. An original of 0 is
    /// read again on every call.
    /// </summary>
    public void UseLongInput(bool use)
    {
        if(orignalAbs==0)
        {
            UIWidget widget = inputArea.GetComponent<UIWidget>();
            orignalAbs = widget.rightAnchor.absolute;
        }
        if(use)
        {
            UIWidget widget = inputArea.GetComponent<UIWidget>();
            widget.rightAnchor.absolute = orignalAbs + 150;
        }
        else
        {
            UIWidget widget = inputArea.GetComponent<UIWidget>();
            widget.rightAnchor.absolute = orignalAbs;
        }

    }
}
