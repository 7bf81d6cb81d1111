// Stand-in for BitSplash Chart And Graph's world-space charts (ChartAndGraph): keeps the camera set for their labels and
// the data source that labels their values.
using System;
using UnityEngine;

namespace ChartAndGraph
{
    public class WorldSpaceBarChart : MonoBehaviour
    {
        [NonSerialized] BarDataSource dataSource;

        public Camera TextCamera { get; set; }
        public BarDataSource DataSource => dataSource ??= new BarDataSource(transform);
    }

    public class WorldSpacePieChart : MonoBehaviour
    {
        [NonSerialized] PieDataSource dataSource;

        public Camera TextCamera { get; set; }
        public PieDataSource DataSource => dataSource ??= new PieDataSource(transform);
    }
}
