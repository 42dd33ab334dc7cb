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

	public static RoomStateInfo Empty
	{
		get
		{
			var emtpyRoom = new RoomStateInfo ();
			emtpyRoom.Players = new List<RoomPlayerInfo> ();
			for (int i = 0; i < 6; i++) {
				emtpyRoom.Players.Add (new RoomPlayerInfo ());
			}
			return emtpyRoom;
		}
	}
}
