// Receives FreeD D1 camera-tracking packets on a UDP port of this machine and decodes position, angles, zoom and focus.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class FreeDReceiver
{
    public class TrackingData
    {
        //ANGLES IN FREED UNITS (1/32768 DEGREE), AS THE TRACKING RESPONSE CURVES EXPECT THEM
        public float Pan;
        public float Tilt;
        public float Roll;

        //POSITION IN METRES
        public float PositionX;
        public float PositionY;
        public float PositionZ;

        //LENS VALUES AS THE CAMERA SENDS THEM
        public float Zoom;
        public float Focus;
    }

    //PUBLIC FIELDS
    public byte CameraId { get; set; }
    public ConcurrentQueue<TrackingData> TrackingBuffer { get; private set; }
    public ConcurrentQueue<string> StatusBuffer { get; private set; }

    //PRIVATE FIELDS
    private const int packetLength = 29;
    private UdpClient udpClient;

    public FreeDReceiver(int port)
    {
        TrackingBuffer = new ConcurrentQueue<TrackingData>();
        StatusBuffer = new ConcurrentQueue<string>();

        udpClient = new UdpClient(port);
        new Thread(ReceivePackets) { IsBackground = true }.Start();
    }

    public void StopReceiver()
    {
        udpClient.Close();
    }

    private void ReceivePackets()
    {
        IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
        try
        {
            while (true)
            {
                byte[] packet = udpClient.Receive(ref remoteEndPoint);

                if (packet.Length < packetLength || packet[0] != 0xD1)
                {
                    StatusBuffer.Enqueue("Not a FreeD D1 packet");
                    continue;
                }

                //CHECKSUM: 0x40 MINUS THE SUM OF THE OTHER BYTES, MODULO 256
                int checksum = 0x40;
                for (int i = 0; i < packetLength - 1; i++)
                {
                    checksum -= packet[i];
                }
                if ((byte)checksum != packet[packetLength - 1])
                {
                    StatusBuffer.Enqueue("FreeD checksum error");
                    continue;
                }

                if (packet[1] != CameraId)
                {
                    continue;
                }

                TrackingBuffer.Enqueue(new TrackingData()
                {
                    Pan = ReadInt24(packet, 2, true),
                    Tilt = ReadInt24(packet, 5, true),
                    Roll = ReadInt24(packet, 8, true),
                    PositionX = ReadInt24(packet, 11, true) / 64000f,
                    PositionY = ReadInt24(packet, 14, true) / 64000f,
                    PositionZ = ReadInt24(packet, 17, true) / 64000f,
                    Zoom = ReadInt24(packet, 20, false),
                    Focus = ReadInt24(packet, 23, false)
                });
                StatusBuffer.Enqueue("Receiving camera " + packet[1]);
            }
        }
        catch (Exception)
        {
            //STOPRECEIVER CLOSES THE SOCKET
        }
    }

    //24-BIT BIG-ENDIAN VALUE
    private static int ReadInt24(byte[] packet, int offset, bool signed)
    {
        int value = packet[offset] << 16 | packet[offset + 1] << 8 | packet[offset + 2];
        return signed && value >= 0x800000 ? value - 0x1000000 : value;
    }
}
