/*
 * Base for control panel source buttons. A click runs the item's command line, and every frame the
 * button is flagged as preview or program whenever any mixer currently uses SourceId in that role.
 */
using System;
using UnityEngine;

public abstract class ControlPanelSource : ControlPanelItem
{
    [SerializeField] ControlPanelButton controlPanelButton;

    public override void Initialize(ControlPanelWindow controlPanelWindow, Guid itemId)
    {
        base.Initialize(controlPanelWindow, itemId);
        
        controlPanelButton.Button.onClick.AddListener(() => {
            ManagerCommands.ProcessCommandLine(Item.GetCommandLine());
        });
    }

    /// <summary>
    /// The two flags are accumulated independently, so one source can show both.
    /// </summary>
    private void Update()
    {
        var isPreview = false;
        var isProgram = false;
        foreach (var mixer in ManagerMixers.Mixers)
        {
            isPreview |= (mixer.GetPreviewSourceId() == SourceId);
            isProgram |= (mixer.GetProgramSourceId() == SourceId);
        }

        controlPanelButton.SetPreview(isPreview);
        controlPanelButton.SetProgram(isProgram);
    }
}
