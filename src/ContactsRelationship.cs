/// <summary>
/// How a contact stands to the player (the "contact_status" of a contact row): a friend, a player
/// asking to become one, a player the player blocks, or a player who blocks the player.
/// </summary>
public enum ContactsRelationship
{
    ContactsRelationship_Friends = 1,
    ContactsRelationship_Requested = 2,
    ContactsRelationship_Blocked = 3,
    ContactsRelationship_BlockedBy = 4,
}
