/*
 * Test of Unity's low-level NetworkTransport over websockets. Start opens a websocket host and
 * connects to url, and Update polls one network event per frame and logs text payloads.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Text;

public class UnityTransportLayer : MonoBehaviour
{
	public string url = "ws://eu.gameserver.example/v0/ws/YOUR_CLIENT_TOKEN";
	int hostId;
    void Start()
    {
        NetworkTransport.Init();

        var connectionConfig = new ConnectionConfig();

        var channelId = connectionConfig.AddChannel(QosType.Reliable);
        var testChId = connectionConfig.AddChannel(QosType.Unreliable);

        // The topology allows up to 10 connections on this host.
        HostTopology topology = new HostTopology(connectionConfig, 10);

        // The host listens on port 8888, and the outgoing connection below targets the same port.
        hostId = NetworkTransport.AddWebsocketHost(topology, 8888);

        byte error;
        int connectRes = NetworkTransport.Connect(hostId, url, 8888, 0, out error);
    }
    void Update()
    {
        int recHostId;
        int connectionId;
        int channelId;

        // A fresh 1024-byte buffer is made each frame; dataSize tells how many of its bytes hold
        // the message.
        byte[] recBuffer = new byte[1024];
        int bufferSize = 1024;
        int dataSize;
        byte error;
        NetworkEventType recData = NetworkTransport.Receive(out recHostId, out connectionId, out channelId, recBuffer, bufferSize, out dataSize, out error);
        // Events for other hosts are skipped. Only DataEvent acts: it decodes the received bytes
        // as UTF-8 and logs them.
        if(recHostId == hostId)
        switch (recData)
        {
            case NetworkEventType.ConnectEvent:
                break;

            case NetworkEventType.DataEvent:
                    string s = Encoding.UTF8.GetString(recBuffer, 0, dataSize);
                    Debug.Log(s);
                    break;

            case NetworkEventType.DisconnectEvent:
                break;

            case NetworkEventType.Nothing:
                break;

            case NetworkEventType.BroadcastEvent:
                break;
        }
    }
}
