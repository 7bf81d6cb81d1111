// Stand-in for Unity's Addressables resource locators and scene instances: what a read catalogue holds, and a loaded scene.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator { }

    // A content catalogue read from disk: its id and the keys it maps, each to its locations (internal id, type name).
    public class ResourceLocationMap : IResourceLocator
    {
        readonly List<object> keys;
        readonly List<List<(string id, string type)>> locations;

        public ResourceLocationMap(string id, List<object> keys, List<List<(string id, string type)>> locations)
        {
            LocatorId = id;
            this.keys = keys;
            this.locations = locations;
        }

        public string LocatorId { get; }
        public bool ContainsKey(object key) { return keys.Contains(key); }
        public List<(string id, string type)> Locate(object key) { return locations[keys.IndexOf(key)]; }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        public Scene Scene { get; internal set; }
    }
}
