/// <summary>
/// Failure reasons for account calls; a wrong confirm code also gives WrongPass.
/// </summary>
public enum LogInFailReason
{
	ServerError,
	WrongPass,
	WrongToken,
	EmailExists
}
