/*
 * Animation transport bar, which overrides GetPrefabName to return its own static prefab name
 * instead of the base field.
 */
namespace TalteTix
{
	public class DataControlPanelTransportBarAnimation : DataControlPanelTransportBar
	{
		public static string PrefabName = "ControlPanelTransportBarAnimation";

		public DataControlPanelTransportBarAnimation()
		{
		}

		public override string GetPrefabName()
		{
			return PrefabName;
		}
	}
}
