/*
 * Shared base for transport bars, which only hides the division setting after the base setup.
 */
namespace TalteTix
{
	public abstract class DataControlPanelTransportBar : DataControlPanelItem
	{
		public DataControlPanelTransportBar()
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			GetSettingDivIndex().ShowOnEditor = false;
		}
	}
}
