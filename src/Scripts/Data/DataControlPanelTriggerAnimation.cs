/*
 * Animation trigger element, which overrides GetPrefabName to return its own static prefab name.
 */
namespace TalteTix
{
	public class DataControlPanelTriggerAnimation : DataControlPanelTrigger
	{
		public static string PrefabName = "ControlPanelTriggerAnimation";

		public DataControlPanelTriggerAnimation()
		{
		}

		public override string GetPrefabName()
		{
			return PrefabName;
		}
	}
}
