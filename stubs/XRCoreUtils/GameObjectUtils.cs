// Stand-in for Unity's Unity.XR.CoreUtils.GameObjectUtils (XR Core Utilities): finds objects in a hierarchy.
using UnityEngine;

namespace Unity.XR.CoreUtils
{
    public static class GameObjectUtils
    {
        // The first object named so in the hierarchy under go (go included), active or not; null when none is.
        public static GameObject GetNamedChild(GameObject go, string name)
        {
            foreach (var child in go.GetComponentsInChildren<Transform>(true))
                if (child.name == name) return child.gameObject;
            return null;
        }
    }
}
