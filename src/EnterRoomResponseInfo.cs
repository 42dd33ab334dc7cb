/// <summary>
/// Room request reply: websocket address for TalkToServerCycle, plus room settings.
/// </summary>
[System.Serializable]
public class EnterRoomResponseInfo
{
	public string Server;
	public RoomSettingsInfo Settings;
}
