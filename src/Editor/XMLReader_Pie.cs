// Fills the pie chart on its object with the values of an XML file: <Chart><Value category="...">12.5</Value>...</Chart>.
using System.Globalization;
using System.Xml;
using UnityEngine;
using ChartAndGraph;

public class XMLReader_Pie : MonoBehaviour
{
    public string xmlFilePath;

    /// <summary>
    /// Create and update both reload the whole file through LoadDataChart.
    /// </summary>
    public void CreateDataChart()
    {
        LoadDataChart();
    }

    public void UpdateDataChart()
    {
        LoadDataChart();
    }

    /// <summary>
    /// The file is read again on each call. All categories are set between StartBatch and EndBatch,
    /// so they arrive as one batch.
    /// </summary>
    void LoadDataChart()
    {
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.Load(xmlFilePath);

        WorldSpacePieChart chart = GetComponent<WorldSpacePieChart>();
        chart.DataSource.StartBatch();
        foreach (XmlElement value in xmlDocument.DocumentElement.GetElementsByTagName("Value"))
        {
            // Only the category attribute is read, since a pie chart has no groups. Values are
            // parsed with the invariant culture, so "12.5" reads the same under any locale.
            chart.DataSource.SetValue(value.GetAttribute("category"), double.Parse(value.InnerText, CultureInfo.InvariantCulture));
        }
        chart.DataSource.EndBatch();
    }
}
