/*
 * Shows the controller's contacts in a scrolling table and recycles row objects through a pool.
 * RemoveContact and ClearScene deactivate rows and queue them in _itemPool. GetContactItem takes a
 * pooled row before it instantiates a new child from contactTemplate under the table. Show
 * subscribes to table.onReposition so the scroll view resets after each layout pass. Hide removes
 * that subscription, drops the selection callback and pools every row. Clicking a row sends the
 * selection callback a one-item list holding that row's user name.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContactListView : MonoBehaviour
{
    public UISortableTable table;
    public MailContactItem contactTemplate;
    public UIButton okayButton;
    public UIScrollView scrollView;

    public MailController controller;

    /// <summary>
    /// Maps each shown contact to its active row. A row is in this map or in _itemPool, never both.
    /// </summary>
    private Dictionary<PlayerInfo, MailContactItem> _contactMap = new Dictionary<PlayerInfo, MailContactItem>();
    private Queue<MailContactItem> _itemPool = new Queue<MailContactItem>();

    public System.Action<List<string>> onContactListSelected;

    public void Init()
    {
        scrollView.ResetPosition();
        //加载联系人列表逻辑
        HashSet<PlayerInfo> contactList = controller.ContactList();
        foreach (var contact in contactList)
        {
            AddContact(contact);
        }
        okayButton.isEnabled = false;
    }

    public void AddContact(PlayerInfo player)
   {

    }

    public void RemoveContact(PlayerInfo player)
    {
        // Removing a player who has no row does nothing.
        if (!_contactMap.ContainsKey(player))
        {
            return;
        }

        var item = _contactMap[player];
        _contactMap.Remove(player);

        _itemPool.Enqueue(item);
        item.gameObject.SetActive(false);
        // The click handler is detached before the row can be reused, so a recycled row does not
        // keep sending events.
        item.onClick -= OnPlayerClick;
        // Tells the table to lay its rows out again so the remaining rows close the gap.
        table.repositionNow = true;
    }

    public void Show()
    {
        table.onReposition += OnTableReposition;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        table.onReposition -= OnTableReposition;
        // Clearing the callback here means every Show needs a fresh onContactListSelected from the
        // caller.
        onContactListSelected = null;
        gameObject.SetActive(false);
        ClearScene();
    }
    public void OnOkayClicked()
    { 
    }

    private void ClearScene()
    {
        foreach (var item in _contactMap.Values)
        {
            item.gameObject.SetActive(false);
            _itemPool.Enqueue(item);
        }
        _contactMap.Clear();
    }

    private void OnTableReposition()
    {
        scrollView.ResetPosition();
    }

    private void OnPlayerClick(string userName)
    {
        if (onContactListSelected != null)
        {
            onContactListSelected(new List<string> { userName });
        }
    }

    private MailContactItem GetContactItem()
    {
        if (_itemPool.Count > 0)
        {
            return _itemPool.Dequeue();
        }

        var item = NGUITools.AddChild(table.gameObject, contactTemplate.gameObject).GetComponent<MailContactItem>();
        return item;
    }
}
