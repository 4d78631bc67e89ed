/*
 * Item use that opens the mail compose dialog; CustomUse ignores its resultHandler and never calls
 * it.
 */
using System;
using UI;

public class ItemPostManUse : ItemBaseUse
{
    public ItemPostManUse(int id, bool isShopItem = false)
            : base(id, isShopItem)
    {
    }
    public ItemPostManUse(string id, bool isShopItem = false)
            : base(id, isShopItem)
    {
    }

    protected override void CustomUse(Action<bool, object> resultHandler)
    {
        UIManager.inst.OpenDlg("Mail/MailComposeDlg",
            null, true, true, true);
    }
}
