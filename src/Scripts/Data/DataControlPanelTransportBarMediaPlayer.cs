/*
 * Media-player transport bar, which overrides GetPrefabName to return its own static prefab name
 * instead of the base field.
 */
namespace TalteTix
{
	public class DataControlPanelTransportBarMediaPlayer : DataControlPanelTransportBar
	{
		public static string PrefabName = "ControlPanelTransportBarMediaPlayer";

		public DataControlPanelTransportBarMediaPlayer()
		{
		}

		public override string GetPrefabName()
		{
			return PrefabName;
		}
	}
}
