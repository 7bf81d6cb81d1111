// Stand-in for Unity's UnityEngine.Rendering.VolumeProfile (SRP Core): the list of volume overrides of a volume.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>
        /// Unlike SRP Core, adding an override sets no isDirty flag and no hide flags on the new
        /// component.
        /// </summary>
        public VolumeComponent Add(Type type, bool overrides = false)
        {
            if (Has(type))
                throw new InvalidOperationException("Component already exists in the volume");
            var component = (VolumeComponent)CreateInstance(type);
            component.name = type.Name;
            component.SetAllOverridesTo(overrides);
            components.Add(component);
            return component;
        }

        public void Remove(Type type)
        {
            int index = components.FindIndex(c => c.GetType() == type);
            if (index >= 0) components.RemoveAt(index);
        }

        public bool Has(Type type) { return components.Exists(c => c.GetType() == type); }

        public bool TryGet<T>(out T component) where T : VolumeComponent { return TryGet(typeof(T), out component); }

        public bool TryGet<T>(Type type, out T component) where T : VolumeComponent
        {
            component = components.Find(c => c.GetType() == type) as T;
            return component != null;
        }

        public void Reset() { components.Clear(); }
    }
}
