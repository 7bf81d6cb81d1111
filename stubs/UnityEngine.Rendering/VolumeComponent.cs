// Stand-in for Unity's UnityEngine.Rendering.VolumeComponent (SRP Core): a volume override holding its parameters.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;

        ReadOnlyCollection<VolumeParameter> parameterList;

        // Every VolumeParameter field of the override, also those inside grouped settings (e.g. a cloud layer).
        public ReadOnlyCollection<VolumeParameter> parameters
        {
            get
            {
                // The list is built on first read rather than in OnEnable as SRP Core does, and it
                // is kept from then on.
                if (parameterList == null)
                {
                    var found = new List<VolumeParameter>();
                    FindParameters(this, found);
                    parameterList = found.AsReadOnly();
                }
                return parameterList;
            }
        }

        static void FindParameters(object o, List<VolumeParameter> found)
        {
            if (o == null) return;
            for (var t = o.GetType(); t != null && t != typeof(VolumeComponent); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(VolumeParameter).IsAssignableFrom(field.FieldType))
                        found.Add(field.GetValue(o) as VolumeParameter);
                    else if (field.FieldType.IsClass && field.FieldType.DeclaringType != null && typeof(VolumeComponent).IsAssignableFrom(field.FieldType.DeclaringType))
                        FindParameters(field.GetValue(o), found);
                }
            }
        }

        public void SetAllOverridesTo(bool state)
        {
            foreach (var parameter in parameters)
                if (parameter != null) parameter.overrideState = state;
        }
    }
}
