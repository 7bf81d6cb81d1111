/*
 * Media-player trigger element, which overrides GetPrefabName to return its own static prefab
 * name.
 */
namespace TalteTix
{
	public class DataControlPanelTriggerMediaPlayer : DataControlPanelTrigger
	{
		public static string PrefabName = "ControlPanelTriggerMediaPlayer";

		public DataControlPanelTriggerMediaPlayer()
		{
		}

		public override string GetPrefabName()
		{
			return PrefabName;
		}
	}
}
