/*
 * Window showing progress through a named list of steps, each optionally holding named substeps.
 * Callers set steps, substeps, the current step and completion fractions by name, and each change
 * calls UpdateUi to redraw the current step's name with a completed/total count and a slider, plus
 * the same for the current substep. A step or substep counts as done only when PercentageCompleted
 * equals exactly 1. Update closes the window once no step has a value other than 1.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProgressionBox : Window
{
    [SerializeField] private TMP_Text textStep;
    [SerializeField] private TMP_Text textSubStep;
    [SerializeField] private Slider sliderSteps;
    [SerializeField] private Slider sliderSubStep;

    /// <summary>
    /// Progress node where PercentageCompleted is a fraction with 1 meaning done; it starts at 0.
    /// ShowPercentageCompleted defaults to false, so sliders show the completed-count ratio unless
    /// a caller sets it.
    /// </summary>
    public class ProgressionStep
    {
        public string Name { get; set; }
        public bool ShowPercentageCompleted { get; set; }
        public float PercentageCompleted { get; set; }    
        public List<ProgressionStep> SubSteps { get; set; }

        public ProgressionStep(string name)
        {
            Name = name;
            SubSteps = new List<ProgressionStep>();
        }
    }

    List<ProgressionStep> progressionSteps;
    ProgressionStep currentProgressionStep;
    ProgressionStep currentProgressionSubStep;

    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback callback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, callback, fullScreenTargetNumber);

        progressionSteps = new List<ProgressionStep>();
    }

    /// <summary>
    /// Replaces all steps; currentProgressionStep and currentProgressionSubStep are not reset here.
    /// </summary>
    public void SetSteps(List<string> steps)
    {
        progressionSteps.Clear();

        foreach(var step in steps)
        {
            progressionSteps.Add(new ProgressionStep(step));
        }

        UpdateUi();
    }

    /// <summary>
    /// Appends rather than replaces, so calling twice duplicates names, and later name lookups pick
    /// the first match.
    /// </summary>
    public void SetSubSteps(string stepName, List<string> subSteps)
    {
        var progressionStep = progressionSteps.Find(progressStep => progressStep.Name == stepName);

        if(progressionStep != null)
        {
            foreach (var step in subSteps)
            {
                progressionStep.SubSteps.Add(new ProgressionStep(step));
            }

            UpdateUi();
        }
    }

    /// <summary>
    /// The step is switched only when found by name. A substep is switched only when found; with a
    /// null substep name the previous substep stays current.
    /// </summary>
    public void SetCurrentProgressionStep(string stepName, string subStepName = null)
    {
        var progressionStep = progressionSteps.Find(progressStep => progressStep.Name == stepName);

        if(progressionStep != null)
        {
            currentProgressionStep = progressionStep;

            if (subStepName != null)
            {
                var subStep = progressionStep.SubSteps.Find(progressSubStep => progressSubStep.Name == subStepName);

                if(subStep != null)
                {
                    currentProgressionSubStep = subStep;
                    UpdateUi();
                }
                else
                {
                    Debug.Log("Progression substep not found");
                }
            }


            UpdateUi();
        }
        else
        {
            Debug.Log("Progression step not found " + stepName + " - " + subStepName);
        }
    }

    /// <summary>
    /// The default of 1 marks the step complete, which counts toward the step total and toward
    /// auto-closing.
    /// </summary>
    public void SetStepPercentageCompleted(string stepName, float percentage = 1f)
    {
        var progressionStep = progressionSteps.Find(progressStep => progressStep.Name == stepName);

        if (progressionStep != null)
        {
            progressionStep.PercentageCompleted = percentage;
            UpdateUi();
        }
        else
        {
            Debug.Log("Progression step not found " + stepName);
        }
    }

    /// <summary>
    /// The UI is refreshed even when the substep name is not found.
    /// </summary>
    public void SetSubStepPercentageCompleted(string stepName, string subStepName, float percentage = 1f)
    {
        var progressionStep = progressionSteps.Find(progressStep => progressStep.Name == stepName);

        if (progressionStep != null)
        {
            var subStep = progressionStep.SubSteps.Find(progressSubStep => progressSubStep.Name == subStepName);

            if(subStep != null)
            {
                subStep.PercentageCompleted = percentage;
            }
            else
            {
                Debug.Log("Progression substep not found");
            }

            UpdateUi();
        }
        else
        {
            Debug.Log("Progression step not found");
        }
    }

    /// <summary>
    /// Marks the current substep done, then advances to the next one by index. Example: with three
    /// substeps at index 1, it completes index 1 and moves to index 2; at index 2 the substep stays
    /// current. The parent step's own fraction is not changed, and the refresh runs before the
    /// advance.
    /// </summary>
    public void SubStepCompleted()
    {
        if(currentProgressionStep != null && currentProgressionSubStep != null)
        {
            SetSubStepPercentageCompleted(currentProgressionStep.Name, currentProgressionSubStep.Name, 1);
            var index = currentProgressionStep.SubSteps.FindIndex(subStep => subStep.Name == currentProgressionSubStep.Name);

            if(index < currentProgressionStep.SubSteps.Count - 1)
            {
                currentProgressionSubStep = currentProgressionStep.SubSteps[index + 1];
            }
        }
    }

    private void UpdateUi()
    {
        // Nothing is drawn until a current step has been chosen.
        if(currentProgressionStep != null && sliderSteps != null && textSubStep != null)
        {
            var stepCompleted = progressionSteps.FindAll(progressionStep => progressionStep.PercentageCompleted == 1);
            // Example: four steps with one at exactly 1 gives 1/4 = 0.25 and the text "Name
            // (1/4)".
            var value = (float)(stepCompleted?.Count ?? 0) / progressionSteps.Count;

            textStep.SetText(currentProgressionStep.Name + " (" + (stepCompleted?.Count ?? 0) + "/" + progressionSteps.Count + ")");

            // When set, the slider shows the step's own fraction instead of the completed-count
            // ratio.
            if (currentProgressionStep.ShowPercentageCompleted)
            {
                sliderSteps.SetValueWithoutNotify(currentProgressionStep.PercentageCompleted);
            }
            else
            {
                sliderSteps.SetValueWithoutNotify(value);
            }

            // The substep row is hidden when the step has no substeps or no substep is current.
            if (currentProgressionStep.SubSteps.Count > 0 &&  currentProgressionSubStep != null)
            {
                textSubStep.gameObject.SetActive(true);
                sliderSubStep.gameObject.SetActive(true);

                var subStepCompleted = currentProgressionStep.SubSteps.FindAll(progressionStep => progressionStep.PercentageCompleted == 1);
                // Same ratio as for steps, e.g. two of five substeps at 1 gives 0.4.
                var valueSubStep = (float)(subStepCompleted?.Count ?? 0) / currentProgressionStep.SubSteps.Count;
                textSubStep.SetText(currentProgressionSubStep.Name + " (" + (subStepCompleted?.Count ?? 0) + "/" + currentProgressionStep.SubSteps.Count + ")");

                if (currentProgressionSubStep.ShowPercentageCompleted)
                {
                    sliderSubStep.SetValueWithoutNotify(currentProgressionSubStep.PercentageCompleted);
                }
                else
                {
                    sliderSubStep.SetValueWithoutNotify(valueSubStep);
                }
            }
            else
            {
                textSubStep.gameObject.SetActive(false);
                sliderSubStep.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Exact equality means 0.999 keeps the window open. An empty step list also passes this check,
    /// so the window closes on the next frame unless steps have been set.
    /// </summary>
    private void Update()
    {
        var findings = progressionSteps.FindAll(progressionStep => progressionStep.PercentageCompleted != 1);

        if (findings.Count == 0)
        {
            Close();
        }
    }

    public override void Close()
    {
        base.Close();
    }
}
