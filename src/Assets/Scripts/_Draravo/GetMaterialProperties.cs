/*
 * Starts a coroutine from Start that waits two seconds and then calls GetProperties once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using TalteTix;

public class GetMaterialProperties : MonoBehaviour
{
    private Shader shader;
    private List<string> globalKeywordsEnabled;
    private List<string> globalKeywordsDisabled;
    private List<string> localKeywordsEnabled;
    private List<string> localKeywordsDisabled;
    private List<string> allKeywordsEnabled;
    private List<string> allKeywordsDisabled;

    private void Start()
    {
        StartCoroutine(WaitTimer());
    }

    private IEnumerator WaitTimer()
    {
        // WaitForSeconds counts scaled game time, so with Time.timeScale at zero this wait does
        // not finish.
        yield return new WaitForSeconds(2);
        GetProperties();
    }

    private void GetProperties()
    {
    }
}
