/*
 * Provides a contextual popup menu whose buttons each queue a command to add one kind of control
 * panel item. Initialize attaches one listener per button. Each listener hands
 * ManagerCommands.AddCommand an AddControlPanelItem command built only from the data type to
 * create, such as a virtual camera source, a macro trigger, a media player transport bar or a
 * group. No item is built here. Close adds nothing to the base menu's closing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlPanelAddItemPopUp : ContextualMenu
{
    [SerializeField]
    private Button buttonAddSourceVirtualCamera;

    [SerializeField]
    private Button buttonAddSourceMediaPlayer;

    [SerializeField]
    private Button buttonAddSourceInput;

    [SerializeField]
    private Button buttonAddSourceMixer;

    [SerializeField]
    private Button buttonAddMixerController;

    [SerializeField]
    private Button buttonAddTriggerAnimation;

    [SerializeField]
    private Button buttonAddTriggerMediaPlayer;

    [SerializeField]
    private Button buttonAddTriggerMacro;

    [SerializeField]
    private Button buttonAddTransportBarAnimation;

    [SerializeField]
    private Button buttonAddTransportBarMediaPlayer;

    [SerializeField]
    private Button buttonAddGroup;

    /// <summary>
    /// Call once per instance: AddListener appends, so a second call would leave two listeners on
    /// each button and one click would queue two commands.
    /// </summary>
    public override void Initialize()
    {
        // The base menu is set up before any listener is attached.
        base.Initialize();
        buttonAddSourceVirtualCamera.onClick.AddListener(()=> 
        {
            // The command gets the item's data type rather than an instance, so which object is
            // created and how is up to AddControlPanelItem.
            ManagerCommands.AddCommand(new ManagerCommands.AddControlPanelItem(typeof(TalteTix.DataControlPanelSourceVirtualCamera)));
        });

        buttonAddSourceMediaPlayer.onClick.AddListener(() => 
        { 
            ManagerCommands.AddCommand(new ManagerCommands.AddControlPanelItem(typeof(TalteTix.DataControlPanelSourceMediaPlayer)));
        });

        buttonAddSourceInput.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddControlPanelItem(typeof(TalteTix.DataControlPanelSourceInput)));
        });

        buttonAddSourceMixer.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddControlPanelItem(typeof(TalteTix.DataControlPanelSourceMixer)));
        });

        buttonAddMixerController.onClick.AddListener(() =>
        {
            // This button maps to the mixer item type itself, not to the mixer source type used by
            // the button above it.
            ManagerCommands.AddCommand(new ManagerCommands.AddControlPanelItem(typeof(TalteTix.DataControlPanelMixer)));
        });

        buttonAddTriggerAnimation.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddControlPanelItem(typeof(TalteTix.DataControlPanelTriggerAnimation)));
        });

        buttonAddTriggerMediaPlayer.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddControlPanelItem(typeof(TalteTix.DataControlPanelTriggerMediaPlayer)));
        });

        buttonAddTriggerMacro.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddControlPanelItem(typeof(TalteTix.DataControlPanelTriggerMacro)));
        });

        buttonAddTransportBarAnimation.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddControlPanelItem(typeof(TalteTix.DataControlPanelTransportBarAnimation)));
        });

        buttonAddTransportBarMediaPlayer.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddControlPanelItem(typeof(TalteTix.DataControlPanelTransportBarMediaPlayer)));
        });

        buttonAddGroup.onClick.AddListener(() =>
        {
            // Groups are added through the same command path as every other item, so they become
            // containers only once their own view is created.
            ManagerCommands.AddCommand(new ManagerCommands.AddControlPanelItem(typeof(TalteTix.DataControlPanelGroup)));
        });
    }

    public override void Close()
    {
        base.Close();
    }
}
