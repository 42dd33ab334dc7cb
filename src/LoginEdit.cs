/// <summary>
/// JSON body posted by LogIn, holding email and password.
/// </summary>
[System.Serializable]
public class LoginEdit
{
	public string Email;
	public string Password;
}
