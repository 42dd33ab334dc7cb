/*
 * Connects to the websocket at url and logs each received string, checking once per frame. On the
 * first socket error it logs the error, stops and closes the socket.
 */
using UnityEngine;
using System.Collections;

public class EchoTest : MonoBehaviour
{
	public string url = "wss://echo.websocket.org";

    // Use this for initialization
    IEnumerator Start()
    {
        WebSocket w = new WebSocket(new System.Uri(url));
        yield return StartCoroutine(w.Connect());

		while (true)
		{
			string reply = w.RecvString();
			if (reply != null)
			{
				Debug.Log ("Received: "+reply);
			}
			if (w.error != null)
			{
				Debug.LogError ("Error: "+w.error);
				break;
			}
			yield return 0;
		}
        w.Close();
    }
}
