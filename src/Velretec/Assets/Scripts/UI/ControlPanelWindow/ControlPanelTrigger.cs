/// <summary>
/// Button item that, on click, reads its item's command line at that moment and passes it to the
/// command processor.
/// </summary>
public class ControlPanelTrigger : ControlPanelItem
{
    [UnityEngine.SerializeField] private ControlPanelButton controlPanelButton;

    public override void Initialize(ControlPanelWindow controlPanelWindow, System.Guid itemId)
    {
        base.Initialize(controlPanelWindow, itemId);

        controlPanelButton.Button.onClick.AddListener(() =>
        {
            ManagerCommands.ProcessCommandLine(Item.GetCommandLine());
        });
    }
}
