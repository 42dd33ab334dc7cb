/// <summary>
/// Player record exchanged as JSON fields under their exact names.
/// </summary>
[System.Serializable]
public class PlayerInfo
{
	public string Id;
	public string Name;
	public int Money;
}
