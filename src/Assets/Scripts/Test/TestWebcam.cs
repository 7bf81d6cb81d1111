using UnityEngine;

public class TestWebcam : MonoBehaviour
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        WebCamTexture wct = new WebCamTexture();
        wct.deviceName = "Cam Link 4K";
        Debug.Log(wct.deviceName);
        wct.Play();
        GetComponent<Renderer>().material.mainTexture = wct;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
