/*
 * Dolly transport bar, which overrides GetPrefabName to return its own static prefab name instead
 * of the base field.
 */
namespace TalteTix
{
	public class DataControlPanelTransportBarDolly : DataControlPanelTransportBar
	{
		public static string PrefabName = "ControlPanelTransportBarDolly";

		public DataControlPanelTransportBarDolly()
		{
		}

		public override string GetPrefabName()
		{
			return PrefabName;
		}
	}
}
