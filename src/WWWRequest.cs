using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;

public class WWWRequest
{
	static readonly IDeserializeErrorHandler deserializeErrorHandler = new DefaultDeserializeErrorHandler ();

	string url;
	byte[] postData;
	readonly Dictionary<string, string> headers = new Dictionary<string, string> ();
	Action<WWW> onReceive;
	Action<WWW> onError;

	public static WWWRequest Make (string url)
	{
		return new WWWRequest { url = url };
	}

	public void SetHeaders (params KeyValuePair<string, string>[] pairs)
	{
		foreach (var pair in pairs)
			headers [pair.Key] = pair.Value;
	}

	public void SetJsonPostData (object data)
	{
		postData = Encoding.UTF8.GetBytes (JsonConvert.SerializeObject (data));
	}

	public void DeserializeOnReceive<T> (Action<T> OnSuccess, Action<Exception, string> OnFail)
	{
		// On a parse failure the raw text goes to the shared handler and OnFail gets the exception
		// message; OnSuccess is skipped.
		onReceive += www => {
			T result;
			try {
				result = JsonConvert.DeserializeObject<T> (www.text);
			} catch (Exception e) {
				deserializeErrorHandler.Handle (e, www.text);
				OnFail (e, e.Message);
				return;
			}
			OnSuccess (result);
		};
	}

	public void OnRequestErrorRaw (Action<WWW> OnError)
	{
		onError += OnError;
	}

	public void OnRawRecieve (Action<WWW> OnRecieve)
	{
		onReceive += OnRecieve;
	}

	public IEnumerator Send ()
	{
		var www = postData == null ? new WWW (url) : new WWW (url, postData, headers);
		yield return www;
		if (!string.IsNullOrEmpty (www.error)) {
			if (onError != null)
				onError (www);
		} else if (onReceive != null) {
			onReceive (www);
		}
	}

	public static int ResolveHttpStatusCode (Dictionary<string, string> responseHeaders)
	{
		string status;
		int code;
		if (responseHeaders == null || !responseHeaders.TryGetValue ("STATUS", out status))
			return 0;
		var parts = status.Split (' ');
		// For "HTTP/1.1 402 Payment Required" the second part gives 402; a missing STATUS key or a
		// part that is not a number gives 0.
		return parts.Length > 1 && int.TryParse (parts [1], out code) ? code : 0;
	}
}
