/*
 * Data for a mixer element. It adds a custom-label switch and a duration property, and hides the
 * division setting. It keeps Guid links to a cut trigger, a fade trigger and a list of
 * sub-elements, and its prefab name is fixed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TalteTix
{
	public class DataControlPanelMixer : DataControlPanelItem
	{
		public static string PrefabName = "ControlPanelMixer";

		public Guid ControlPanelTriggerCutId { get; set; }
		public Guid ControlPanelTriggerFadeId { get; set; }
		/// <summary>
		/// Created in Initialize rather than the constructor, so it stays null on an instance that
		/// has not been initialized.
		/// </summary>
		public List<Guid> SubElements;

		public DataControlPanelMixer()
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			SubElements = new List<Guid>();

			Settings.Add(new DataParameterBoolean("Custom Label", "customLabel", false, true));
			GetSettingDivIndex().ShowOnEditor = false;
			// Duration lives in Properties, so it is read with GetProperty rather than GetSetting.
			Properties.Add(new DataParameterFloat("Duration", "duration", 0, 99, 2, true, true));
		}

		public override string GetPrefabName()
		{
			return PrefabName;
		}

		public float GetDuration()
		{
			return (GetProperty("duration") as DataParameterFloat).Value;
		}

		public DataParameterFloat GetPropertyDuration()
		{
			return GetProperty("duration") as DataParameterFloat;
		}
	}
}
