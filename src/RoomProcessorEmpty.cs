/// <summary>
/// The event of an empty room: nothing happens, so the room's event is done at once.
/// </summary>
public class RoomProcessorEmpty : IRoomEventProcessor
{
    public bool IsSkipAble()
    {
        return true;
    }

    public void ProcessRoomEvent(Room room)
    {
        DragonKnightSystem.Instance.RoomManager.CurrentRoomEventCompelted();
    }
}
