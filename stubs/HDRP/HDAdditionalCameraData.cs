// Stand-in for HDRP's HDAdditionalCameraData: the HDRP settings kept beside a camera.
namespace UnityEngine.Rendering.HighDefinition
{
    public class HDAdditionalCameraData : MonoBehaviour
    {
        public enum ClearColorMode { Sky, Color, None }

        public ClearColorMode clearColorMode = ClearColorMode.Sky;
        public Color backgroundColorHDR = Color.black;
        public LayerMask volumeLayerMask = -1;
    }
}
