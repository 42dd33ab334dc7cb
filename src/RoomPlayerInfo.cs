/// <summary>
/// One seat in a room; State starts as PlayerState.empty.
/// </summary>
[System.Serializable]
public class RoomPlayerInfo
{
	public string Id;
	public string Name;
	public int CurrentBid;
	public int CurrentWin;
	public int Money;
	public PlayerState State = PlayerState.empty;
}
