// Stand-in for Unity's UnityEngine.AddressableAssets.Addressables: reads content catalogues from disk; finds no engine
// scenes or art in them, so a scene loads empty and a listed asset (a texture) is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception
    {
        public object Key { get; }
        public InvalidKeyException(object key) : base("No Location found for Key=" + key) { Key = key; }
    }

    public static class Addressables
    {
        static readonly List<IResourceLocator> locators = new List<IResourceLocator>();
        static bool hooked;

        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath, string providerSuffix = null)
        {
            return Start<IResourceLocator>("LoadContentCatalog(" + catalogPath + ")", () =>
            {
                var locator = ReadCatalog(catalogPath);
                locators.Add(locator);
                return locator;
            });
        }

        /// <summary>
        /// loadMode, activateOnLoad and priority are not used here, whereas Addressables honours
        /// them, Single mode replacing the scenes already loaded.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            return Start("Scene(" + key + ")", () =>
            {
                CheckKey(key);
                return new SceneInstance { Scene = SceneManager.AddScene(key.ToString()) };
            });
        }

        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle<SceneInstance> handle, bool autoReleaseHandle = true)
        {
            var scene = handle.Result.Scene;
            if (autoReleaseHandle) handle.Release();
            return Start("UnloadScene(" + scene.name + ")", () =>
            {
                SceneManager.RemoveScene(scene);
                return new SceneInstance { Scene = scene };
            });
        }

        // The assets of the key's locations whose type is a TObject; art is a blank placeholder named after its file.
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            return Start<IList<TObject>>("LoadAssets(" + key + ")", () =>
            {
                CheckKey(key);
                var assets = new List<TObject>();
                foreach (var locator in locators)
                    if (locator is ResourceLocationMap map && map.ContainsKey(key))
                        foreach (var (id, typeName) in map.Locate(key))
                        {
                            var type = typeName == null ? null : typeof(Object).Assembly.GetType(typeName);
                            var asset = type != null && typeof(TObject).IsAssignableFrom(type) ? Resources.Placeholder(type, id) : null;
                            if (asset == null) continue;
                            asset.name = Path.GetFileNameWithoutExtension(id);
                            assets.Add((TObject)(object)asset);
                            // The callback is called without a null check here, whereas
                            // Addressables accepts a null callback and then only fills the result
                            // list.
                            callback((TObject)(object)asset);
                        }
                return assets;
            });
        }

        static void CheckKey(object key)
        {
            foreach (var locator in locators)
                if (locator is ResourceLocationMap map && map.ContainsKey(key)) return;
            throw new InvalidKeyException(key);
        }

        // The work runs at the start of the next frame, then the handle completes.
        static AsyncOperationHandle<T> Start<T>(string debugName, Func<T> work)
        {
            if (!hooked)
            {
                hooked = true;
                EngineLoop.Resetting += locators.Clear;
            }
            var operation = new AsyncOperation<T> { debugName = debugName };
            PendingOperations.Add(() =>
            {
                T result = default;
                Exception failure = null;
                try { result = work(); }
                catch (Exception e) { failure = e; }
                operation.Finish(result, failure);
                if (failure != null) Debug.LogError(failure.Message);
                return true;
            });
            return new AsyncOperationHandle<T>(operation);
        }

        // A catalogue is the JSON file Addressables builds: each key of m_KeyDataString has a bucket (m_BucketDataString: offset,
        // count, entry indices) of entries (m_EntryDataString: seven numbers, the first the internal id, the last the resource
        // type of m_ResourceTypes); each of m_InternalIds is also a key of its own.
        static ResourceLocationMap ReadCatalog(string path)
        {
            using var json = JsonDocument.Parse(File.ReadAllText(path));
            var root = json.RootElement;
            var ids = new List<string>();
            if (root.TryGetProperty("m_InternalIds", out var idValues))
                foreach (var id in idValues.EnumerateArray()) ids.Add(id.GetString());
            var types = new List<string>();
            if (root.TryGetProperty("m_ResourceTypes", out var typeValues))
                foreach (var type in typeValues.EnumerateArray()) types.Add(type.GetProperty("m_ClassName").GetString());
            var keys = new List<object>();
            var locations = new List<List<(string id, string type)>>();
            if (root.TryGetProperty("m_KeyDataString", out var keyData))
            {
                keys.AddRange(ReadKeys(Convert.FromBase64String(keyData.GetString())));
                int[] buckets = Ints(root, "m_BucketDataString"), entries = Ints(root, "m_EntryDataString");
                for (int i = 0, at = 1; i < keys.Count; i++)
                {
                    var bucket = new List<(string id, string type)>();
                    int count = at + 1 < buckets.Length ? buckets[at + 1] : 0;
                    for (int e = 0; e < count; e++)
                    {
                        int entry = 1 + buckets[at + 2 + e] * 7;
                        bucket.Add((ids[entries[entry]], entries[entry + 6] < types.Count ? types[entries[entry + 6]] : null));
                    }
                    at += 2 + count;
                    locations.Add(bucket);
                }
            }
            foreach (var id in ids)
            {
                keys.Add(id);
                locations.Add(new List<(string id, string type)> { (id, null) });
            }
            string locatorId = root.TryGetProperty("m_LocatorId", out var locatorIdValue) ? locatorIdValue.GetString() : path;
            return new ResourceLocationMap(locatorId, keys, locations);
        }

        static int[] Ints(JsonElement root, string name)
        {
            if (!root.TryGetProperty(name, out var value)) return new int[0];
            var data = Convert.FromBase64String(value.GetString());
            var ints = new int[data.Length / 4];
            Buffer.BlockCopy(data, 0, ints, 0, ints.Length * 4);
            return ints;
        }

        // Each key is a type byte then its value; strings (0 ASCII, 1 UTF-16) and integers are read, other kinds end the list.
        static List<object> ReadKeys(byte[] data)
        {
            var keys = new List<object>();
            int count = BitConverter.ToInt32(data, 0), at = 4;
            for (int i = 0; i < count && at < data.Length; i++)
            {
                byte kind = data[at++];
                switch (kind)
                {
                    case 0:
                    case 1:
                        int length = BitConverter.ToInt32(data, at);
                        at += 4;
                        keys.Add(kind == 0 ? Encoding.ASCII.GetString(data, at, length) : Encoding.Unicode.GetString(data, at, length));
                        at += length;
                        break;
                    case 2: keys.Add(BitConverter.ToUInt16(data, at)); at += 2; break;
                    case 3: keys.Add(BitConverter.ToUInt32(data, at)); at += 4; break;
                    case 4: keys.Add(BitConverter.ToInt32(data, at)); at += 4; break;
                    default: return keys;
                }
            }
            return keys;
        }
    }
}
