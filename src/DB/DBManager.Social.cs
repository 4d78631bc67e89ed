namespace DB
{
    public partial class DBManager
    {
        public ChatRoomDB DB_room { get; private set; }
        public ContactsDB DB_Contacts { get; private set; }

        /// <summary>
        /// The tables of the social part: chat rooms with their members, and contacts.
        /// </summary>
        partial void InitSocialTables()
        {
            DB_room = new ChatRoomDB();
            RegisterTable(ChatRoomDB.KEY, DB_room.UpdateDatas, DB_room.RemoveDatas);
            RegisterTable(ChatRoomDB.MEMBER_KEY, DB_room.UpdateMemberDatas, DB_room.RemoveMemberDatas);
            DB_Contacts = new ContactsDB();
            RegisterTable(ContactsDB.KEY, DB_Contacts.UpdateDatas, DB_Contacts.RemoveDatas);
        }
    }
}
