/*
 * Reply to login and registration; RESTToken is saved for later calls.
 */
using UnityEngine;

[System.Serializable]
public class LoginResponseInfo
{
	public string Response;
	public string RESTToken;
}
