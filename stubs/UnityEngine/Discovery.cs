// Stand-in for part of the Unity engine: UNet's NetworkDiscovery over UDP. A server sends its
// broadcastData about once a second; a listening client hears it on the main thread. On this
// machine the announcement goes to UNITY_BROADCAST_ADDRESS, else the loopback address: a setting,
// never a LAN or public address.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class NetworkDiscovery : MonoBehaviour
    {
        static readonly List<UdpClient> _sockets = new List<UdpClient>();
        public int broadcastPort = 47777;
        public int broadcastInterval = 1000;
        public string broadcastData = "HELLO";
        public bool useNetworkManager, showGUI;
        public bool running { get; private set; }
        public bool isServer { get; private set; }
        public bool isClient { get; private set; }
        UdpClient _socket;

        public bool Initialize() { return true; }

        public bool StartAsServer()
        {
            var socket = Open(new UdpClient());
            string address = Environment.GetEnvironmentVariable("UNITY_BROADCAST_ADDRESS") ?? "127.0.0.1";
            byte[] data = Encoding.UTF8.GetBytes(broadcastData);
            var target = new IPEndPoint(IPAddress.Parse(address), broadcastPort);
            new Thread(() =>
            {
                try
                {
                    while (true) { socket.Send(data, data.Length, target); Thread.Sleep(broadcastInterval); }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            running = isServer = true;
            return true;
        }

        public bool StartAsClient()
        {
            UdpClient socket;
            try
            {
                socket = new UdpClient();
                socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Client.Bind(new IPEndPoint(IPAddress.Any, broadcastPort));
            }
            catch (SocketException e) { Debug.LogError("Cannot listen for broadcasts: " + e.Message); return false; }
            Open(socket);
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        string data = Encoding.UTF8.GetString(socket.Receive(ref from));
                        string address = from.Address.ToString();
                        Engine.Post(() => { if (_socket == socket) OnReceivedBroadcast(address, data); });
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            running = isClient = true;
            return true;
        }

        UdpClient Open(UdpClient socket)
        {
            _socket = socket;
            lock (_sockets) _sockets.Add(socket);
            return socket;
        }

        public void StopBroadcast()
        {
            if (_socket != null) { lock (_sockets) _sockets.Remove(_socket); _socket.Close(); }
            _socket = null;
            running = isServer = isClient = false;
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }

        internal static void StopAll()
        {
            lock (_sockets) { foreach (var s in _sockets) s.Close(); _sockets.Clear(); }
        }
    }
}
