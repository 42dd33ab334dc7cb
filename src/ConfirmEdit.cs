/// <summary>
/// JSON body for ConfirmEmail, holding the secret code.
/// </summary>
[System.Serializable]
public class ConfirmEdit
{
	public string SecretCode;
}
