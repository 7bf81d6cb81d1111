/*
 * A DataTexture variant whose constructor argument, a virtual camera identifier, becomes its
 * SourceId.
 */
namespace TalteTix
{
    public class DataTextureVirtualCamera : DataTexture
    {
        public DataTextureVirtualCamera() : base()
        {

        }

        public DataTextureVirtualCamera(System.Guid virtualCameraId)
        {
            SourceId = virtualCameraId;
        }
    }
}
