/*
 * Logs a deserialization exception together with the JSON that failed; the three-argument overload
 * drops its message.
 */
using System;
using UnityEngine;

public class DefaultDeserializeErrorHandler : IDeserializeErrorHandler
{
	public void Handle (Exception e, string json)
	{
		Debug.Log (e);
		Debug.LogFormat ("Received JSON: {0}", json);
	}

	public void Handle (Exception e, string json, string message)
	{
		Handle (e, json);
	}
}
