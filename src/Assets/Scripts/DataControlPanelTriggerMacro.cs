/*
 * Keeps an ordered list of string-parameter commands for a macro trigger and raises
 * CommandListChanged after adds, restores, deletes and successful updates so listeners can
 * refresh. Initialize adjusts the inherited settings after the base setup: source id and auto-name
 * are hidden from the editor, auto-name is forced off, and the name is shown. Commands are matched
 * by Id, and GetCommand returns null when no command has that Id.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace TalteTix
{
    public class DataControlPanelTriggerMacro : DataControlPanelTrigger
    {
        public static string PrefabName = "ControlPanelTriggerMacro";

        public List<DataParameterString> Commands;
        public event EventHandler CommandListChanged;

        public DataControlPanelTriggerMacro() : base()
        {
            Commands = new List<DataParameterString>();
        }

        public override void Initialize()
        {
            base.Initialize();

            // These lookups must follow base.Initialize, because the base chain creates the
            // settings being adjusted and a missing one would make the lookup return null.
            GetSettingSourceId().ShowOnEditor = false;
            GetSettingAutoName().ShowOnEditor = false;
            GetSettingAutoName().Value = false;
            GetSettingName().ShowOnEditor = true;
        }

        public override string GetPrefabName()
        {
            return PrefabName;
        }

        public DataParameterString AddCommand(DataParameterString dataParameterString)
        {
            Commands.Add(dataParameterString);
            // The event args are null, so handlers receive only the sender.
            CommandListChanged?.Invoke(this, null);
            return dataParameterString;
        }

        public DataParameterString RestoreCommand(DataParameterString dataParameterString)
        {
            Commands.Add(dataParameterString);
            CommandListChanged?.Invoke(this, null);
            return dataParameterString;
        }

        public void DeleteCommand(Guid dataParameterStringId)
        {
            // FindIndex returns -1 when no Id matches, so nothing is removed, but the change event
            // below still fires.
            int index = Commands.FindIndex(command => command.Id == dataParameterStringId);
            if (index > -1) Commands.RemoveAt(index);

            CommandListChanged?.Invoke(this, null);
        }

        public DataParameterString GetCommand(Guid dataParameterId)
        {
            return Commands.Find(dataParameterString => dataParameterString.Id == dataParameterId);
        }

        public void SetCommand(DataParameterString dataParameterString)
        {
            // Copies Label and Value into the stored instance rather than replacing it, so
            // references held elsewhere see the new text; an unknown Id changes nothing and raises
            // no event.
            DataParameterString existingDataParameterString = Commands.Find(item => item.Id == dataParameterString.Id);
            if (existingDataParameterString != null)
            {
                existingDataParameterString.Label = dataParameterString.Label;
                existingDataParameterString.Value = dataParameterString.Value;
                CommandListChanged?.Invoke(this, null);
            }
        }
    }
}
