// Stand-in for Unity's UnityEngine.Rendering.Volume (SRP Core): a scene component that carries a volume profile.
namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public bool isGlobal = true;
        public VolumeProfile sharedProfile;

        VolumeProfile instanceProfile;

        public VolumeProfile profile
        {
            get { return instanceProfile ?? sharedProfile; }
            set { instanceProfile = value; }
        }
    }
}
