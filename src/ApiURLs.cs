/*
 * Builds full REST endpoint URLs by putting a base URL in front of each fixed path.
 */
using UnityEngine;

public class ApiURLs
{
	const string apiUrl = "https://eu.gameserver.example:8889/v0";
	const string logIn = "/auth/";
	const string register = "/register/";
	const string getPlayerInfo = "/getMyInfo/";
	const string confirmAuth = "/auth/confirmAuth/";
	const string resendConfirm = "/resendCode/";
	const string enterRoom = "/enterRoom/";
	const string claimChips = "/claimChips/";
	const string buyGoogle = "/GoogleBuy/";
	const string buyApple = "/AppleBuy/";
	public static string LogIn{get{return GetApiURL(logIn);}}
	public static string Register{get{return GetApiURL(register);}}
	public static string GetPlayerInfo{get{return GetApiURL(getPlayerInfo);}}
	public static string ConfirmAuth{get{return GetApiURL(confirmAuth);}}
	public static string ResendConfirm{get{return GetApiURL(resendConfirm);}}
	public static string EnterRoom{get{return GetApiURL(enterRoom);} }
	public static string ClaimChips {get{return GetApiURL(claimChips);} }
	public static string BuyGoogleProduct { get{return GetApiURL(buyGoogle);} }
	public static string BuyAppleProduct { get{return GetApiURL(buyApple);} }
	/// <summary>
	/// Reads the base from the PlayerPrefs key ApiUrl on every call and falls back to the built-in
	/// constant. An override therefore takes effect on the next property read. Callers append the
	/// REST token after the path's trailing slash.
	/// </summary>
	static string GetApiURL (string endpointUrl)
	{
		return PlayerPrefs.GetString ("ApiUrl", apiUrl) + endpointUrl;
	}
}
