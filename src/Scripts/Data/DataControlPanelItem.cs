/*
 * Base data for every control-panel element. It holds a common set of settings (source link,
 * shortcut, auto naming, size, colour, group link, position, division) and a command-line
 * property, stored as named parameters in the inherited Settings and Properties lists. Subclasses
 * call this Initialize first, then add or hide settings, and override GetPrefabName to pick their
 * UI prefab. The on-screen counterpart is kept in ControlPanelItem, which XML serialization skips.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace TalteTix
{
	public abstract class DataControlPanelItem : DataItem
	{
		/// <summary>
		/// A static string with no initializer is null. Subclasses declare their own static
		/// PrefabName, which hides this field rather than overriding it, so they must override
		/// GetPrefabName to return their own value.
		/// </summary>
		public static string PrefabName;
		public bool DeleteDisabled { get; set; }

		[XmlIgnore]
		public ControlPanelItem ControlPanelItem { get; set; }

		/// <summary>
		/// These names become the "divIndex" option list in order. MiddleCenter, the default, is
		/// index 4.
		/// </summary>
		public enum Divisions
		{
			TopLeft,
			TopCenter,
			TopRight,
			MiddleLeft,
			MiddleCenter,
			MiddleRight,
			BottomLeft,
			BottomCenter,
			BottomRight,
		}

		public DataControlPanelItem()
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			Settings.Add(new DataParameterGuid("Source Id", "sourceId", System.Guid.Empty, true));
			Settings.Add(new DataParameterString("Shortcut", "shortcut", "", true));
			Settings.Add(new DataParameterBoolean("Auto name", "autoName", true, true));
			// Stored as an index: 0 is small, 1 is medium (the default) and 2 is large. GetSize
			// returns this raw int.
			Settings.Add(new DataParameterList("Size", "size", new List<string>() { "small", "medium", "large" }, 1));
			Settings.Add(new DataParameterColor("BackgroundColor", "backgroundColor", Color.gray, true));
			Settings.Add(new DataParameterGuid("GroupId", "groupId", System.Guid.Empty, true));
			Settings.Add(new DataParameterVector2("Position", "position", Vector2.zero, false));
			Settings.Add(new DataParameterList("Division", "divIndex", new List<string>(System.Enum.GetNames(typeof(Divisions))), (int)Divisions.MiddleCenter));
			// This parameter goes into Properties, not Settings, so it is read through
			// Properties.Find.
			Properties.Add(new DataParameterString("Command Line", "commandLine", ""));

			// Hidden because autoName starts true. SetSetting shows it again when autoName is
			// turned off.
			GetSettingName().ShowOnEditor = false;
		}

		/// <summary>
		/// The base applies the incoming parameter first. If that parameter is autoName, the name's
		/// editor visibility is set to the inverse of its value: false shows the name and true
		/// hides it. A parameter named autoName must be a DataParameterBoolean, otherwise the as
		/// cast gives null and reading Value throws.
		/// </summary>
		public override void SetSetting(DataParameter setting)
		{
			base.SetSetting(setting);
			if (setting.Name == "autoName")
			{
				GetSettingName().ShowOnEditor = !(setting as DataParameterBoolean).Value;
			}
		}

		public virtual string GetPrefabName()
		{
			return PrefabName;
		}

		public System.Guid GetSourceId()
		{
			return (GetSetting("sourceId") as DataParameterGuid).Value;
		}

		public DataParameterGuid GetSettingSourceId()
		{
			return GetSetting("sourceId") as DataParameterGuid;
		}
		
		public string GetShortcut()
		{
			// Searches Settings by Name directly. List.Find returns null when nothing matches, so
			// a missing key or a different parameter type makes the Value read throw.
			return (Settings.Find(setting => setting.Name == "shortcut") as DataParameterString).Value;
		}

		public DataParameterString GetSettingShortcut()
		{
			return Settings.Find(setting => setting.Name == "shortcut") as DataParameterString;
		}

		public bool GetAutoName()
		{
			return (Settings.Find(setting => setting.Name == "autoName") as DataParameterBoolean).Value;
		}

		public DataParameterBoolean GetSettingAutoName()
		{
			return Settings.Find(setting => setting.Name == "autoName") as DataParameterBoolean;
		}

		public int GetSize()
		{
			return (Settings.Find(setting => setting.Name == "size") as DataParameterList).Value;
		}

		public DataParameterList GetSettingSize()
		{
			return Settings.Find(setting => setting.Name == "size") as DataParameterList;
		}

		public Color GetBackgroundColor()
		{
			return (Settings.Find(setting => setting.Name == "backgroundColor") as DataParameterColor).Value;
		}

		public DataParameterColor GetSettingBackgroundColor()
		{
			return Settings.Find(setting => setting.Name == "backgroundColor") as DataParameterColor;
		}

		public System.Guid GetGroupId()
		{
			return (Settings.Find(setting => setting.Name == "groupId") as DataParameterGuid).Value;
		}

		public DataParameterGuid GetSettingGroupId()
		{
			return Settings.Find(setting => setting.Name == "groupId") as DataParameterGuid;
		}

		public Vector2 GetPosition()
		{
			return (Settings.Find(setting => setting.Name == "position") as DataParameterVector2).Value;
		}

		public DataParameterVector2 GetSettingPosition()
		{
			return Settings.Find(setting => setting.Name == "position") as DataParameterVector2;
		}

		public int GetDivIndex()
		{
			return (Settings.Find(setting => setting.Name == "divIndex") as DataParameterList).Value;
		}

		public DataParameterList GetSettingDivIndex()
		{
			return Settings.Find(setting => setting.Name == "divIndex") as DataParameterList;
		}

		/// <summary>
		/// Reads from Properties, where Initialize placed the command line.
		/// </summary>
		public string GetCommandLine()
		{
			return (Properties.Find(property => property.Name == "commandLine") as DataParameterString).Value;
		}

		public DataParameterString GetPropertyCommandLine()
		{
			return Properties.Find(property => property.Name == "commandLine") as DataParameterString;
		}
	}
}
