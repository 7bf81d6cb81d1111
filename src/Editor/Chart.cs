/*
 * Keeps a world-space label in step with a model's vertical scale: when the Y scale changes, it
 * rewrites the number, raises the canvas above the model and copies the cube's color. Start needs
 * a camera tagged EditorCamera.
 */
using UnityEngine;
using UnityEngine.UI;
using ChartAndGraph;
using TMPro;

public class Chart : MonoBehaviour
{
    public TMP_Text chart1;

    public Canvas chartcanvas;

    public GameObject Cube;
public Transform Chart1Model;
public float chartvalue;
private Text text;
        public RectTransform rectTransform;
    public TMP_Dropdown option;    


    void Start()
    {
        Camera EditorCamera = GameObject.FindWithTag("EditorCamera").GetComponent<Camera>();
        chartcanvas.worldCamera = EditorCamera;


    }
 void Update()
{
 
 // chartvalue caches the last Y scale, so the label is only rebuilt on frames where it changes.
 if(chartvalue!=Chart1Model.transform.localScale.y){
      // For scale 0.37: option 0 gives "4", option 1 "0.4", option 2 "0.37".
      if(option.value==0){
    chart1.text=(Chart1Model.transform.localScale.y*10f).ToString("0");
     }
    if(option.value==1){
    chart1.text=Chart1Model.transform.localScale.y.ToString("0.0");
    }
     if(option.value==2){
    chart1.text=Chart1Model.transform.localScale.y.ToString("0.00");
    }
     chartvalue=Chart1Model.transform.localScale.y;
        rectTransform = chartcanvas.GetComponent<RectTransform>();
        // Sits half a unit above the scale value, e.g. 0.87 for 0.37.
        rectTransform.localPosition = new Vector3(0f, chartvalue + 0.5f, 0f);
     chart1.color=Cube.GetComponent<Renderer>().material.color;
 }

 
 }

}
