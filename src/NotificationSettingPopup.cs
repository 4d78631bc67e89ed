/*
 * Popup that lists one toggle row per notification type. Opening it runs UpdateUI, which sets the
 * localized heading and creates nine rows in a fixed order under the grid. Each row takes its
 * on/off state from NotificationManager.IsOpen, and its title and description come from
 * localization keys chosen by type. Closing goes through UIManager using this popup's ID, while
 * each row saves its own toggle.
 */
using UnityEngine;
using I2.Loc;
using UI;

public class NotificationSettingPopup : Popup
{
    public UILabel title;
    public UIGrid grid;
    public UIScrollView scroll;
    public NotificationSettingItem itemPrefab;

    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    private NotificationSettingItem CreateItem()
    {
        // AddChild instantiates the prefab as a child of the grid. The SetActive call makes the
        // copy visible even if the prefab template itself is kept inactive.
        GameObject go = NGUITools.AddChild(grid.gameObject, itemPrefab.gameObject);
        NGUITools.SetActive(go, true);

        NotificationSettingItem item = go.GetComponent<NotificationSettingItem>();

        return item;
    }

    void UpdateUI()
    {
        title.text = ScriptLocalization.Get("id_notification_title", true);

        // The grid shows rows in the order of these calls, with TROOP first and MISC last.
        CreateItem((int)Constants.NotificationType.TROOP);
        CreateItem((int)Constants.NotificationType.TRAIN);
        CreateItem((int)Constants.NotificationType.MAIL);
        CreateItem((int)Constants.NotificationType.ALLIANCE);
        CreateItem((int)Constants.NotificationType.ALLIANCE_CHAT);
        CreateItem((int)Constants.NotificationType.GVE);
        CreateItem((int)Constants.NotificationType.AUCTION);
        CreateItem((int)Constants.NotificationType.WORLD_AUCTION);
        CreateItem((int)Constants.NotificationType.MISC);
    }

    private void CreateItem(int type)
    {
        NotificationSettingItem item = CreateItem();
        // The Selected setter doesn't read type, so this order works. However, type must be set
        // before the row can be clicked, because the click handler saves under it.
        item.Selected = GetSelected(type);
        item.title.text = GetTitle(type);
        item.desc.text = GetDesc(type);
        item.type = type;

    }

    string GetTitle(int type)
    {
        string key = string.Empty;

        // TROOP maps to the war keys, and every other type uses its own name in the key. A type
        // not listed here reaches default and keeps its initial empty key.
        switch (type)
        {
            case (int)Constants.NotificationType.ALLIANCE:
                key = "notification_alliance_title";
                break;
            case (int)Constants.NotificationType.MAIL:
                key = "notification_mail_title";
                break;
            case (int)Constants.NotificationType.TRAIN:
                key = "notification_train_title";
                break;
            case (int)Constants.NotificationType.TROOP:
                key = "notification_war_title";
                break;
            case (int)Constants.NotificationType.MISC:
                key = "notification_misc_title";
                break;
            case (int)Constants.NotificationType.ALLIANCE_CHAT:
                key = "notification_alliance_chat_title";
                break;
            case (int)Constants.NotificationType.GVE:
                key = "notification_gve_title";
                break;
            case (int)Constants.NotificationType.AUCTION:
                key = "notification_auction_title";
                break;
            case (int)Constants.NotificationType.WORLD_AUCTION:
                key = "notification_world_auction_title";
                break;
            default:
                break;
        }

        // The same variable is reused, so from here on it holds the localized text rather than the
        // key.
        key = ScriptLocalization.Get(key, true);

        return key;
    }

    string GetDesc(int type)
    {
        string key = string.Empty;

        switch (type)
        {
            case (int)Constants.NotificationType.ALLIANCE:
                key = "notification_alliance_desc";
                break;
            case (int)Constants.NotificationType.MAIL:
                key = "notification_mail_desc";
                break;
            case (int)Constants.NotificationType.TRAIN:
                key = "notification_train_desc";
                break;
            case (int)Constants.NotificationType.TROOP:
                key = "notification_war_desc";
                break;
            case (int)Constants.NotificationType.MISC:
                key = "notification_misc_desc";
                break;
            case (int)Constants.NotificationType.ALLIANCE_CHAT:
                key = "notification_alliance_chat_desc";
                break;
            case (int)Constants.NotificationType.GVE:
                key = "notification_gve_desc";
                break;
            case (int)Constants.NotificationType.AUCTION:
                key = "notification_auction_desc";
                break;
            case (int)Constants.NotificationType.WORLD_AUCTION:
                key = "notification_world_auction_desc";
                break;
            default:
                break;
        }

        key = ScriptLocalization.Get(key, true);

        return key;
    }

    bool GetSelected(int value)
    {
        // A row's checked state mirrors NotificationManager's stored on/off value for that type.
        return NotificationManager.Instance.IsOpen(value);
    }

    public override void OnOpen(UIControler.UIParameter orgParam = null)
    {
        // The base popup opening runs first, then the rows are built.
        base.OnOpen(orgParam);

        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam = null)
    {
        base.OnClose(orgParam);
    }
}
