// Stand-in for Unity's low-level transport: only what UnityTransportLayer calls, over the WebSocket replacement.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
	public enum QosType { Reliable, Unreliable }

	public enum NetworkEventType { DataEvent, ConnectEvent, DisconnectEvent, Nothing, BroadcastEvent }

	public class ConnectionConfig
	{
		public byte AddChannel (QosType type)
		{
			return 0;
		}
	}

	public class HostTopology
	{
		public HostTopology (ConnectionConfig config, int maxConnections)
		{
		}
	}

	public static class NetworkTransport
	{
		class Connection
		{
			public int host;
			public WebSocket socket;
			public IEnumerator connecting;
			public bool closed;
		}

		static readonly List<Connection> connections = new List<Connection> ();
		static int hosts;

		/// <summary>
		/// Empty here; Unity's Init sets up the transport before hosts are added.
		/// </summary>
		public static void Init ()
		{
		}

		public static int AddWebsocketHost (HostTopology topology, int port)
		{
			return ++hosts;
		}

		public static int Connect (int hostId, string address, int port, int exceptionConnectionId, out byte error)
		{
			// Always 0 here, unlike Unity, which sets it when the call itself fails; a failure
			// here shows up later as a DisconnectEvent from Receive.
			error = 0;
			var socket = new WebSocket (new UriBuilder (address) { Port = port }.Uri);
			connections.Add (new Connection { host = hostId, socket = socket, connecting = socket.Connect () });
			return connections.Count;
		}

		public static NetworkEventType Receive (out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			hostId = connectionId = channelId = receivedSize = error = 0;
			foreach (var connection in connections) {
				hostId = connection.host;
				if (connection.closed || connection.connecting != null && connection.connecting.MoveNext ())
					continue;
				var socket = connection.socket;
				if (connection.connecting != null) {
					connection.connecting = null;
					if (socket.error == null)
						return NetworkEventType.ConnectEvent;
				}
				var message = socket.RecvString ();
				if (message != null) {
					var bytes = Encoding.UTF8.GetBytes (message);
					receivedSize = Math.Min (bytes.Length, bufferSize);
					Array.Copy (bytes, buffer, receivedSize);
					return NetworkEventType.DataEvent;
				}
				if (socket.error != null) {
					connection.closed = true;
					return NetworkEventType.DisconnectEvent;
				}
			}
			return NetworkEventType.Nothing;
		}
	}
}
