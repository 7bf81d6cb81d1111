/*
 * A DataTexture variant that records the given media player identifier as its SourceId.
 */
namespace TalteTix
{
    public class DataTextureMediaPlayer : DataTexture
    {
        public DataTextureMediaPlayer() : base()
        {

        }

        public DataTextureMediaPlayer(System.Guid mediaPlayerId)
        {
            SourceId = mediaPlayerId;
        }
    }
}
