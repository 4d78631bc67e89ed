/*
 * Processes a room event and reports whether the event can be skipped.
 */
using UnityEngine;

public interface IRoomEventProcessor
{
	bool IsSkipAble();
	void ProcessRoomEvent(Room room);
}
