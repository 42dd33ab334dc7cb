// Stand-in for Unity's low-level transport (UnityEngine.Networking), not the engine's: only what UnityTransportLayer calls.
namespace UnityEngine.Networking
{
	public enum QosType { Reliable, Unreliable }

	public enum NetworkEventType { DataEvent, ConnectEvent, DisconnectEvent, Nothing, BroadcastEvent }

	public class ConnectionConfig
	{
		byte channels;

		public byte AddChannel (QosType type)
		{
			return channels++;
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
		public static void Init ()
		{
		}

		public static int AddWebsocketHost (HostTopology topology, int port)
		{
			return 0;
		}

		public static int Connect (int hostId, string address, int port, int exceptionConnectionId, out byte error)
		{
			error = 0;
			return 0;
		}

		public static NetworkEventType Receive (out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			hostId = connectionId = channelId = receivedSize = error = 0;
			return NetworkEventType.Nothing;
		}
	}
}
