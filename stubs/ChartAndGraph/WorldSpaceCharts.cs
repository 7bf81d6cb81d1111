// Stand-in for BitSplash Chart And Graph's world-space charts (ChartAndGraph): keeps the camera set for their labels.
using UnityEngine;

namespace ChartAndGraph
{
    public class WorldSpaceBarChart : MonoBehaviour
    {
        public Camera TextCamera { get; set; }
    }

    public class WorldSpacePieChart : MonoBehaviour
    {
        public Camera TextCamera { get; set; }
    }
}
