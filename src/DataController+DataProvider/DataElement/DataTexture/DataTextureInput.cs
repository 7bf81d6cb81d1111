/*
 * A DataTexture whose SourceId comes from the given input identifier.
 */
namespace TalteTix
{
    public class DataTextureInput : DataTexture
    {
        public DataTextureInput() : base()
        {

        }

        public DataTextureInput(System.Guid inputId)
        {
            SourceId = inputId;
        }
    }
}
