// Stand-in for the ArtNet library's ArtNet.Packets.ArtNetPacket and ArtNetDmxPacket: Art-Net packets decoded from UDP datagrams.
using System;
using System.Text;
using ArtNet.Enums;

namespace ArtNet.Packets
{
    public class ArtNetPacket
    {
        public const string Id = "Art-Net\0";

        public ArtNetOpCodes OpCode { get; protected set; }

        // Header: ID (8 bytes) then the OpCode, low byte first. Returns null for anything that is not Art-Net.
        public static ArtNetPacket Create(byte[] data, int length)
        {
            if (length < 10 || Encoding.ASCII.GetString(data, 0, 8) != Id)
                return null;

            ArtNetOpCodes opCode = (ArtNetOpCodes)(data[8] | (data[9] << 8));

            if (opCode == ArtNetOpCodes.Dmx)
                return length >= 18 ? new ArtNetDmxPacket(data, length) : null;

            return new ArtNetPacket { OpCode = opCode };
        }
    }

    public class ArtNetDmxPacket : ArtNetPacket
    {
        public short Universe { get; private set; }
        public byte[] DmxData { get; private set; } = new byte[512];

        // ArtDmx: ProtVer (hi, lo), Sequence, Physical, SubUni, Net, Length (hi, lo), then Length bytes of DMX data (the rest of the 512 slots stay 0).
        public ArtNetDmxPacket(byte[] data, int length)
        {
            OpCode = ArtNetOpCodes.Dmx;
            Universe = (short)(((data[15] & 0x7F) << 8) | data[14]);
            int dataLength = Math.Min((data[16] << 8) | data[17], Math.Min(length - 18, DmxData.Length));
            Array.Copy(data, 18, DmxData, 0, dataLength);
        }
    }
}
