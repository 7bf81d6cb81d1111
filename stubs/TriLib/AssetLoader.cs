// Stand-in for TriLib 2's model importer (TriLibCore): loads a model file into a game-object hierarchy.
// Reads OBJ files for real (see ObjReader); any other file, or a missing one, ends in the error callback.
// As TriLib loads on a worker and answers on the main thread, the file is read and the callbacks run at the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using TriLibCore.Extensions;
using TriLibCore.General;
using UnityEngine;
using UnityEngine.ResourceManagement;

namespace TriLibCore
{
    public class AssetLoaderOptions
    {
        public AnimationType AnimationType;
        public bool ImportCameras;
        public bool ImportLights;
        public bool UseUnityNativeTextureLoader;
        public bool ForcePowerOfTwoTextures;
        public bool ImportMaterials;
        public bool DiscardUnusedTextures;
    }

    public class AssetLoaderContext
    {
        public GameObject WrapperGameObject;
        public GameObject RootGameObject;
        public Dictionary<GameObject, string> GameObjectPaths = new Dictionary<GameObject, string>();
    }

    public interface IContextualizedError
    {
        Exception GetInnerException();
    }

    class ContextualizedError : IContextualizedError
    {
        readonly Exception inner;

        public ContextualizedError(Exception inner) { this.inner = inner; }

        public Exception GetInnerException() => inner;

        public override string ToString() => inner.Message;
    }

    public static class AssetLoader
    {
        public static AssetLoaderOptions CreateDefaultLoaderOptions() => new AssetLoaderOptions { ImportMaterials = true };

        // Calls back as TriLib does: onProgress while the hierarchy is built, onLoad, then onMaterialsLoad; or onError alone.
        public static AssetLoaderContext LoadModelFromFile(string path, Action<AssetLoaderContext> onLoad, Action<AssetLoaderContext> onMaterialsLoad,
            Action<AssetLoaderContext, float> onProgress, Action<IContextualizedError> onError, GameObject wrapperGameObject = null, AssetLoaderOptions assetLoaderOptions = null)
        {
            // The options argument is not read here; TriLib applies it to the import, such as
            // whether materials, cameras and lights are brought in.
            AssetLoaderContext context = new AssetLoaderContext { WrapperGameObject = wrapperGameObject };
            PendingOperations.Add(() =>
            {
                try { Load(context, path, onLoad, onMaterialsLoad, onProgress, onError); }
                catch (Exception e) { Debug.LogException(e); }
                return true;
            });
            return context;
        }

        static void Load(AssetLoaderContext context, string path, Action<AssetLoaderContext> onLoad, Action<AssetLoaderContext> onMaterialsLoad,
            Action<AssetLoaderContext, float> onProgress, Action<IContextualizedError> onError)
        {
            GameObject wrapperGameObject = context.WrapperGameObject;
            List<ObjReader.Group> groups;
            try
            {
                if (!File.Exists(path)) throw new FileNotFoundException("Model file not found: " + path, path);
                if (!string.Equals(Path.GetExtension(path), ".obj", StringComparison.OrdinalIgnoreCase)) throw new NotSupportedException("Cannot read this model format: " + path);
                groups = ObjReader.Read(path);
            }
            catch (Exception e)
            {
                onError?.Invoke(new ContextualizedError(e));
                return;
            }

            GameObject root = new GameObject(Path.GetFileNameWithoutExtension(path));
            if (wrapperGameObject != null) root.transform.SetParent(wrapperGameObject.transform, false);
            context.RootGameObject = root;
            context.GameObjectPaths[root] = "";

            Dictionary<string, Material> materials = new Dictionary<string, Material>();
            for (int i = 0; i < groups.Count; i++)
            {
                ObjReader.Group group = groups[i];
                GameObject child = new GameObject(group.Name);
                child.transform.SetParent(root.transform, false);
                // Only positions and triangles are set: no normals or UVs are built, where TriLib
                // imports those with the model.
                Mesh mesh = new Mesh { name = group.Name, vertices = group.Vertices.ToArray(), triangles = group.Triangles.ToArray() };
                child.AddComponent<MeshFilter>().sharedMesh = mesh;
                if (!materials.TryGetValue(group.Material, out Material material))
                {
                    materials[group.Material] = material = new Material(Shader.Find("HDRP/Lit")) { name = group.Material };
                }
                child.AddComponent<MeshRenderer>().sharedMaterial = material;
                context.GameObjectPaths[child] = group.Name;
                onProgress?.Invoke(context, (i + 1f) / groups.Count);
            }

            // Materials are plain HDRP/Lit ones, named only, so onMaterialsLoad follows at once;
            // TriLib calls it after loading the model's materials and textures.
            onLoad?.Invoke(context);
            onMaterialsLoad?.Invoke(context);
        }
    }
}
