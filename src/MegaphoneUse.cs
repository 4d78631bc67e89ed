
//扩音器 使用方式，到消息发送界面
public class MegaphoneUse : ItemBaseUse {


    public MegaphoneUse(int id,bool isShopItem = false) : base(id, isShopItem) {}
    public MegaphoneUse(string id,bool isShopItem = false): base(id ,isShopItem) {}

    /// <summary>
    /// Opens the chat dialog on the kingdom channel with the megaphone enabled; resultHandler is
    /// not called here.
    /// </summary>
    protected override void CustomUse(System.Action<bool, object> resultHandler)
    {
        Chat.ChatDlg.Parameter p = new Chat.ChatDlg.Parameter();
        p.channelType = Chat.ChatDlg.Parameter.ChannelType.kingdom;
        p.isOpenMegaphone = true;
        UIManager.inst.OpenDlg("ChatDlg", p);
    }
}
