// Fills the bar chart on its object with the values of an XML file: <Chart><Value category="..." group="...">12.5</Value>...</Chart>.
using System.Globalization;
using System.Xml;
using UnityEngine;
using ChartAndGraph;

public class XMLReader : MonoBehaviour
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
    /// Deactivates the whole object, so the chart and this component stop together.
    /// </summary>
    public void HideChart()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The file is read again on each call. The values go in between StartBatch and EndBatch, so
    /// the chart takes them as one batch.
    /// </summary>
    void LoadDataChart()
    {
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.Load(xmlFilePath);

        WorldSpaceBarChart chart = GetComponent<WorldSpaceBarChart>();
        chart.DataSource.StartBatch();
        // GetElementsByTagName finds Value elements at any depth under the root, in document
        // order.
        foreach (XmlElement value in xmlDocument.DocumentElement.GetElementsByTagName("Value"))
        {
            // Values are parsed with the invariant culture, so "12.5" reads as twelve and a half
            // under any system locale.
            chart.DataSource.SetValue(value.GetAttribute("category"), value.GetAttribute("group"), double.Parse(value.InnerText, CultureInfo.InvariantCulture));
        }
        chart.DataSource.EndBatch();
    }
}
