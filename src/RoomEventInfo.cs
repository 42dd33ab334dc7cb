/// <summary>
/// One room websocket message: an event type, room state and Seq value.
/// </summary>
[System.Serializable]
public class RoomEventInfo
{
	public EventTypeE EventType;
	public RoomStateInfo RoomState;
	public int Seq;
}
