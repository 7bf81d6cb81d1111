/*
 * Source element for a media player, which only fixes the prefab name returned by GetPrefabName.
 */
namespace TalteTix
{
	public class DataControlPanelSourceMediaPlayer : DataControlPanelSource
	{
		public static string PrefabName = "ControlPanelSourceMediaPlayer";

		public DataControlPanelSourceMediaPlayer()
		{
		}

		public override string GetPrefabName()
		{
			return PrefabName;
		}
	}
}
