/*
 * Client side of the game server: REST calls for login, registration, email confirmation, player
 * info, free chips and purchase checks, plus a websocket loop for a game room. Each REST method
 * builds a WWWRequest, registers its success and error callbacks, then starts its Send coroutine,
 * so results arrive later through those callbacks. The REST token persists in PlayerPrefs and is
 * appended to most URLs. EnterRoom chains a player info refresh, the room request and
 * TalkToServerCycle. The Send...Command methods write plain text commands to the socket that this
 * loop opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class ServerConnect : Singleton<ServerConnect>
{
	const float connectionLostTimeOut = 12f;
	/// <summary>
	/// Reads and writes PlayerPrefs on every access, so the token survives restarts. An empty
	/// string means no token, and that is also what LogOut stores.
	/// </summary>
	string restToken { 
		get 
		{ 
			return PlayerPrefs.GetString ("RestToken", string.Empty);
		}
		set
		{ 
			PlayerPrefs.SetString ("RestToken", value);
		} 
	}
	public bool PlayerHasToken { get { return !string.IsNullOrEmpty (restToken);} }

	/// <summary>
	/// Created by TalkToServerCycle and set back to null when that loop exits by itself; the
	/// Send...Command methods write to it.
	/// </summary>
	WebSocket roomSocket;
	string roomUrl;
	/// <summary>
	/// Time.time at the start of the cycle or at the last received message.
	/// </summary>
	float lastTimeConnect;
	string roomReply;
	/// <summary>
	/// Error that ended the last TalkToServerCycle; empty while no error has been recorded.
	/// </summary>
	string talkToServerCycleError = string.Empty;

	/// <summary>
	/// Replaced as a whole by UpdatePlayerInfo, RequestFreeChips and ConfirmProductPurchase; null
	/// until one of them succeeds.
	/// </summary>
	public PlayerInfo CurrentPlayerInfo { get; private set; }

	/// <summary>
	/// Posts the credentials as JSON. A parsed reply saves its RESTToken for later calls. A 401
	/// reports WrongPass, and any other HTTP failure or unparsable body reports ServerError.
	/// </summary>
	public void LogIn (string login, string pass, Action OnSuccess, Action<LogInFailReason> OnFail)
	{
		var edit = new LoginEdit {
			Email = login,
			Password = pass
		};
		var www = WWWRequest.Make (ApiURLs.LogIn);
		www.SetHeaders (new KeyValuePair<string, string> ("Content-type", "application/json"));
		www.SetJsonPostData (edit);
		www.DeserializeOnReceive<LoginResponseInfo> (
			response => {
				restToken = response.RESTToken;
				OnSuccess ();
			},
			(e, m) => {
				Debug.LogErrorFormat ("[API] Decerialization error. \n" + m);
				OnFail (LogInFailReason.ServerError);
			});
		www.OnRequestErrorRaw (
			badResult => {
				Debug.LogFormat ("[API] WWW request error({0}) \nError{1}:\n{1}", badResult.url, badResult.error);
				// The status code is taken from the headers of the failed response.
				var errorCode = WWWRequest.ResolveHttpStatusCode (badResult.responseHeaders);
				if (errorCode == 401) {
					OnFail (LogInFailReason.WrongPass);
				} else {
					OnFail (LogInFailReason.ServerError);
				}
			});
		StartCoroutine (www.Send ());
	}

	public void LogOut ()
	{
		restToken = string.Empty;
	}

	/// <summary>
	/// Fetches player info with the token in the URL path and stores it in CurrentPlayerInfo. A 401
	/// or 403 reports WrongToken and anything else reports ServerError. EnterRoom relies on this
	/// split to choose between asking for login and retrying.
	/// </summary>
	public void UpdatePlayerInfo (Action OnSucess, Action<LogInFailReason> OnFail)
	{
		var www = WWWRequest.Make (ApiURLs.GetPlayerInfo + restToken);
		www.OnRequestErrorRaw (
			badResult => {
				Debug.LogFormat ("[API] WWW request error({0}) \nError:\n{1}", ApiURLs.GetPlayerInfo, badResult.text);
				var errorCode = WWWRequest.ResolveHttpStatusCode (badResult.responseHeaders);
				if (errorCode == 403 || errorCode == 401) {
					OnFail (LogInFailReason.WrongToken);
				} else {
					OnFail (LogInFailReason.ServerError);
				}
			});
		www.DeserializeOnReceive<PlayerInfo> (
			info => {
				CurrentPlayerInfo = info;
				OnSucess ();
			},
			(e, m) => {
				Debug.LogErrorFormat ("[API] Decerialization error. \n" + m);
				OnFail (LogInFailReason.ServerError);
			});
		StartCoroutine (www.Send ());
	}

	/// <summary>
	/// Same flow as LogIn, but against the register endpoint; it also saves the returned token, and
	/// a 409 maps to EmailExists.
	/// </summary>
	public void Register (string email, string password, string name, Action OnSuccess, Action<LogInFailReason> OnFail)
	{
		var edit = new RegisterEdit {
			Email = email,
			Password = password,
			Name = name
		};
		var www = WWWRequest.Make (ApiURLs.Register);
		www.SetHeaders (new KeyValuePair<string, string> ("Content-type", "application/json"));
		www.SetJsonPostData (edit);
		www.DeserializeOnReceive<LoginResponseInfo> (
			response => {
				restToken = response.RESTToken;
				OnSuccess ();
			},
			(e, m) => {
				Debug.LogErrorFormat ("[API] Decerialization error. \n" + m);
				OnFail (LogInFailReason.ServerError);
			});
		www.OnRequestErrorRaw (
			badResult => {
				Debug.LogFormat ("[API] WWW request error({0}) \nError{1}:\n{1}", badResult.url, badResult.error);
				var errorCode = WWWRequest.ResolveHttpStatusCode (badResult.responseHeaders);
				if (errorCode == 409) {
					OnFail (LogInFailReason.EmailExists);
				} else {
					OnFail (LogInFailReason.ServerError);
				}
			});
		StartCoroutine (www.Send ());
	}

	/// <summary>
	/// Needs a token from an earlier LogIn or Register, because the token is appended to the URL.
	/// Any reply counts as success and its body is not parsed. A 403 maps to WrongPass and other
	/// failures to ServerError.
	/// </summary>
	public void ConfirmEmail (string secretCode, Action OnSuccess, Action<LogInFailReason> OnFail)
	{
		var edit = new ConfirmEdit {
			SecretCode = secretCode
		};
		var www = WWWRequest.Make (ApiURLs.ConfirmAuth + restToken);
		www.SetHeaders (new KeyValuePair<string, string> ("Content-type", "application/json"));
		www.SetJsonPostData (edit);
		www.OnRawRecieve (
			result => OnSuccess ()
		);
		www.OnRequestErrorRaw (
			badResult => {
				Debug.LogFormat ("[API] WWW request error({0}) \nError{1}:\n{1}", ApiURLs.ConfirmAuth, badResult.error);
				var errorCode = WWWRequest.ResolveHttpStatusCode (badResult.responseHeaders);
				if (errorCode == 403) {
					OnFail (LogInFailReason.WrongPass);
				} else {
					OnFail (LogInFailReason.ServerError);
				}
			});
		StartCoroutine (www.Send ());
	}

	/// <summary>
	/// No callbacks: the request is sent, and failures are only logged.
	/// </summary>
	public void ResendCode ()
	{
		var www = WWWRequest.Make (ApiURLs.ResendConfirm + restToken);
		www.OnRequestErrorRaw (
			badResult => Debug.LogFormat ("[API] WWW request error({0}) \nError:\n{1}", ApiURLs.ResendConfirm, badResult.error)
		);
		StartCoroutine (www.Send ());
	}

	/// <summary>
	/// Success replaces CurrentPlayerInfo with the returned info. OnFail gets either the request's
	/// error text or the deserialization message, not a LogInFailReason.
	/// </summary>
	public void RequestFreeChips (Action OnSuccess, Action<string> OnFail)
	{
		var www = WWWRequest.Make (ApiURLs.ClaimChips + restToken);
		www.OnRequestErrorRaw (
			badResult => {
				Debug.LogFormat ("WWW request error({0}) \nError:\n{1}", ApiURLs.ClaimChips, badResult.text);
				var errorCode = WWWRequest.ResolveHttpStatusCode (badResult.responseHeaders);
				OnFail (badResult.error);
			});
		www.DeserializeOnReceive<PlayerInfo> (
			info => {
				CurrentPlayerInfo = info;
				OnSuccess ();
			},
			(e, m) => {
				Debug.LogErrorFormat ("Decerialization error. \n" + m);
				OnFail (m);
			});
		StartCoroutine (www.Send ());
	}

	/// <summary>
	/// Sends a store receipt through the Google purchase endpoint. Success updates
	/// CurrentPlayerInfo and passes back the product id that the server returned.
	/// </summary>
	public void ConfirmProductPurchase (string productID, string reciept, Action<string> OnSuccess, Action<string> OnFail)
	{
		// With no token it returns at once, and neither callback runs.
		if (string.IsNullOrEmpty (restToken))
			return;
		var edit = new ProductConfirmEdit {
			ProductID = productID,
			Reciept = reciept
		};
		var www = WWWRequest.Make (ApiURLs.BuyGoogleProduct + restToken);
		www.SetHeaders (new KeyValuePair<string, string> ("Content-type", "application/json"));
		www.SetJsonPostData (edit);
		www.DeserializeOnReceive<ProductConfirmInfo> (
			response => {
				// A body that parses to null is reported as a failure.
				if (response != null) {
					CurrentPlayerInfo = response.PlayerInfo;
					OnSuccess (response.ProductId);
				} else
					OnFail ("Response is null");
			},
			(e, m) => {
				Debug.LogErrorFormat ("Decerialization error. \n" + m);
				OnFail (m);
			});
		www.OnRequestErrorRaw (
			badResult => {
				Debug.LogFormat ("WWW request error({0}) \nError:\n{1}", ApiURLs.BuyGoogleProduct, badResult.error);
				OnFail (badResult.error);
			});
		StartCoroutine (www.Send ());
	}

	/// <summary>
	/// Joins a room in order: token check, player info refresh, room request, then the websocket
	/// loop. Settings reach UpdateRoomSettings before the loop starts, so they are in place before
	/// the first room event arrives.
	/// </summary>
	public void EnterRoom (Action<RoomEventInfo> UpdateRoomFUnc, Action<RoomSettingsInfo> UpdateRoomSettings, Action OnConnectionEstablished, Action<string> OnConnectionLost, Action OnNeedToLogIn)
	{
		if (string.IsNullOrEmpty (restToken)) {
			OnNeedToLogIn ();
			return;
		}
		UpdatePlayerInfo (
			OnSucess: () => {
				var www = WWWRequest.Make (ApiURLs.EnterRoom + restToken);

				www.DeserializeOnReceive<EnterRoomResponseInfo> (
					enterResponse => {
						roomUrl = enterResponse.Server;
						// An empty or missing server address sends the user to login, and so does
						// an unparsable reply.
						if (!string.IsNullOrEmpty (roomUrl)) {
							UpdateRoomSettings (enterResponse.Settings);
							StartCoroutine (TalkToServerCycle (roomUrl, UpdateRoomFUnc, OnConnectionEstablished, OnConnectionLost));
						} else {
							OnNeedToLogIn ();
						}
					},
					(e, m) => {
						OnNeedToLogIn ();
					});

				// Only logs the raw body; parsing happens in the handler above.
				www.OnRawRecieve (
					result => {
						Debug.Log (result.text);
					});
				StartCoroutine (www.Send ());
			},
			OnFail: reason => {
				// A rejected token needs a fresh login. Any other failure reruns the whole
				// EnterRoom after one second, with no limit on the number of attempts.
				if (reason == LogInFailReason.WrongToken) {
					OnNeedToLogIn ();
				} else {
					StartCoroutine (RetryAfter (1f, () => EnterRoom (UpdateRoomFUnc, UpdateRoomSettings, OnConnectionEstablished, OnConnectionLost, OnNeedToLogIn)));
				}
			}
		);
	}

	/// <summary>
	/// WaitForSeconds counts scaled game time, so the delay stretches with Time.timeScale.
	/// </summary>
	IEnumerator RetryAfter (float seconds, Action retry)
	{
		yield return new WaitForSeconds (seconds);
		retry ();
	}

	/// <summary>
	/// Sends leave first, while the socket is still open. StopAllCoroutines then ends
	/// TalkToServerCycle along with any pending retry or request on this object, so
	/// OnConnectionLost is not called when leaving this way.
	/// </summary>
	public void LeaveRoom ()
	{
		SendLeaveCommand ();
		StopAllCoroutines ();
		if (roomSocket != null) {
			roomSocket.Close ();
		}
	}

	/// <summary>
	/// Plain text replacement of every null with 0, applied to each room message before it is
	/// deserialized.
	/// </summary>
	string FixJson (string src)
	{
		return src.Replace ("null", "0");
	}

	/// <summary>
	/// Polls the room socket once per frame until a socket error or an exception, passing each
	/// parsed RoomEventInfo to UpdateRoomFUnc. OnConnectionEstablished fires on the first message,
	/// not when the connection opens. On exit it closes and drops the socket, then reports any
	/// recorded error through OnConnectionLost.
	/// </summary>
	public IEnumerator TalkToServerCycle (string url, Action<RoomEventInfo> UpdateRoomFUnc, Action OnConnectionEstablished, Action<string> OnConnectionLost)
	{
		talkToServerCycleError = string.Empty;
		lastTimeConnect = Time.time;

		roomSocket = new WebSocket (new System.Uri (url));
		Debug.Log ("[ServerConnect] Connecting to websocket: " + url);
		var socketCoroutine = roomSocket.Connect ();
		// The loop starts only after the connect coroutine has finished.
		yield return StartCoroutine (socketCoroutine);

		bool firstMessageRecieved = false;
		while (true) {
			if (roomSocket.error != null) {
				talkToServerCycleError = roomSocket.error;
				break;
			}

			RoomEventInfo serverMessage = null;

			try {
				roomReply = roomSocket.RecvString ();
				// A null reply means no message this frame.
				if (roomReply != null) {
					if (!firstMessageRecieved) {
						OnConnectionEstablished ();
						firstMessageRecieved = true;
					}
					lastTimeConnect = Time.time;
					Debug.LogFormat ("[ServerConnect] Received (t={0}: {1}", Time.time, roomReply);
					roomReply = FixJson (roomReply);
					// Exceptions here, deserialization failures included, are caught below and end
					// the loop just as socket errors do.
					serverMessage = JsonConvert.DeserializeObject<RoomEventInfo> (roomReply);
				}
			} catch (Exception e) {
				talkToServerCycleError = e.Message;
				break;
			}

			if (serverMessage != null) {
				UpdateRoomFUnc (serverMessage);
			}

			// One RecvString per frame, so at most one message is handled per frame.
			yield return null;
		}
		roomSocket.Close ();
		StopCoroutine (socketCoroutine);
		roomSocket = null;

		// Only a recorded error triggers OnConnectionLost.
		if (!string.IsNullOrEmpty (talkToServerCycleError)) {
			OnConnectionLost (talkToServerCycleError);
		}
	}

	/// <summary>
	/// The command senders write plain words such as check, pass or raise 50. A live room socket is
	/// required, because roomSocket is used here without the null check that SendLeaveCommand has.
	/// </summary>
	public void SendCheckCommand ()
	{
		Debug.Log ("[ServerConnect] Send CHECK command.");
		roomSocket.SendString ("check");
	}

	public void SendRiseCommand (int riseAmount)
	{
		Debug.LogFormat ("[ServerConnect] Send RAISE {0} command.", riseAmount);
		roomSocket.SendString ("raise " + riseAmount);
	}

	public void SendPassCommand ()
	{
		Debug.Log ("[ServerConnect] Send PASS command.");
		roomSocket.SendString ("pass");
	}

	public void SendAllInCommand ()
	{
		Debug.Log ("[ServerConnect] Send ALLIN command.");
		roomSocket.SendString ("allin");
	}

	/// <summary>
	/// Does nothing when no socket exists, which lets LeaveRoom call it at any time.
	/// </summary>
	public void SendLeaveCommand ()
	{
		if (roomSocket != null) {
			Debug.Log ("[ServerConnect] Send LEAVE command.");
			roomSocket.SendString ("leave");
		}
	}

	/// <summary>
	/// Closes any open room socket when this object is destroyed.
	/// </summary>
	void OnDestroy ()
	{
		base.OnDestroy ();
		if (roomSocket != null) {
			roomSocket.Close ();
		}
	}
}
