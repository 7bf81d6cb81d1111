/*
 * Describes a container that arranges control-panel items. It adds fit-mode, alignment and
 * group-type list settings to the base item settings and hides the base settings a group does not
 * use. Its prefab name is derived from the chosen group type. Each enum-backed setting stores an
 * index into that enum's name list, and its getter casts the index back.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace TalteTix
{
	public class DataControlPanelGroup : DataControlPanelItem
	{
		public static string PrefabName = "ControlPanelGroup";
		/// <summary>
		/// Groups with this flag set are excluded from DataControlPanelLayout.GetGroups.
		/// </summary>
		public bool PrivateGroup;

		public enum GroupTypes
		{
			Horizontal,
			Vertical,
			Grid,
		}

		public DataControlPanelGroup()
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			// Index 1 of the ContentSizeFitter.FitMode names is MinSize, and index 0 of the
			// TextAnchor names is UpperLeft.
			Settings.Add(new DataParameterList("Fit Mode", "fitMode", new List<string>(System.Enum.GetNames(typeof(ContentSizeFitter.FitMode))), 1));
			Settings.Add(new DataParameterList("Alignement", "alignement", new List<string>(System.Enum.GetNames(typeof(TextAnchor))), 0));
			// The key "goupType" must match the string used by GetGroupType and
			// GetSettingGroupType exactly.
			Settings.Add(new DataParameterList("Group type", "goupType", new List<string>(System.Enum.GetNames(typeof(GroupTypes))), (int)GroupTypes.Grid));

			GetSettingSourceId().ShowOnEditor = false;
			GetSettingShortcut().ShowOnEditor = false;
			GetSettingAutoName().ShowOnEditor = false;
			GetSettingName().ShowOnEditor = true;
			GetSettingSize().ShowOnEditor = false;
			GetSettingGroupType().ShowOnEditor = false;
			// Replaces the base gray background with black at 0.2 alpha.
			GetSettingBackgroundColor().Value = new Color(0, 0, 0, 0.2f);
		}

		public override string GetPrefabName()
		{
			// Example: Grid gives "ControlPanelGroupGrid", and Vertical gives
			// "ControlPanelGroupVertical".
			return PrefabName + System.Enum.GetName(typeof(GroupTypes), GetGroupType());
		}

		public ContentSizeFitter.FitMode GetFitMode()
		{
			return (ContentSizeFitter.FitMode)(Settings.Find(setting => setting.Name == "fitMode") as DataParameterList).Value;
		}

		public DataParameterList GetSettingFitMode()
		{
			return Settings.Find(setting => setting.Name == "fitMode") as DataParameterList;
		}

		public GroupTypes GetGroupType()
		{
			return (GroupTypes)(GetSetting("goupType") as DataParameterList).Value;
		}

		public DataParameterList GetSettingGroupType()
		{
			return GetSetting("goupType") as DataParameterList;
		}

		public TextAnchor GetAlignement()
		{
			return (TextAnchor)(GetSetting("alignement") as DataParameterList).Value;
		}

		public DataParameterList GetSettingAlignement()
		{
			return GetSetting("alignement") as DataParameterList;
		}
	}
}
