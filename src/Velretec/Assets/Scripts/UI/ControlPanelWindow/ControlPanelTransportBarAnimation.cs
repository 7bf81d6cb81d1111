/*
 * Sends animation commands for the item's source from five transport toggles and, for an imported
 * animation, shows its playing state on the play and stop toggles. Initialize wires the listeners.
 * UpdateSource looks up the animation data for SourceId; when it carries an imported Animation, it
 * stores it and hides the next and pause toggles. Update then reads that Animation every frame, so
 * the toggles follow playback that was started or stopped elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlPanelTransportBarAnimation : ControlPanelItem
{
    [SerializeField] private Toggle togglePlay;
    [SerializeField] private Toggle togglePause;
    [SerializeField] private Toggle toggleNext;
    [SerializeField] private Toggle togglePrevious;
    [SerializeField] private Toggle toggleStop;
    /// <summary>
    /// Set only by UpdateSource, when the source has an imported animation; while it is null,
    /// Update leaves the toggles alone.
    /// </summary>
    private Animation importedAnimation;

    public override void Initialize(ControlPanelWindow controlPanelWindow, System.Guid itemId)
    {
        base.Initialize(controlPanelWindow, itemId);
        TalteTix.DataControlPanelItem dataControlPanelItem = Item;
        togglePlay.onValueChanged.AddListener((value) =>
        {
            // Only a switch to on sends a command; turning a toggle off does nothing.
            if (value == true)
            {
                ManagerCommands.AnimationPlay(SourceId, false);
            }
        });
        togglePause.onValueChanged.AddListener((value) =>
        {
            if (value == true)
            {
                ManagerCommands.AnimationPause(SourceId);
            }
        });
        toggleNext.onValueChanged.AddListener((value) =>
        {
            if (value == true)
            {
                ManagerCommands.AnimationNext(SourceId);
            }
        });
        togglePrevious.onValueChanged.AddListener((value) =>
        {
            if (value == true)
            {
                ManagerCommands.AnimationPrevious(SourceId);
            }
        });
        toggleStop.onValueChanged.AddListener((value) =>
        {
            if (value == true)
            {
                ManagerCommands.AnimationStop(SourceId);
            }
        });
    }

    public override void UpdateSource()
    {
        base.UpdateSource();
        TalteTix.DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(SourceId);
        if (dataAnimation != null)
        {
            if (dataAnimation.ImportedAnimation != null)
            {
                importedAnimation = dataAnimation.ImportedAnimation;

                toggleNext.gameObject.SetActive(false);
                togglePause.gameObject.SetActive(false);
            }
        }
    }

    private void Update()
    {
        if (importedAnimation != null)
        {
            // SetIsOnWithoutNotify keeps the listeners above from firing, so syncing the display
            // never sends play or stop commands again.
            togglePlay.SetIsOnWithoutNotify(importedAnimation.isPlaying);
            toggleStop.SetIsOnWithoutNotify(!importedAnimation.isPlaying);
        }
    }

    public override void Close()
    {
        base.Close();
    }
}
