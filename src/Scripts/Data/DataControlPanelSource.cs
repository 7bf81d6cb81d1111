/*
 * Shared base for source elements. It adds a trigger selection list and hides the division
 * setting, leaving subclasses only the prefab choice.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TalteTix
{
	public abstract class DataControlPanelSource : DataControlPanelItem
	{
		public DataControlPanelSource()
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			// The list starts empty with index -1, so callers of GetTriggerIndex must handle a
			// negative value.
			Settings.Add(new DataParameterList("Trigger", "triggerIndex", new List<string>(), -1, true, "None"));
			GetSettingDivIndex().ShowOnEditor = false;
		}

		public int GetTriggerIndex()
		{
			return (GetSetting("triggerIndex") as DataParameterList).Value;
		}

		public DataParameterList GetSettingTriggerIndex()
		{
			return GetSetting("triggerIndex") as DataParameterList;
		}
	}
}
