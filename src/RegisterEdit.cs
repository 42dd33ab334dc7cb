/// <summary>
/// JSON body posted by Register, holding email, password and name.
/// </summary>
[System.Serializable]
public class RegisterEdit
{
	public string Email;
	public string Password;
	public string Name;
}
