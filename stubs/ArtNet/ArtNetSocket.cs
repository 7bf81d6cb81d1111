// Stand-in for the ArtNet library's ArtNet.Sockets.ArtNetSocket: a UDP socket on the Art-Net port that raises NewPacket for each packet received.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ArtNet.Packets;

namespace ArtNet.Sockets
{
    public class NewPacketEventArgs<T> : EventArgs
    {
        public T Packet { get; private set; }

        public NewPacketEventArgs(T packet)
        {
            Packet = packet;
        }
    }

    public class ArtNetSocket : Socket
    {
        public const int Port = 6454;

        public event EventHandler<NewPacketEventArgs<ArtNetPacket>> NewPacket;

        public ArtNetSocket() : base(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)
        {
        }

        // Binds the Art-Net port on the given local address and receives on a background thread until the socket is closed.
        public void Open(IPAddress localIp, IPAddress localSubnetMask)
        {
            // localSubnetMask goes unused here; the library keeps it to work out its broadcast
            // address.
            SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            Bind(new IPEndPoint(localIp, Port));

            new Thread(Receive) { IsBackground = true, Name = "ArtNetSocket" }.Start();
        }

        private void Receive()
        {
            byte[] buffer = new byte[1500];
            EndPoint remote = new IPEndPoint(IPAddress.Any, 0);

            while (true)
            {
                int length;
                try
                {
                    length = ReceiveFrom(buffer, ref remote);
                }
                catch (Exception exception) when (exception is SocketException || exception is ObjectDisposedException)
                {
                    return;
                }

                ArtNetPacket packet = ArtNetPacket.Create(buffer, length);

                if (packet != null)
                    NewPacket?.Invoke(this, new NewPacketEventArgs<ArtNetPacket>(packet));
            }
        }
    }
}
