// Stand-in for Unity's Addressables resource locators and scene instances: what a read catalogue holds, and a loaded scene.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator { }

    // A content catalogue read from disk: its id and the keys it maps.
    public class ResourceLocationMap : IResourceLocator
    {
        readonly List<object> keys;

        public ResourceLocationMap(string id, List<object> keys)
        {
            LocatorId = id;
            this.keys = keys;
        }

        public string LocatorId { get; }
        public bool ContainsKey(object key) { return keys.Contains(key); }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        public Scene Scene { get; internal set; }
    }
}
