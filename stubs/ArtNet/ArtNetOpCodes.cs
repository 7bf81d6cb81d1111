// Stand-in for the ArtNet library's ArtNet.Enums.ArtNetOpCodes: the Art-Net OpCodes the project reads.
namespace ArtNet.Enums
{
    public enum ArtNetOpCodes
    {
        Dmx = 0x5000,
    }
}
