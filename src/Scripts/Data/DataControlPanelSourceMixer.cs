/*
 * Source element for a mixer, which only fixes the prefab name returned by GetPrefabName.
 */
namespace TalteTix
{
	public class DataControlPanelSourceMixer : DataControlPanelSource
	{
		public static string PrefabName = "ControlPanelSourceMixer";

		public DataControlPanelSourceMixer()
		{
		}

		public override string GetPrefabName()
		{
			return PrefabName;
		}
	}
}
