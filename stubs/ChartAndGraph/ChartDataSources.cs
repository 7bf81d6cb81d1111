// Stand-in for Chart And Graph's chart data sources (ChartAndGraph): each value set on a chart is kept on the chart's label
// for its category (and group), a child of the chart that holds the value as its text; nothing is drawn.
using System.Globalization;
using TMPro;
using UnityEngine;

namespace ChartAndGraph
{
    public class BarDataSource
    {
        readonly Transform chart;

        internal BarDataSource(Transform chart) { this.chart = chart; }

        public void StartBatch() { }
        public void EndBatch() { }
        public void SetValue(string category, string group, double amount) { ChartLabels.Set(chart, category + " " + group, amount); }
    }

    public class PieDataSource
    {
        readonly Transform chart;

        internal PieDataSource(Transform chart) { this.chart = chart; }

        public void StartBatch() { }
        public void EndBatch() { }
        public void SetValue(string category, double amount) { ChartLabels.Set(chart, category, amount); }
    }

    static class ChartLabels
    {
        internal static void Set(Transform chart, string name, double amount)
        {
            Transform label = chart.Find(name);
            if (label == null)
            {
                label = new GameObject(name, typeof(RectTransform)).transform;
                label.SetParent(chart, false);
                label.gameObject.AddComponent<TextMeshProUGUI>();
            }
            label.GetComponent<TMP_Text>().text = amount.ToString(CultureInfo.InvariantCulture);
        }
    }
}
