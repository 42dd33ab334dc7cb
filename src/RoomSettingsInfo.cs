/// <summary>
/// Room rules sent with the room request: blinds, player counts and timing values. They reach
/// UpdateRoomSettings before the socket loop starts.
/// </summary>
[System.Serializable]
public class RoomSettingsInfo
{
	public int SmallBlind;
	public int BigBlind; 
	public int PlayersInRoomForGameStart; 
	public int MaxPlayersInRoom; 
	public float WaitForPlayerDecision;
	public float WaitForPlayerReconnect;
	public float TimeoutsToKick;
	public float WaitAfterPlayersAgreed;
	public float WaitAfterBankCollected;
	public float WaitAfterLoadingGun;
	public float WaitAfterGetReady;
	public float WaitAfterShotResult;
	public float WaitAfterGameFinish;
}
