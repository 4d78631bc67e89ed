/*
 * Monster group in a room, identified by a type string and a group ID.
 */
using System;
public struct RoomMonsterGroup
{
	public string Type;

	public int GroupId;
}
