using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace TalteTix.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void ArtDmxSentOverLoopbackReachesManagerArtNet()
        {
            using Program program = new Program().Start();
            ManagerArtNet artNet = program.Get<ManagerArtNet>();
            byte[] packet = Encoding.ASCII.GetBytes("Art-Net\0").Concat(new byte[] { 0x00, 0x50, 0, 14, 1, 0, 2, 0, 0, 3, 10, 20, 30 }).ToArray();

            using UdpClient sender = new UdpClient();
            sender.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, 6454));
            program.RunUntil(() => artNet.DMXData[2][0] == 10);

            Assert.Equal(new byte[] { 10, 20, 30 }, artNet.DMXData[2].Take(3));
        }

        [Fact]
        public void AFreeDPacketDecodesToTheValuesSent()
        {
            int port;
            using (UdpClient free = new UdpClient(0)) port = ((IPEndPoint)free.Client.LocalEndPoint).Port;
            FreeDReceiver receiver = new FreeDReceiver(port);
            try
            {
                byte[] packet = new byte[29];
                packet[0] = 0xD1;
                Put(packet, 2, -90 * 32768);    // pan -90°
                Put(packet, 5, 45 * 32768);     // tilt 45°
                Put(packet, 11, 64000);         // X 1 m
                Put(packet, 17, -128000);       // Z -2 m
                Put(packet, 20, 1234);          // zoom
                int sum = 0;
                for (int i = 0; i < 28; i++) sum += packet[i];
                packet[28] = (byte)(0x40 - sum);
                using UdpClient sender = new UdpClient();
                sender.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, port));

                FreeDReceiver.TrackingData data = null;
                for (int i = 0; i < 200 && !receiver.TrackingBuffer.TryDequeue(out data); i++) Thread.Sleep(10);
                Assert.NotNull(data);
                Assert.Equal((-90 * 32768, 45 * 32768, 1f, -2f, 1234f), (data.Pan, data.Tilt, data.PositionX, data.PositionZ, data.Zoom));
            }
            finally { receiver.StopReceiver(); }
        }

        static void Put(byte[] packet, int offset, int value)
        {
            packet[offset] = (byte)(value >> 16);
            packet[offset + 1] = (byte)(value >> 8);
            packet[offset + 2] = (byte)value;
        }
    }
}
