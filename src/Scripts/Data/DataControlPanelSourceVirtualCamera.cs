/*
 * Source element for a virtual camera, which only fixes the prefab name returned by GetPrefabName.
 */
namespace TalteTix
{
	public class DataControlPanelSourceVirtualCamera : DataControlPanelSource
	{
		public static string PrefabName = "ControlPanelSourceVirtualCamera";

		public DataControlPanelSourceVirtualCamera()
		{
		}

		public override string GetPrefabName()
		{
			return PrefabName;
		}
	}
}
