/*
 * Creates a world-space pie chart once on F3 and reloads its data on F5. Creation needs the mixer
 * camera in the scene. The prefab instance is copied under the "Pie" object, and the first
 * instance is destroyed at once. The copy then reads its data from an XML file, and later updates
 * find it by its doubled clone name.
 */
using UnityEngine;
using UnityEngine.UI;
using ChartAndGraph;
using TMPro;

public class ChartManagerPie : MonoBehaviour
{
    public GameObject Piecharts;
          private bool ChartPieMeshExist;

    void Start()
    {
        ChartPieMeshExist=false;
    }

    void Update()
    {
       if(Input.GetKeyDown(KeyCode.F3))
        {


          // The flag allows only one creation per run. When it is already set or the mixer camera
          // is missing, the key press just logs a message.
          if(!ChartPieMeshExist && GameObject.Find("Camera Mixer Mixer 1"))
           {
                ChartPieMeshExist=true;
              CreateChart();
           }
           else
           {
             Debug.Log("Add Mixer");
           }

        }
       if(Input.GetKeyDown(KeyCode.F5))
        {
            Updatechrat();
        }
    }
    public void CreateChart()
    {
        Instantiate(Piecharts, new Vector3(0, 0, 0), Quaternion.identity);
        GameObject mixer = GameObject.Find("ChartPieMesh(Clone)");
        WorldSpacePieChart chart = mixer.GetComponent<WorldSpacePieChart>();
        chart.enabled = true;
        chart.TextCamera = GameObject.Find("Camera Mixer Mixer 1").GetComponent<Camera>();

        GameObject chart2 = GameObject.Instantiate(mixer);
        var target = GameObject.Find("Pie");
        chart2.transform.position = target.transform.position;
        chart2.transform.localScale = target.transform.localScale;
        chart2.transform.parent = target.transform;
        chart2.transform.localPosition = new Vector3(0, 0, 0);
        DestroyImmediate(mixer);
        XMLReader_Pie xmlData = chart2.GetComponent<XMLReader_Pie>();
        xmlData.xmlFilePath = "file:///c:/TalteTixCharts/TalteTixPieChartData.xml";
        xmlData.CreateDataChart();
    }
    public void Updatechrat()
    {
         GameObject.Find("ChartPieMesh(Clone)(Clone)").GetComponent<XMLReader_Pie>().UpdateDataChart();

    }


}
