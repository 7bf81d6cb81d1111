/*
 * Builds, refreshes and hides a world-space bar chart from the keyboard: F4 creates it once, F5
 * reloads its data and F6 hides it. Creation spawns the prefab, copies that instance under the
 * "Bar" object and destroys the first one, so later lookups find the chart by its doubled clone
 * name.
 */
using UnityEngine;
using UnityEngine.UI;
using ChartAndGraph;
using TMPro;

public class ChartManager : MonoBehaviour
{
    public GameObject barcharts;
    void Update()
    {
       if(Input.GetKeyDown(KeyCode.F4))
        {
            // Unity adds a second "(Clone)" to a copy of a clone, so this looks for the chart
            // CreateChart leaves behind.
            if(!GameObject.Find("ChartBarMesh(Clone)(Clone)"))
            {
              CreateChart();
            }

        }
       if(Input.GetKeyDown(KeyCode.F5))
        {
            Updatechrat();
        }
       if(Input.GetKeyDown(KeyCode.F6))
        {
            Remove();
        }
    }
    public void CreateChart()
    {
        Instantiate(barcharts, new Vector3(0, 0, 0), Quaternion.identity);
        GameObject mixer = GameObject.Find("ChartBarMesh(Clone)");
        WorldSpaceBarChart chart = mixer.GetComponent<WorldSpaceBarChart>();
        chart.enabled = true;
        chart.TextCamera = GameObject.Find("Camera Mixer Mixer 1").GetComponent<Camera>();

        GameObject chart2 = GameObject.Instantiate(mixer);
        var target = GameObject.Find("Bar");
        chart2.transform.position = target.transform.position;
        chart2.transform.localScale = target.transform.localScale;
        chart2.transform.parent = target.transform;
        // Parenting keeps the world position, so this later offset decides the final spot, two
        // units down in Bar's local space.
        chart2.transform.localPosition = new Vector3(0, -2, 0);
        DestroyImmediate(mixer);
        XMLReader xmlData = chart2.GetComponent<XMLReader>();
        xmlData.xmlFilePath = "file:///c:/TalteTixCharts/TalteTixBarChartData.xml";
        xmlData.CreateDataChart();
    }
    public void Updatechrat()
    {
         GameObject.Find("ChartBarMesh(Clone)(Clone)").GetComponent<XMLReader>().UpdateDataChart();



    }
      public void Remove()
    {
         GameObject.Find("ChartBarMesh(Clone)(Clone)").GetComponent<XMLReader>().HideChart();



    }

}
