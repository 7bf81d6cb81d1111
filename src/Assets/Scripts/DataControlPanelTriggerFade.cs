/*
 * Control panel trigger variant whose only behaviour is returning the static PrefabName
 * "ControlPanelTriggerFade" from GetPrefabName.
 */
namespace TalteTix
{
    public class DataControlPanelTriggerFade : DataControlPanelTrigger
    {
        public static string PrefabName = "ControlPanelTriggerFade";
        
        public DataControlPanelTriggerFade() : base() 
        {

        }

        public override string GetPrefabName()
        {
            return PrefabName;
        }
    }
}
