/*
 * A DataTexture variant that stores the supplied mixer identifier as SourceId.
 */
namespace TalteTix
{
    public class DataTextureMixer : DataTexture
    {
        public DataTextureMixer() : base()
        {

        }

        public DataTextureMixer(System.Guid mixerId)
        {
            SourceId = mixerId;
        }
    }
}
