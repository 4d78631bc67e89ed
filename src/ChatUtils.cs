/*
 * Decides whether to hide a chat message: a null message or a missing database hides it;
 * otherwise, senders the player blocks or that InMod matches are hidden unless isMod is set.
 */
using DB;

public class ChatUtils
{
    public static bool CheckMessageShouldHide(Chat.ChatMessage message)
    {
        if (message == null || DBManager.inst == null)
        {
            return true;
        }

        bool isBlocking = DBManager.inst.DB_Contacts.blocking.Contains(message.senderUid) && !message.isMod;
        bool isInMod = PlayerData.inst.userData.InMod(message.senderUid) && !message.isMod;
        return isBlocking || isInMod;
    }
}
