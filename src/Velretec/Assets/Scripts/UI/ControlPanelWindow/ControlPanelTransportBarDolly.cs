/*
 * Connects five transport toggles to the dolly commands for the item's source id. Each toggle
 * sends its command only when it turns on. This item only sends commands and reads no playback
 * state back from the dolly.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlPanelTransportBarDolly : ControlPanelItem
{
    [SerializeField] private Toggle togglePlay;
    [SerializeField] private Toggle togglePause;
    [SerializeField] private Toggle toggleNext;
    [SerializeField] private Toggle togglePrevious;
    [SerializeField] private Toggle toggleStop;

    public override void Initialize(ControlPanelWindow controlPanelWindow, System.Guid itemId)
    {
        base.Initialize(controlPanelWindow, itemId);
        TalteTix.DataControlPanelItem dataControlPanelItem = Item;

        togglePlay.onValueChanged.AddListener((value) =>
        {
            // The value check ignores the off transition, so switching away from a toggle sends no
            // command.
            if (value == true)
            {
                ManagerCommands.DollyPlay(SourceId);
            }
        });
        togglePause.onValueChanged.AddListener((value) =>
        {
            if (value == true)
            {
                ManagerCommands.DollyPause(SourceId);
            }
        });
        toggleNext.onValueChanged.AddListener((value) =>
        {
            if (value == true)
            {
                ManagerCommands.DollyNext(SourceId);
            }
        });
        togglePrevious.onValueChanged.AddListener((value) =>
        {
            if (value == true)
            {
                ManagerCommands.DollyPrevious(SourceId);
            }
        });
        toggleStop.onValueChanged.AddListener((value) =>
        {
            if (value == true)
            {
                ManagerCommands.DollyStop(SourceId);
            }
        });
    }

    public override void Close()
    {
        base.Close();
    }
}
