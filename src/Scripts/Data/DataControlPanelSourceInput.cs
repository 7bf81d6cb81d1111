/*
 * Source element for an input, which only fixes the prefab name returned by GetPrefabName.
 */
namespace TalteTix
{
	public class DataControlPanelSourceInput : DataControlPanelSource
	{
		public static string PrefabName = "ControlPanelSourceInput";

		public DataControlPanelSourceInput()
		{
		}

		public override string GetPrefabName()
		{
			return PrefabName;
		}
	}
}
