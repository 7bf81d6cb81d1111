// Stand-in for Chart And Graph's chart data sources (ChartAndGraph): keeps the values set on a chart and reports them back.
using System.Collections.Generic;

namespace ChartAndGraph
{
    public class BarDataSource
    {
        readonly Dictionary<(string, string), double> values = new Dictionary<(string, string), double>();

        public void StartBatch() { }
        public void EndBatch() { }
        public void SetValue(string category, string group, double amount) { values[(category, group)] = amount; }
    }

    public class PieDataSource
    {
        readonly Dictionary<string, double> values = new Dictionary<string, double>();

        public void StartBatch() { }
        public void EndBatch() { }
        public void SetValue(string category, double amount) { values[category] = amount; }
    }
}
