// Replacement for the client's outside WebSocket class, written from its callers over the BCL's ClientWebSocket.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public class WebSocket
{
	readonly Uri url;
	readonly ClientWebSocket socket = new ClientWebSocket ();
	readonly ConcurrentQueue<string> messages = new ConcurrentQueue<string> ();
	public string error;

	public WebSocket (Uri url)
	{
		this.url = url;
	}

	public IEnumerator Connect ()
	{
		Task.Run (Receive);
		while (error == null && socket.State < WebSocketState.Open)
			yield return 0;
	}

	async Task Receive ()
	{
		try {
			await socket.ConnectAsync (url, CancellationToken.None);
			var buffer = new byte[4096];
			var message = new MemoryStream ();
			while (true) {
				var result = await socket.ReceiveAsync (new ArraySegment<byte> (buffer), CancellationToken.None);
				if (result.MessageType == WebSocketMessageType.Close)
					throw new WebSocketException ("Closed: " + result.CloseStatus);
				message.Write (buffer, 0, result.Count);
				if (result.EndOfMessage) {
					messages.Enqueue (Encoding.UTF8.GetString (message.ToArray ()));
					message.SetLength (0);
				}
			}
		} catch (Exception e) {
			error = e.Message;
		}
	}

	void Wait (Func<Task> action)
	{
		try {
			action ().Wait ();
		} catch (Exception e) {
			error = e.GetBaseException ().Message;
		}
	}

	public void SendString (string text)
	{
		Wait (() => socket.SendAsync (new ArraySegment<byte> (Encoding.UTF8.GetBytes (text)), WebSocketMessageType.Text, true, CancellationToken.None));
	}

	public string RecvString ()
	{
		string message;
		return messages.TryDequeue (out message) ? message : null;
	}

	public void Close ()
	{
		Wait (() => socket.CloseOutputAsync (WebSocketCloseStatus.NormalClosure, null, CancellationToken.None));
	}
}
