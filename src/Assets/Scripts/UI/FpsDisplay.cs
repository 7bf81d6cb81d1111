/*
 * Shows a smoothed frame time and frame rate and colors the text by comparing that rate with the
 * framerate of the project's video standard. Initialize finds the application manager, reads the
 * target rate and subscribes to changes of the video standard setting so the target is read again;
 * OnDestroy removes that subscription.
 */
using TMPro;
using UnityEngine;
using TalteTix;

public class FpsDisplay : MonoBehaviour
{
    //Zone 6 - Afficher la valeur du FPS
    [SerializeField] private TMP_Text textDisplayFps;
    [SerializeField] private float deltaTime;
    private ManagerApplication ManagerApplication;
    private float projectFps;
    public void Initialize()
    {
        ManagerApplication = FindObjectOfType<ManagerApplication>();
        UpdateProjectFps();
        ManagerApplication.DataApplication.GetSettingVideoStandard().ValueChanged += OnVideoStandardValueChanged;
    }
    private void UpdateProjectFps()
    {
        projectFps = ManagerApplication.DataApplication.GetVideoStandard().Framerate;
    }

    void OnVideoStandardValueChanged(object obj, System.EventArgs args)
    {
        UpdateProjectFps();
    }

    void Update()
    {
        // Exponential moving average: each frame moves the estimate 10% toward the new frame time,
        // so a spike is smoothed. For example, an average of 0.020 s and a 0.030 s frame give
        // 0.021 s.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        float ms = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        textDisplayFps.SetText(string.Format("{0:0.0} ms ({1:0.} fps)", ms, fps));
        // With a 60 fps target, below 54 shows red and 60 or more shows green. Between those
        // values the previous color stays. Before Initialize, projectFps is 0, so the text goes
        // green.
        if (fps < (projectFps - projectFps * 0.1f))
        {
            textDisplayFps.faceColor = Color.red;
        }
        else if (fps >= projectFps)
        {
            textDisplayFps.faceColor = Color.green;
        }
    }

    void OnDestroy()
    {
        ManagerApplication.DataApplication.GetSettingVideoStandard().ValueChanged -= OnVideoStandardValueChanged;
    }

}
