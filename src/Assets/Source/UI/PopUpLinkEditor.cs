/*
 * Shows a popup for choosing how one property of a data item is linked (none, Art-Net or MIDI) and
 * for editing that link's settings. The dropdown issues add, change or delete link commands
 * through ManagerCommands rather than editing the link itself, and the editor is rebuilt whenever
 * ManagerLinks reports a link list change. Initialize wires all of this and Close removes the
 * subscription.
 */
using System;
using TalteTix;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PopUpLinkEditor : ContextualMenu
{
    [SerializeField] TMP_Dropdown dropdownLinkType;
    [SerializeField] ParametersEditorBuilder parametersEditorBuilder;

    [HideInInspector] public Guid DataItemId;
    [HideInInspector] public string PropertyName;

    public void Initialize(Guid dataItemId, string propertyName)
    {
        base.Initialize();

        parametersEditorBuilder.Initialize();

        DataItemId = dataItemId;
        PropertyName = propertyName;

        // Index order must match the options built in UpdateDropdownLinkType: 0 is no link, 1 is a
        // DMX link shown as Art-Net, 2 is MIDI.
        dropdownLinkType.onValueChanged.AddListener(value =>
        {
            // The current link is looked up on each change, so the choice between adding and
            // changing a link reflects the state at that moment.
            DataLink dataLink = ManagerLinks.GetDataLink(DataItemId, PropertyName);

            switch (value)
            {
                // Choosing none when no link exists issues no command.
                case 0:

                    if (dataLink != null)
                    {
                        ManagerCommands.AddCommand(new ManagerCommands.DeleteLink(dataLink.Id));
                    }

                    break;
                case 1:

                    if(dataLink == null)
                    {
                        ManagerCommands.AddCommand(new ManagerCommands.AddLink(dataItemId, propertyName, typeof(DataLinkDMX)));
                    }
                    else
                    {
                        ManagerCommands.AddCommand(new ManagerCommands.ChangeLink(dataItemId, propertyName, typeof(DataLinkDMX)));
                    }

                    break;
                case 2:

                    if (dataLink == null)
                    {
                        ManagerCommands.AddCommand(new ManagerCommands.AddLink(dataItemId, propertyName, typeof(DataLinkMIDI)));
                    }
                    else
                    {
                        ManagerCommands.AddCommand(new ManagerCommands.ChangeLink(dataItemId, propertyName, typeof(DataLinkMIDI)));
                    }

                    break;
            }
        });

        // Builds once now; later rebuilds come from OnLinkListChanged.
        BuildEditor();

        ManagerLinks.LinkListChanged += OnLinkListChanged;
    }


    void BuildEditor()
    {
        // Old editors are closed first because this runs again on every link list change.
        parametersEditorBuilder.CloseEditors();

        UpdateDropdownLinkType();

        DataLink dataLink = ManagerLinks.GetDataLink(DataItemId, PropertyName);

        if (dataLink != null)
        {
            foreach (var param in dataLink.Settings)
            {
                // In-progress edits are ignored; only committed values become SetLinkSetting
                // commands for the current link's Id.
                parametersEditorBuilder.BuildParameterEditor(param, (dataParameterResult) =>
                {
                },
                (dataParameterResult) =>
                {
                    ManagerCommands.AddCommand(new ManagerCommands.SetLinkSetting(dataLink.Id, dataParameterResult));
                }, DataItemId);
            }

            DataParameter dataParameterProperty = ManagerLinks.GetProperty(DataItemId, PropertyName);

            if (dataParameterProperty != null)
            {
                // For example 1 gives "1 channel" and 3 gives "3 channels".
                parametersEditorBuilder.AddInfos(new DataParameterString(dataParameterProperty.NumberOfChannels.ToString() + " channel" + ((dataParameterProperty.NumberOfChannels > 1)? "s" : "")));
            }
        }

        RebuildContentLayout();
    }

    void UpdateDropdownLinkType()
    {
        DataLink dataLink = ManagerLinks.GetDataLink(DataItemId, PropertyName);

        dropdownLinkType.options.Clear();

        dropdownLinkType.options.Add(new TMP_Dropdown.OptionData("None"));
        dropdownLinkType.options.Add(new TMP_Dropdown.OptionData("Art-Net"));
        dropdownLinkType.options.Add(new TMP_Dropdown.OptionData("MIDI"));

        if (dataLink == null)
        {
            // SetValueWithoutNotify keeps the listener from issuing link commands while the
            // dropdown is synced to the current link.
            dropdownLinkType.SetValueWithoutNotify(0);
        }
        else if(dataLink.GetType() == typeof(DataLinkDMX))
        {
            dropdownLinkType.SetValueWithoutNotify(1);
        }
        else if(dataLink.GetType() == typeof(DataLinkMIDI))
        {
            dropdownLinkType.SetValueWithoutNotify(2);
        }

        dropdownLinkType.RefreshShownValue();
    }

    void OnLinkListChanged(object obj, EventArgs args)
    {
        BuildEditor();
    }

    public override void Close()
    {
        // Unsubscribing before closing stops a later link change from rebuilding a closed popup.
        ManagerLinks.LinkListChanged -= OnLinkListChanged;

        parametersEditorBuilder.CloseEditors();

        base.Close();
    }
}
