/// <summary>
/// Purchase confirmation reply: updated player info and the confirmed product id.
/// </summary>
[System.Serializable]
public class ProductConfirmInfo
{
	public PlayerInfo PlayerInfo;
	public string ProductId;
}
