/// <summary>
/// JSON body for ConfirmProductPurchase, holding the product id and store receipt.
/// </summary>
[System.Serializable]
public class ProductConfirmEdit
{
	public string ProductID;
	public string Reciept;
}
