/*
 * Control panel trigger variant whose only behaviour is returning the static PrefabName
 * "ControlPanelTriggerCut" from GetPrefabName.
 */
namespace TalteTix
{
    public class DataControlPanelTriggerCut : DataControlPanelTrigger
    {
        public static string PrefabName = "ControlPanelTriggerCut";
        
        public DataControlPanelTriggerCut() : base() 
        {

        }

        public override string GetPrefabName()
        {
            return PrefabName;
        }
    }
}
