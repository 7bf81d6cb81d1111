/*
 * Shared base for trigger elements. It hides the division setting, and its GetPrefabName returns
 * the static PrefabName declared on DataControlPanelItem.
 */
using System.Xml.Serialization;

namespace TalteTix
{
	public abstract class DataControlPanelTrigger : DataControlPanelItem
	{
		public DataControlPanelTrigger()
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			GetSettingDivIndex().ShowOnEditor = false;
		}

		public override string GetPrefabName()
		{
			return DataControlPanelItem.PrefabName;
		}
	}
}
