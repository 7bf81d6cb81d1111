/*
 * Caps rendering to a chosen frame rate by stalling the main thread at the end of each frame.
 * Initialize lifts Unity's target frame rate and starts a coroutine that runs for the component's
 * lifetime. While SetMode has enabled pacing (VideoStandard), each frame moves a deadline forward
 * by 1/framerate, sleeps until about 10 ms before it, then spins until it passes. The other modes
 * turn pacing off and either hand timing to vsync or leave it unbounded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using TalteTix;
using static TalteTix.DataApplication;

public class ForceRenderRate : MonoBehaviour
{
    private float framerate = 25.0f;
    private bool enable = false;


    float currentFrameTime;

    public void Initialize()
    {
        Application.targetFrameRate = 9999;
        currentFrameTime = Time.realtimeSinceStartup;
        StartCoroutine(WaitForNextFrame());
    }

    IEnumerator WaitForNextFrame()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();
            if (enable)
            {
                // The deadline is moved forward from its last value instead of from the current
                // time, so small overshoots do not add up over many frames.
                currentFrameTime += 1.0f / framerate;
                var t = Time.realtimeSinceStartup;
                // With framerate 25 the step is 0.04 s; if the deadline is 0.04 s away, the sleep
                // is 30 ms and the loop below spins for the last 10 ms.
                var sleepTime = currentFrameTime - t - 0.01f;
                if (sleepTime > 0)
                    Thread.Sleep((int)(sleepTime * 1000));
                // Busy-waiting covers the margin left after Thread.Sleep, whose wake-up time is
                // coarse, to hit the deadline closely.
                while (t < currentFrameTime)
                    t = Time.realtimeSinceStartup;
            }
        }
    }

    public void SetMode(FramerateMode framerateMode)
    {
        switch (framerateMode)
        {
            case FramerateMode.MainDisplay:
                QualitySettings.vSyncCount = 1;
                enable = false;
                break;
            case FramerateMode.VideoStandard:
                QualitySettings.vSyncCount = 0;
                enable = true;
                break;
            case FramerateMode.Max:
                QualitySettings.vSyncCount = 0;
                enable = false;
                break;
        }
    }

    public void SetFramerate(float framerate)
    {
        this.framerate = framerate;
    }
}
