/*
 * Room snapshot carried by each room event: players, status and betting totals.
 */
using System.Collections.Generic;

[System.Serializable]
public class RoomStateInfo
{
	public List<RoomPlayerInfo> Players;
	public string Status;
	public int RoundBidValue;
	public int RoundBank;
	public int GameBank;
	public int CurrentRound;
	public int RoundStarter;
	public int clientId;

	/// <summary>
	/// Builds a new room on every read, with six default seats.
	/// </summary>
	public static RoomStateInfo Empty
	{
		get
		{
			var emptyRoom = new RoomStateInfo ();
			emptyRoom.Players = new List<RoomPlayerInfo> ();
			for (int i = 0; i < 6; i++) {
				emptyRoom.Players.Add (new RoomPlayerInfo ());
			}
			return emptyRoom;
		}
	}
}
