/*
 * A pop-up menu with one button per kind of input: NDI, DeckLink, AvPro DeckLink and WDM. A click
 * queues an AddInput command that carries the data type of the input to create. The menu does not
 * create the input itself. The listeners are attached in Initialize, so the buttons do nothing
 * until it has run; SourcesWindow calls it right after instantiating the prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpAddInput : ContextualMenu
{
    [SerializeField]
    private Button buttonAddInputNDI;
    [SerializeField]
    private Button buttonAddInputDeckLink;
    [SerializeField]
    private Button buttonAddInputAvProDeckLink;
    [SerializeField]
    private Button buttonAddInputWDM;

    public override void Initialize()
    {
        base.Initialize();

        WindowName = "AddInput";

        // Each lambda passes a type, not an instance, so the command decides how the input is
        // built. This menu has no reference to the new input afterwards.
        buttonAddInputNDI.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddInput(typeof(TalteTix.DataInputNDI)));
        });
        buttonAddInputDeckLink.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddInput(typeof(TalteTix.DataInputDeckLink)));
        });
        buttonAddInputAvProDeckLink.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddInput(typeof(TalteTix.DataInputAvProDeckLink)));
        });
        buttonAddInputWDM.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddInput(typeof(TalteTix.DataInputWDM)));
        });
    }
}
