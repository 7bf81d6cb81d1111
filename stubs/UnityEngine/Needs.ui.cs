// Stand-in for Unity's UnityEngine.RectOffset, needed by the uGUI layout groups' padding (core members the ui stand-ins need).
namespace UnityEngine
{
    public partial class RectOffset
    {
        public RectOffset() { }
        public int right { get; set; }
    }
}
