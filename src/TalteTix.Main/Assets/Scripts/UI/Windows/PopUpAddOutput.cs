/*
 * Pop-up with three buttons. Each queues an AddOutput command for the mixer Id passed to
 * Initialize. The third button adds an AvProDeckLink output.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopUpAddOutput : ContextualMenu
{
    [SerializeField]
    private Button buttonAddOutputDisplay;
    [SerializeField]
    private Button buttonAddOutputNDI;
    [SerializeField]
    private Button buttonAddOutputDeckLink;

    public void Initialize(Guid mixerId)
    {
        base.Initialize();

        // Set after base.Initialize, so this name replaces any value the base assigns.
        WindowName = "AddOutput";

        buttonAddOutputDisplay.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddOutput(mixerId, typeof(TalteTix.DataOutputDisplay)));
        });
        buttonAddOutputNDI.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddOutput(mixerId, typeof(TalteTix.DataOutputNDI)));
        });
        buttonAddOutputDeckLink.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddOutput(mixerId, typeof(TalteTix.DataOutputAvProDeckLink)));
        });
    }
}
