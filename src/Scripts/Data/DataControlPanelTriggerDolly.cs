/*
 * Dolly trigger element, which overrides GetPrefabName to return its own static prefab name.
 */
namespace TalteTix
{
	public class DataControlPanelTriggerDolly : DataControlPanelTrigger
	{
		public static string PrefabName = "ControlPanelTriggerDolly";

		public DataControlPanelTriggerDolly()
		{
		}

		public override string GetPrefabName()
		{
			return PrefabName;
		}
	}
}
