/*
 * Keeps the list of mesh data records for a scene and builds Unity GameObjects for them: plain
 * meshes, built-in primitives, a camera-facing plane from a prefab, and models imported from files
 * through TriLib along with their sub-objects. The Add methods only create and name records in
 * Meshes. LoadMeshes or LoadMesh later builds the GameObjects, adds selection, outline and
 * collider components, and binds materials from ManagerMaterials. Imported models load
 * asynchronously: OnLoad replaces the placeholder GameObject and registers sub-objects, then
 * OnMaterialsLoad creates or rebinds materials and sets Loaded, while coroutines poll Loaded and a
 * shared counter before calling the caller's callback. Material edits come back through the
 * MaterialChanged event into SetMaterial and UpdateMeshMaterials.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TriLibCore;
using UnityEngine;
using System.Linq;
using System.IO;
using Knife.HDRPOutline.Core;
using TalteTix;

public class ManagerObjectsMeshes : Manager
{
    /// <summary>
    /// Signature of the callback that AddObjectMeshImported calls with the new record, before any
    /// file has been read.
    /// </summary>
    public delegate void OnMeshImportedAdded(DataObject dataObject);

    /// <summary>
    /// Count of top-level meshes from the current LoadMeshes call that have not yet reported
    /// success. LoadMeshes sets it, each successful load callback decrements it, and
    /// WaitAllMeshesLoaded waits for it to stop being positive.
    /// </summary>
    private int meshesToLoad;

    /// <summary>
    /// Every mesh record this manager owns, including imported sub-objects added during OnLoad. The
    /// load, lookup and delete paths filter it by exact runtime type.
    /// </summary>
    public List<DataObjectMesh> Meshes { get; set; }

    public override void Initialize()
    {
        FindManagers();
        // Other managers are looked up first. Meshes is replaced by an empty list, and Initialized
        // is set only after that list exists.
        Meshes = new List<DataObjectMesh>();
        Initialized = true;
    }



    /// <summary>
    /// Wraps a GameObject that already exists in a plain DataObjectMesh record. The name setting is
    /// copied from the GameObject before properties and settings are filled from it, and the record
    /// goes straight into Meshes.
    /// </summary>
    public DataObject AddDataObjectMesh(GameObject gameObject)
    {
        DataObjectMesh dataObjectMesh = new DataObjectMesh { GameObject = gameObject };
        dataObjectMesh.Initialize();

        dataObjectMesh.GetSettingName().Value = gameObject.name;
        dataObjectMesh.SetPropertiesFromObject();
        dataObjectMesh.SetSettingsFromObject();
        Meshes.Add(dataObjectMesh);
        return dataObjectMesh;
    }

    /// <summary>
    /// Add Camera Facing Plane Mesh
    /// </summary>
    /// <returns></returns>
    public DataObject AddObjectMeshCameraFacingPlane()
    {
        DataObjectMeshCameraFacingPlane dataObjectMesh = new DataObjectMeshCameraFacingPlane();
        dataObjectMesh.Initialize();
        // The number is one more than the count of existing records of exactly this type. With two
        // facing planes present, the new one is named "Mesh 3 - Facing plane". Subclasses are not
        // counted because GetType is compared exactly.
        dataObjectMesh.GetSettingName().Value = "Mesh " + (Meshes.FindAll(mesh => mesh.GetType() == typeof(DataObjectMeshCameraFacingPlane)).Count + 1).ToString() + " - Facing plane";

        // A new plane targets the Id of the first mixer when any mixer exists. With no mixers, the
        // target setting keeps whatever Initialize gave it.
        if(ManagerMixers.Mixers.Count > 0)  { dataObjectMesh.GetSettingTargetMixerId().Value = ManagerMixers.Mixers[0].Id; };

        Meshes.Add(dataObjectMesh);
        return dataObjectMesh;
    }

    /// <summary>
    /// Add Mesh PRimitive
    /// </summary>
    /// <returns></returns>
    public DataObject AddObjectMeshPrimitive(DataObjectMeshPrimitive.PrimitiveTypes primitiveType)
    {
        DataObjectMeshPrimitive dataObjectMesh = new DataObjectMeshPrimitive(primitiveType);
        dataObjectMesh.Initialize();
        // Uses the same numbering rule as the facing plane, but the count covers primitives of
        // every shape and the enum name is the suffix. One existing sphere plus a Cube request
        // gives "Mesh 2 - Cube".
        dataObjectMesh.GetSettingName().Value = "Mesh " + (Meshes.FindAll(mesh => mesh.GetType() == typeof(DataObjectMeshPrimitive)).Count + 1).ToString() + " - " + primitiveType.ToString();
        Meshes.Add(dataObjectMesh);
        return dataObjectMesh;
    }

    /// <summary>
    /// Add Object Mesh Imported
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="onMeshImportedAddedCallBack"></param>
    public void AddObjectMeshImported(string filePath, OnMeshImportedAdded onMeshImportedAddedCallBack)
    {
        // Add imported model
        DataObjectMeshImported dataObject = new DataObjectMeshImported();
        dataObject.Initialize();
        // Imported records are numbered on their own, so the first is "Imported Object 1". Only
        // the path is stored here; the file is read later by LoadMeshImported.
        dataObject.GetSettingName().Value = "Imported Object " + (Meshes.FindAll(mesh => mesh.GetType() == typeof(DataObjectMeshImported)).Count + 1).ToString();
        dataObject.FileName = filePath;
        Meshes.Add(dataObject);
        // The callback runs synchronously, with the record already in Meshes but with no
        // GameObject yet.
        onMeshImportedAddedCallBack(dataObject);
    }

    private IEnumerator CopySourceFile(DataObject dataObject, string filePath, string objectPath, OnMeshImportedAdded onMeshImportedAddedCallBack)
    {
        ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Copying source file to project folder");
        yield return null;
        try
        {
            File.Copy(filePath, objectPath);
            ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Source file copied to project folder");
        }
        catch (Exception exception)
        {
            ManagerUI.ModalBox("File error", "Failed to copy object file" + "\n" + exception, true);
        }
        onMeshImportedAddedCallBack(dataObject);
    }

    /// <summary>
    /// Load Objects
    /// </summary>
    public void LoadMeshes(ManagerObjects.ObjectsLoaded objectsLoadedCallBack)
    {
        // Only records not yet marked Loaded are considered, so repeated calls skip meshes that
        // finished earlier.
        List<DataObjectMesh> objectMeshesToLoad = Meshes.FindAll(dataItem => dataItem.Loaded == false);

        // Sub tasks
        List<string> steps = new List<string>();
        // Sub-objects of imported models are left out of the progress steps and the counter. Their
        // GameObjects come from the parent's OnLoad, and LoadMesh has no branch for their type.
        foreach (DataObject dataObject in objectMeshesToLoad)
        {
            if (dataObject.GetType() != typeof(DataObjectMeshImportedSubObject))
            {
                steps.Add(dataObject.GetSettingName().Value);
            }
        }
        ManagerUI.ProgressionBox.SetSubSteps("Meshes", steps);

        // The counter is set before any load starts because plain, primitive and facing-plane
        // loads call back synchronously inside the loop below. With one primitive and one imported
        // model it goes 2, then 1 during the loop, then 0 once the import's materials finish.
        meshesToLoad = objectMeshesToLoad.FindAll(dataObjectMesh => dataObjectMesh.GetType() != typeof(DataObjectMeshImportedSubObject)).Count;
        foreach (DataObject dataObject in objectMeshesToLoad)
        {
            if (dataObject.GetType() != typeof(DataObjectMeshImportedSubObject))
            {
                ManagerUI.ProgressionBox.SetCurrentProgressionStep("Meshes", dataObject.GetSettingName().Value);
                LoadMesh(dataObject,
                    dataObjectLoaded =>
                    {
                        // A null result, which LoadMesh returns for types it does not handle, only
                        // logs an error and leaves both the counter and Loaded untouched.
                        if (dataObjectLoaded != null)
                        {
                            ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Meshes", dataObjectLoaded.GetSettingName().Value, 1f);
                            meshesToLoad--;
                            // The record is marked Loaded only after its object properties have
                            // been updated.
                            dataObjectLoaded.UpdateObjectProperties();
                            dataObjectLoaded.Loaded = true;
                        }
                        else
                        {
                            Debug.LogError("Failed to load object ");
                        }
                    });
            }

        }
        // Started after the loop, so objectsLoadedCallBack fires once, when the wait finds nothing
        // pending.
        StartCoroutine(WaitAllMeshesLoaded(objectsLoadedCallBack));
    }


    /// <summary>
    /// Polls meshesToLoad each frame and calls the caller's callback once the count is no longer
    /// positive.
    /// </summary>
    private IEnumerator WaitAllMeshesLoaded(ManagerObjects.ObjectsLoaded objectsLoadedCallBack)
    {
        yield return new WaitWhile(() => meshesToLoad > 0);
        objectsLoadedCallBack();
    }

    /// <summary>
    /// Load Mesh
    /// </summary>
    /// <param name="dataObject"></param>
    /// <param name="objectLoadedCallBack"></param>
    public void LoadMesh(DataObject dataObject, ManagerObjects.ObjectLoaded objectLoadedCallBack)
    {
        // Add Object Meshes
        if (dataObject.GetType() == typeof(DataObjectMesh))
        {
            // Plain DataObjectMesh records, matched by exact type, are built synchronously here. A
            // deleted record only has its existing GameObject hidden, and the callback still
            // receives it.
            if (!dataObject.Deleted)
            {
                dataObject.SetObjectPropertyTransform();
                // A record without a GameObject gets an empty one parented under this manager.
                if (dataObject.GameObject == null)
                {
                    dataObject.GameObject = new GameObject(dataObject.GetName());
                    dataObject.GameObject.transform.SetParent(transform);
                }
                // An object with no MeshFilter would have nothing to render or click, so it
                // receives a copy of the gizmo mesh and a copy of the gizmo material and is put on
                // the UI layer. Instantiate keeps later edits from reaching the shared Resources
                // assets.
                if (!dataObject.GameObject.TryGetComponent<MeshFilter>(out MeshFilter _))
                {
                    MeshFilter mf = dataObject.GameObject.AddComponent<MeshFilter>();
                    mf.mesh = UnityEngine.Object.Instantiate((Resources.Load("Meshes/Gizmo Mesh") as GameObject).GetComponent<MeshFilter>().sharedMesh);
                    dataObject.GameObject.AddComponent<MeshRenderer>().material = Instantiate(Resources.Load("Materials/UI/Gizmo")) as Material; ;
                    dataObject.GameObject.layer = LayerMask.NameToLayer("UI");
                }
                // Adds a selection component keyed by the record's Id, with the object itself as
                // its listed component. UpdateMeshMaterials and DeleteObjectMesh find the renderer
                // through that list.
                SelectableObject selectableObject = dataObject.GameObject.AddComponent<SelectableObject>();
                selectableObject.Initialise(dataObject.Id);
                selectableObject.Components.Add(dataObject.GameObject);
                OutlineObject collisionObject = dataObject.GameObject.AddComponent<OutlineObject>();
                // The outline starts disabled; only its material is set here.
                collisionObject.enabled = false;
                collisionObject.Material = Resources.Load("Materials/FX/Outline/OutlineMaterial") as Material;

                // An existing collider of any type is kept; otherwise a MeshCollider is added.
                if (!dataObject.GameObject.GetComponent<Collider>())
                {
                    dataObject.GameObject.AddComponent<MeshCollider>();
                }
                dataObject.UpdateGameObjectLayer();
                // Materials are bound after the layer update, using the ids stored on the record.
                UpdateMeshMaterials(dataObject as DataObjectMesh);
            }
            else
            {
                if (dataObject.GameObject != null)
                {
                    dataObject.GameObject.SetActive(false);
                }
            }
            objectLoadedCallBack(dataObject);
        }
        else if (dataObject.GetType() == typeof(DataObjectMeshPrimitive))
        {
            // Primitives and facing planes load synchronously, then their stored material ids are
            // applied before the caller's callback runs.
            LoadMeshPrimitive(dataObject as DataObjectMeshPrimitive, dataObjectLoaded =>
            {
                UpdateMeshMaterials(dataObjectLoaded as DataObjectMesh);
                objectLoadedCallBack(dataObjectLoaded);
            });
        }
        else if (dataObject.GetType() == typeof(DataObjectMeshCameraFacingPlane))
        {
            LoadMeshCameraFacingPlane(dataObject as DataObjectMeshCameraFacingPlane, dataObjectLoaded =>
            {
                UpdateMeshMaterials((dataObjectLoaded as DataObjectMesh));
                objectLoadedCallBack(dataObjectLoaded);
            });
        }
        else if (dataObject.GetType() == typeof(DataObjectMeshImported))
        {
            // Imported models call back only after WaitMeshImportedLoaded sees Loaded set, so the
            // sub-objects registered in OnLoad exist at this point. Each one is re-parented to its
            // saved parent through ManagerObjects and has its materials applied.
            LoadMeshImported(dataObject as DataObjectMeshImported, dataObjectLoaded =>
            {
                UpdateMeshMaterials(dataObjectLoaded as DataObjectMesh);

                List<DataObjectMesh> subDataObjects = GetSubObjects(dataObjectLoaded.Id);
                foreach (DataObjectMesh dataObjectImportedSubObject in subDataObjects)
                {
                    ManagerObjects.SetParent(dataObjectImportedSubObject.Id, dataObjectImportedSubObject.GetParentId());
                    UpdateMeshMaterials(dataObjectImportedSubObject);
                }
                objectLoadedCallBack(dataObjectLoaded);
            });
        }
        else
        {
            // Any other exact type, including DataObjectMeshImportedSubObject, is reported as a
            // null result.
            objectLoadedCallBack(null);
        }
    }

    private void LoadMeshPrimitive(DataObjectMeshPrimitive dataObjectMeshPrimitive, ManagerObjects.ObjectLoaded objectLoadedCallBack)
    {
        // Loaded is cleared while the GameObject is rebuilt and set again at the end.
        dataObjectMeshPrimitive.Loaded = false;
        // Each enum value maps to the Unity primitive of the same name.
        switch (dataObjectMeshPrimitive.PrimitiveType)
        {
            case DataObjectMeshPrimitive.PrimitiveTypes.Plane:
                dataObjectMeshPrimitive.GameObject = GameObject.CreatePrimitive(PrimitiveType.Plane);
                break;
            case DataObjectMeshPrimitive.PrimitiveTypes.Quad:
                dataObjectMeshPrimitive.GameObject = GameObject.CreatePrimitive(PrimitiveType.Quad);
                break;
            case DataObjectMeshPrimitive.PrimitiveTypes.Cube:
                dataObjectMeshPrimitive.GameObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
                break;
            case DataObjectMeshPrimitive.PrimitiveTypes.Sphere:
                dataObjectMeshPrimitive.GameObject = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                break;
            case DataObjectMeshPrimitive.PrimitiveTypes.Capsule:
                dataObjectMeshPrimitive.GameObject = GameObject.CreatePrimitive(PrimitiveType.Capsule);
                break;
            case DataObjectMeshPrimitive.PrimitiveTypes.Cylinder:
                dataObjectMeshPrimitive.GameObject = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                break;
        }
        dataObjectMeshPrimitive.GameObject.name = dataObjectMeshPrimitive.GetSettingName().Value;
        // Parented under this manager, like every mesh GameObject this class builds.
        dataObjectMeshPrimitive.GameObject.transform.parent = transform;

        dataObjectMeshPrimitive.SelectableObject = dataObjectMeshPrimitive.GameObject.AddComponent<SelectableObject>();
        dataObjectMeshPrimitive.SelectableObject.Initialise(dataObjectMeshPrimitive.Id);
        dataObjectMeshPrimitive.SelectableObject.Components.Add(dataObjectMeshPrimitive.GameObject);

        OutlineObject collisionObject = dataObjectMeshPrimitive.GameObject.AddComponent<OutlineObject>();
        collisionObject.enabled = false;
        collisionObject.Material = Resources.Load("Materials/FX/Outline/OutlineMaterial") as Material;
        // Transform settings are applied after the outline is set up and before the layer update.
        dataObjectMeshPrimitive.SetObjectPropertyTransform();

        // Create Material
        dataObjectMeshPrimitive.UpdateGameObjectLayer();
        // A primitive with no material gets a new lit opaque material named after it, such as
        // "Material Mesh 1 - Cube", and that material's id becomes slot 0.
        if (dataObjectMeshPrimitive.MaterialIds.Count == 0)
        {
            DataMaterial dataMaterial = ManagerMaterials.AddDataMaterial(typeof(DataMaterialLitOpaque));
            dataMaterial.GetSettingName().Value = "Material " + dataObjectMeshPrimitive.GetSettingName().Value;
            dataObjectMeshPrimitive.MaterialIds.Add(dataMaterial.Id);
            ManagerMaterials.LoadMaterial(dataMaterial.Id);
        }
        else
        {
            // When the saved id is unknown to ManagerMaterials, a fresh lit opaque material is
            // created and given the saved Id, so the reference in MaterialIds resolves again. Only
            // slot 0 is checked.
            if (ManagerMaterials.GetDataMaterial(dataObjectMeshPrimitive.MaterialIds[0]) == null) // Project loading
            {
                // Make sure Material is present
                DataMaterial dataMaterial = ManagerMaterials.AddDataMaterial(typeof(DataMaterialLitOpaque));
                dataMaterial.GetSettingName().Value = "Material " + dataObjectMeshPrimitive.GetSettingName().Value;
                dataMaterial.Id = dataObjectMeshPrimitive.MaterialIds[0];
                ManagerMaterials.LoadMaterial(dataMaterial.Id);
            }
        }
        dataObjectMeshPrimitive.Loaded = true;

        // The object list is notified before the caller's callback runs.
        ManagerObjects.OnObjectListModified(dataObjectMeshPrimitive);
        objectLoadedCallBack(dataObjectMeshPrimitive);
    }

    private void LoadMeshCameraFacingPlane(DataObjectMeshCameraFacingPlane dataObjectMeshCameraFacingPlane, ManagerObjects.ObjectLoaded objectLoadedCallBack)
    {
        dataObjectMeshCameraFacingPlane.Loaded = false;
        // The prefab instance already carries its SelectableObject, so it is fetched rather than
        // added.
        dataObjectMeshCameraFacingPlane.GameObject = Instantiate(Resources.Load("Objects/CameraFacingPlane")) as GameObject;
        dataObjectMeshCameraFacingPlane.GameObject.name = dataObjectMeshCameraFacingPlane.GetSettingName().Value;
        dataObjectMeshCameraFacingPlane.GameObject.transform.parent = transform;

        dataObjectMeshCameraFacingPlane.SelectableObject = dataObjectMeshCameraFacingPlane.GameObject.GetComponent<SelectableObject>();
        dataObjectMeshCameraFacingPlane.SelectableObject.Initialise(dataObjectMeshCameraFacingPlane.Id);

        DataMaterial dataMaterialChromaKeyer;
        // Follows the same pattern as primitives but with a chroma keyer material: one is created
        // when no id is stored, or recreated under the saved id when that id is unknown.
        if (dataObjectMeshCameraFacingPlane.MaterialIds.Count == 0)
        {
            dataMaterialChromaKeyer = ManagerMaterials.AddDataMaterial(typeof(DataMaterialChromaKeyer));
            dataMaterialChromaKeyer.GetSettingName().Value = "Material " + dataObjectMeshCameraFacingPlane.GetSettingName().Value;
            dataObjectMeshCameraFacingPlane.MaterialIds.Add(dataMaterialChromaKeyer.Id);

        }
        else
        {
            if (ManagerMaterials.GetDataMaterial(dataObjectMeshCameraFacingPlane.MaterialIds[0]) == null) // Project loading
            {
                // Make sure material is present
                dataMaterialChromaKeyer = ManagerMaterials.AddDataMaterial(typeof(DataMaterialChromaKeyer));
                dataMaterialChromaKeyer.GetSettingName().Value = "Material " + dataObjectMeshCameraFacingPlane.GetSettingName().Value;
                dataMaterialChromaKeyer.Id = dataObjectMeshCameraFacingPlane.MaterialIds[0];

            }
        }
        // Read again by id so the variable holds the material in every branch, including the one
        // where the stored id already resolved and nothing was created.
        dataMaterialChromaKeyer = ManagerMaterials.GetDataMaterial(dataObjectMeshCameraFacingPlane.MaterialIds[0]);

        // Add Chromakey graph
        dataObjectMeshCameraFacingPlane.MaterialScriptChromaKeyer = dataObjectMeshCameraFacingPlane.GameObject.AddComponent<MaterialScriptChromaKeyer>();
        // Find reflection mask
        Transform[] sons = dataObjectMeshCameraFacingPlane.GameObject.GetComponentsInChildren<Transform>();
        // Every Transform in the hierarchy, the root included, is checked by name. If several are
        // named ReflectionMask, the last one visited is kept.
        foreach (Transform son in sons)
        {
            if (son.name == "ReflectionMask")
            {
                dataObjectMeshCameraFacingPlane.MaterialScriptChromaKeyer.ReflectionMask = son.gameObject;
            }
        }

        // The script is initialised with the object id and the material id only after its
        // ReflectionMask has been assigned.
        dataObjectMeshCameraFacingPlane.MaterialScriptChromaKeyer.Initialize(dataObjectMeshCameraFacingPlane.Id, dataMaterialChromaKeyer.Id);
        dataObjectMeshCameraFacingPlane.SetObjectPropertyTransform();
        // The size property is applied on top of the transform.
        dataObjectMeshCameraFacingPlane.SetObjectProperty(dataObjectMeshCameraFacingPlane.GetPropertySize());
        dataObjectMeshCameraFacingPlane.UpdateGameObjectLayer();
        dataObjectMeshCameraFacingPlane.Loaded = true;
        ManagerObjects.OnObjectListModified(dataObjectMeshCameraFacingPlane);
        objectLoadedCallBack(dataObjectMeshCameraFacingPlane);
    }

    private void LoadMeshImported(DataObjectMeshImported dataObjectMeshImported, ManagerObjects.ObjectLoaded objectLoadedCallBack)
    {
        // Cleared first so WaitMeshImportedLoaded cannot finish at once for a record that was
        // loaded before.
        dataObjectMeshImported.Loaded = false;
        ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Loading Object " + dataObjectMeshImported.GetSettingName().Value);

        // Create GameObject
        dataObjectMeshImported.GameObject = new GameObject(dataObjectMeshImported.GetSettingName().Value);
        // The empty wrapper carries a SelectableObject holding the record's Id. OnLoad reads the
        // Id back from this wrapper to find the record.
        dataObjectMeshImported.GameObject.transform.parent = transform;
        dataObjectMeshImported.GameObject.AddComponent<SelectableObject>().Initialise(dataObjectMeshImported.Id);

        AssetLoaderOptions assetLoaderOptions = AssetLoader.CreateDefaultLoaderOptions();

        // Legacy animations; no cameras or lights; textures loaded by TriLib rather than Unity's
        // native loader and forced to power-of-two sizes; materials imported and unused textures
        // discarded.
        assetLoaderOptions.AnimationType = TriLibCore.General.AnimationType.Legacy;
        assetLoaderOptions.ImportCameras = false;
        assetLoaderOptions.ImportLights = false;
        assetLoaderOptions.UseUnityNativeTextureLoader = false;
        assetLoaderOptions.ForcePowerOfTwoTextures = true;
        assetLoaderOptions.ImportMaterials = true;
        assetLoaderOptions.DiscardUnusedTextures = true;


        // Load Model
        AssetLoader.LoadModelFromFile(
            dataObjectMeshImported.FileName,
            OnLoad,
            OnMaterialsLoad,
            OnProgress,
            error =>
            {
                // The error path also sets Loaded, so the waiting coroutine ends and the caller is
                // still called back with the record.
                OnError(error);
                dataObjectMeshImported.Loaded = true;
            },
            dataObjectMeshImported.GameObject,
            assetLoaderOptions
        );
        // Started right after the load begins. It releases the callback when OnMaterialsLoad or
        // the error handler sets Loaded.
        StartCoroutine(WaitMeshImportedLoaded(dataObjectMeshImported, objectLoadedCallBack));
    }

    private IEnumerator WaitMeshImportedLoaded(DataObjectMeshImported dataObjectMeshImported, ManagerObjects.ObjectLoaded objectLoadedCallBack)
    {
        // Checked once per frame.
        yield return new WaitUntil(() => dataObjectMeshImported.Loaded == true);
        objectLoadedCallBack(dataObjectMeshImported);
    }

    private void OnLoad(AssetLoaderContext assetLoaderContext)
    {
        // The record is found through the Id stored on the wrapper's SelectableObject in
        // LoadMeshImported.
        Guid dataObjectId = assetLoaderContext.WrapperGameObject.GetComponent<SelectableObject>().DataObjectId;
        DataObject dataObject = ManagerObjects.GetDataObject(dataObjectId);

        // Moves the loaded root one place earlier among its siblings.
        assetLoaderContext.RootGameObject.transform.SetSiblingIndex(assetLoaderContext.RootGameObject.transform.GetSiblingIndex() - 1);

        // Unity destroys objects at the end of the frame. The record's GameObject is switched to
        // the loaded root here, and the root is re-parented under this manager before the wrapper
        // is actually removed.
        Destroy(dataObject.GameObject);
        dataObject.GameObject = assetLoaderContext.RootGameObject;
        // Despite its name, this is the world position. It is captured before re-parenting and
        // restored afterwards, so the model stays where it was loaded and only its local values
        // change.
        Vector3 localPosition = dataObject.GameObject.transform.position;
        dataObject.GameObject.transform.parent = transform;
        dataObject.GameObject.transform.position = localPosition;
        // The resulting local position, rotation and scale become the record's properties and are
        // applied back.
        dataObject.SetObjectPropertyPosition(dataObject.GameObject.transform.localPosition);
        dataObject.SetObjectPropertyRotation(dataObject.GameObject.transform.localRotation.eulerAngles);
        dataObject.SetObjectPropertyScale(dataObject.GameObject.transform.localScale);
        dataObject.SetObjectPropertyTransform();

        dataObject.GameObject.transform.parent = transform;
        dataObject.SetObjectPropertyTransform();

        // The root gets its own SelectableObject with the same Id, and OnMaterialsLoad reads the
        // Id from it.
        dataObject.SelectableObject = dataObject.GameObject.AddComponent<SelectableObject>();
        dataObject.SelectableObject.Initialise(dataObjectId);

        // A root with a renderer becomes its own selectable component. It gets a BoxCollider for
        // skinned meshes or a MeshCollider otherwise, plus a disabled outline. A root with no
        // renderer instead gets a GizmoGroup instance as a child, registered as its component.
        if (dataObject.GameObject.TryGetComponent(out Renderer _))
        {
            if (dataObject.GameObject.TryGetComponent(out SkinnedMeshRenderer smr))
            {
                dataObject.GameObject.AddComponent<BoxCollider>();
            }
            else
            {
                dataObject.GameObject.AddComponent<MeshCollider>();
            }
            dataObject.SelectableObject.Components.Add(dataObject.GameObject);
            OutlineObject collisionObject = dataObject.GameObject.AddComponent<OutlineObject>();
            collisionObject.enabled = false;
            collisionObject.Material = Resources.Load("Materials/FX/Outline/OutlineMaterial") as Material;
        }
        else
        {
            GameObject go = Instantiate(Resources.Load("Objects/GizmoGroup"), dataObject.GameObject.transform) as GameObject;
            dataObject.SelectableObject.Components.Add(go);
        }
        dataObject.SetObjectPropertyTransform();
        dataObject.UpdateGameObjectLayer();


        // Sub Objects
        foreach (KeyValuePair<GameObject, string> kvp in assetLoaderContext.GameObjectPaths)
        {
            // GameObjectPaths maps each loaded GameObject to its path in the model hierarchy, and
            // every entry except the root becomes a sub-object.
            if (kvp.Key != dataObject.GameObject)
            {
                // A sub-object saved with the project is matched by imported Id and path. It gets
                // the new GameObject and is shown or hidden according to its Deleted flag.
                DataObjectMeshImportedSubObject dataObjectMeshImportedSubObject = ManagerObjects.GetDataObjectMeshImportedSubObject(dataObjectId, kvp.Value) as DataObjectMeshImportedSubObject;
                if (dataObjectMeshImportedSubObject != null)
                {
                    dataObjectMeshImportedSubObject.GameObject = kvp.Key;
                    dataObjectMeshImportedSubObject.SetObjectPropertyTransform();
                    dataObjectMeshImportedSubObject.UpdateGameObjectLayer();
                    dataObjectMeshImportedSubObject.GameObject.SetActive(!dataObjectMeshImportedSubObject.Deleted);
                }
                else
                {
                    // Add SubObject
                    Guid parentId = dataObjectId;
                    string parentPath = string.Empty;
                    // The parent path drops the last segment: for "Root/Arm/Hand" the last slash
                    // is at index 8, giving "Root/Arm". With no slash, or a slash only at index 0,
                    // the path stays empty.
                    int index = kvp.Value.LastIndexOf("/");
                    if (index > 0)
                    {
                        parentPath = kvp.Value[..index];
                    }
                    // If no sub-object is registered under the parent path, the imported record
                    // stays the parent. A parent added in this loop is only found if its entry
                    // came earlier in GameObjectPaths.
                    DataObjectMesh dataObjectImported = ManagerObjects.GetDataObjectMeshImportedSubObject(dataObjectId, parentPath);
                    if (dataObjectImported != null)
                    {
                        parentId = dataObjectImported.Id;
                    }
                    dataObjectMeshImportedSubObject = new DataObjectMeshImportedSubObject
                    {
                        GameObject = kvp.Key,
                        GameObjectPath = kvp.Value,
                        ImportedMeshId = dataObjectId
                    };
                    dataObjectMeshImportedSubObject.Initialize();
                    dataObjectMeshImportedSubObject.GetSettingParentId().Value = parentId;
                    // A new sub-object is named after its GameObject, such as "Imported Sub Mesh
                    // Hand". It is added to Meshes so that LoadMeshes and GetSubObjects can see
                    // it.
                    dataObjectMeshImportedSubObject.GetSettingName().Value = "Imported Sub Mesh " + dataObjectMeshImportedSubObject.GameObject.name;
                    dataObjectMeshImportedSubObject.SetPropertiesFromObject();
                    dataObjectMeshImportedSubObject.SetSettingsFromObject();
                    Meshes.Add(dataObjectMeshImportedSubObject);
                }
                // Saved and new sub-objects alike get a SelectableObject and the same renderer,
                // collider, outline or gizmo setup as the root.
                dataObjectMeshImportedSubObject.SelectableObject = dataObjectMeshImportedSubObject.GameObject.AddComponent<SelectableObject>();
                dataObjectMeshImportedSubObject.SelectableObject.Initialise(dataObjectMeshImportedSubObject.Id);
                if (dataObjectMeshImportedSubObject.GameObject.TryGetComponent(out Renderer _))
                {
                    if (dataObjectMeshImportedSubObject.GameObject.TryGetComponent(out SkinnedMeshRenderer smr))
                    {
                        dataObjectMeshImportedSubObject.GameObject.AddComponent<BoxCollider>();
                    }
                    else
                    {
                        dataObjectMeshImportedSubObject.GameObject.AddComponent<MeshCollider>();
                    }
                    dataObjectMeshImportedSubObject.SelectableObject.Components.Add(dataObjectMeshImportedSubObject.GameObject);
                    OutlineObject collisionObject = dataObjectMeshImportedSubObject.GameObject.AddComponent<OutlineObject>();
                    collisionObject.enabled = false;
                    collisionObject.Material = Resources.Load("Materials/FX/Outline/OutlineMaterial") as Material;
                }
                else
                {
                    GameObject go = Instantiate(Resources.Load("Objects/GizmoGroup"), dataObjectMeshImportedSubObject.GameObject.transform) as GameObject;
                    dataObjectMeshImportedSubObject.SelectableObject.Components.Add(go);
                }
                dataObjectMeshImportedSubObject.SetObjectPropertyTransform();
                dataObjectMeshImportedSubObject.UpdateGameObjectLayer();
            }
        }

        // Animations
        Animation animation = dataObject.GameObject.GetComponent<Animation>();
        // Only an Animation component on the root is handled. An existing DataAnimation with the
        // same source name is reused; otherwise one is added.
        if (animation != null)
        {
            animation.enabled = true;

            DataAnimation dataAnimation = ManagerObjects.GetObjectAnimations(dataObjectId).Find(dataAnimation => dataAnimation.SourceName == animation.name);

            if (dataAnimation == null)
            {
                dataAnimation = ManagerAnimations.AddAnimation(dataObjectId, animation);
            }
            // The imported component is attached whether the DataAnimation was found or added.
            dataAnimation.ImportedAnimation = animation;
            // Do not load Animation(s) on FBX files.;
            if (!ManagerProject.IsFbxfile)
            {
                ManagerAnimations.LoadAnimation(dataAnimation.Id);
            }
            // IsFbxfile suppresses LoadAnimation for this model and is reset right afterwards, but
            // only on this path, so a model without an Animation leaves the flag as it was.
            ManagerProject.IsFbxfile = false;
        }

        // Set Progression
        string statusMessage = ManagerApplication.DataApplication.GetLanguage() == "FR" ? "Modèle chargé, chargement des matériaux" : "Model loaded. Loading materials.";
        // Language "FR" selects the French message; any other value selects the English one.
        ManagerUI.MainWindow.StatusDisplay.DisplayMessage(statusMessage);
    }

    private void OnMaterialsLoad(AssetLoaderContext assetLoaderContext)
    {
        // The Id comes from the SelectableObject that OnLoad added to the root.
        Guid dataObjectId = assetLoaderContext.RootGameObject.GetComponent<SelectableObject>().DataObjectId;
        DataObject dataObject = ManagerObjects.GetDataObject(dataObjectId);
        // Components lists the root itself when it has a renderer, or the GizmoGroup instance when
        // it has none.
        List<GameObject> subgameObjects = dataObject.GameObject.GetComponent<SelectableObject>().Components;
        // No stored material ids means a fresh import. Every non-gizmo slot gets a copy of its
        // material and a DataMaterial, reusing one already registered under the same source name,
        // so two meshes sharing a material share one entry.
        if ((dataObject as DataObjectMesh).MaterialIds.Count == 0) // Not loaded from Taltetix file
        {
            foreach (GameObject subGameObject in subgameObjects)
            {
                if (subGameObject.TryGetComponent(out Renderer renderer))
                {
                    Material[] materials = renderer.materials;
                    Material[] myNewMaterial = new Material[materials.Length];
                    for (int i = 0; i < materials.Length; i++)
                    {
                        Material material = materials[i];
                        // Gizmo-named materials keep their slot unchanged and get no id.
                        if (!material.name.Contains("Gizmo"))
                        {
                            Material newMaterial = new Material(material);
                            myNewMaterial[i] = newMaterial;
                            Texture texture = newMaterial.mainTexture;
                            Debug.Log("Material " + newMaterial.name + " assigned to " + renderer.gameObject.name + ", Texture: " + (texture != null ? texture.name : "none"));
                            DataMaterial dataMaterial = ManagerMaterials.Materials.Find(dataMaterial => dataMaterial.SourceName == material.name);
                            if (dataMaterial == null)
                            {
                                dataMaterial = ManagerMaterials.AddDataMaterial(newMaterial);
                            }
                            (dataObject as DataObjectMesh).MaterialIds.Add(dataMaterial.Id);
                            // Ids are appended in slot order, renderer after renderer.
                            ManagerMaterials.LoadMaterial(dataMaterial.Id);
                        }
                        else
                        {
                            myNewMaterial[i] = material;
                        }

                    }
                    // The edited array is written back to the renderer in a single assignment.
                    renderer.materials = myNewMaterial;
                }
            }
        }
        else // assign materials from taltetix file
        {
            foreach (GameObject subGameObject in subgameObjects)
            {
                if (subGameObject.TryGetComponent(out Renderer renderer))
                {
                    // Saved ids map by index to renderer slots, so slot i must exist for every
                    // stored id. Imported materials take the renderer's material at that slot, and
                    // Loaded is cleared so that LoadMaterial rebuilds each one.
                    for (int i = 0; i < (dataObject as DataObjectMesh).MaterialIds.Count; i++)
                    {
                        // Set Material
                        if (!renderer.materials[i].name.Contains("Gizmo"))
                        {
                            DataMaterial dataMaterial = ManagerMaterials.GetDataMaterial((dataObject as DataObjectMesh).MaterialIds[i]);
                            if (dataMaterial.Imported)
                            {
                                dataMaterial.Material = renderer.materials[i];
                            }
                            dataMaterial.Loaded = false;
                            ManagerMaterials.LoadMaterial(dataMaterial.Id);
                        }
                    }
                }
            }
        }

        // Sub-objects go through the same two cases, with two differences. Fresh imports register
        // the renderer's material itself rather than a copy. The gizmo check on saved ids uses the
        // DataMaterial's name.
        foreach (DataObjectMesh datumObject in ManagerObjects.GetDataObjectMeshImportedSubObjects(dataObjectId))
        {
            List<GameObject> subgameObjectsSub = datumObject.GameObject.GetComponent<SelectableObject>().Components;
            if (datumObject.MaterialIds.Count == 0) // Not loaded from Taltetix file
            {
                foreach (GameObject subGameObject in subgameObjectsSub)
                {
                    if (subGameObject.TryGetComponent(out Renderer renderer))
                    {
                        foreach (Material material in renderer.materials)
                        {
                            if (!material.name.Contains("Gizmo"))
                            {
                                DataMaterial dataMaterial = ManagerMaterials.Materials.Find(dataMaterial => dataMaterial.SourceName == material.name);
                                if (dataMaterial == null)
                                {
                                    dataMaterial = ManagerMaterials.AddDataMaterial(material);
                                }
                                ManagerMaterials.LoadMaterial(dataMaterial.Id);
                                datumObject.MaterialIds.Add(dataMaterial.Id);
                            }
                        }

                    }
                }
            }
            else  // assign materials from taltetix file
            {
                foreach (GameObject subGameObject in subgameObjectsSub)
                {
                    if (subGameObject.TryGetComponent(out Renderer renderer))
                    {
                        for (int i = 0; i < datumObject.MaterialIds.Count; i++)
                        {
                            DataMaterial dataMaterial = ManagerMaterials.GetDataMaterial(datumObject.MaterialIds[i]);
                            if (!dataMaterial.GetName().Contains("Gizmo"))
                            {
                                dataMaterial.Material = renderer.materials[i];
                                // Set Material
                                if (dataMaterial.Imported)
                                {
                                    dataMaterial.Material = renderer.materials[i];
                                }

                                dataMaterial.Loaded = false;
                                ManagerMaterials.LoadMaterial(dataMaterial.Id);
                            }
                        }
                    }
                }
            }
        }

        string statusMessage = ManagerApplication.DataApplication.GetLanguage() == "FR" ? "Materiaux chargés. Modèle complètement chargé" : "Materials loaded. Model fully loaded.";
        ManagerUI.MainWindow.StatusDisplay.DisplayMessage(statusMessage);
        // Setting Loaded here releases WaitMeshImportedLoaded for this record.
        ManagerObjects.GetDataObject(dataObjectId).Loaded = true;
        ManagerObjects.OnObjectListModified(dataObject);
    }

    private void OnProgress(AssetLoaderContext assetLoaderContext, float progress)
    {
        // {0:P} shows the progress fraction as a percentage, so 0.5 appears as about 50.00 %, with
        // spacing set by the current culture.
        string statusMessage = ManagerApplication.DataApplication.GetLanguage() == "FR" ? string.Format("Chargement du modèle: {0:P}", progress) : string.Format("Loading model: {0:P}", progress);
        ManagerUI.MainWindow.StatusDisplay.DisplayMessage(statusMessage);
    }

    private void OnError(IContextualizedError obj)
    {
        // Shows the inner exception of the TriLib error. The waiting coroutine is released by the
        // lambda in LoadMeshImported, not here.
        string statusMessage = ManagerApplication.DataApplication.GetLanguage() == "FR" ? string.Format("Une erreur est survenue lors du chargement du modèle: {0}", obj.GetInnerException()) : string.Format("An error occurred while loading your Model: {0}", obj.GetInnerException());
        ManagerUI.MainWindow.StatusDisplay.DisplayMessage(statusMessage);
    }

    public void DeleteMeshImported(Guid dataImportedMeshId)
    {
        DataObjectMesh dataObject = ManagerObjects.GetDataObject(dataImportedMeshId) as DataObjectMesh;
        // Does nothing when the id is unknown or does not belong to a mesh record.
        if (dataObject != null)
        {
            // Delete Animaions
            foreach (Guid animationId in dataObject.AnimationIds)
            {
                // Animations listed on the record are deleted first.
                ManagerAnimations.DeleteAnimation(animationId);
            }

            List<DataObjectMesh> subDataObjectMeshes = ManagerObjects.GetDataObjectMeshImportedSubObjects(dataImportedMeshId);
            for (int i = 0; i < subDataObjectMeshes.Count; i++)
            {
                // Remove parent from children
                List<DataObject> children = ManagerObjects.GetDataObjectChildren(subDataObjectMeshes[i].Id);
                // Objects parented to a sub-object are detached to no parent before that
                // sub-object is removed.
                foreach (DataObject child in children)
                {
                    ManagerObjects.SetParent(child.Id, Guid.Empty);
                }
                Destroy(subDataObjectMeshes[i].GameObject);
                for (int j = 0; j < subDataObjectMeshes[i].MaterialIds.Count; j++)
                {
                    // Each material id listed on the sub-object is passed to DeleteMaterial.
                    ManagerMaterials.DeleteMaterial(subDataObjectMeshes[i].MaterialIds[j]);
                }
                Meshes.Remove(subDataObjectMeshes[i]);
            }
            // The root is handled the same way, after all its sub-objects are removed.
            Destroy(dataObject.GameObject);
            for (int j = 0; j < dataObject.MaterialIds.Count; j++)
            {
                ManagerMaterials.DeleteMaterial(dataObject.MaterialIds[j]);
            }

            Meshes.Remove(dataObject);
        }
    }

    private void UpdateMeshMaterials(DataObjectMesh dataObjectMesh)
    {
        // Does nothing for a null record or one without a GameObject.
        if (dataObjectMesh != null && dataObjectMesh.GameObject != null)
        {
            List<GameObject> subgameobjects = dataObjectMesh.GameObject.GetComponent<SelectableObject>().Components;
            if (dataObjectMesh.GetType() == typeof(DataObjectMeshCameraFacingPlane)) // Special case camera facing plane
            {
                // Facing planes use only slot 0, loaded on demand. It goes to the renderer on the
                // third entry of the prefab's SelectableObject component list, if that entry has a
                // renderer.
                DataMaterialChromaKeyer dataMaterial = ManagerMaterials.GetDataMaterial(dataObjectMesh.MaterialIds[0]) as DataMaterialChromaKeyer;
                if (dataMaterial.Material == null)
                {
                    ManagerMaterials.LoadMaterial(dataMaterial.Id);
                }
                Renderer renderer = subgameobjects[2].GetComponent<Renderer>();
                if (renderer != null)
                {
                    renderer.material = dataMaterial.Material;
                }
            }
            else
            {
                foreach (GameObject subgameobject in subgameobjects)
                {
                    Renderer renderer = subgameobject.GetComponent<Renderer>();
                    if (renderer)
                    {
                        // renderer.materials returns a copy of the array, so each change is
                        // written back with an assignment.
                        Material[] materials = renderer.materials;
                        // Id i maps to slot i on every renderer in Components. An id with no
                        // material record is skipped and leaves that slot as it was.
                        for (int i = 0; i < dataObjectMesh.MaterialIds.Count; i++)
                        {
                            DataMaterial dataMaterial = ManagerMaterials.GetDataMaterial(dataObjectMesh.MaterialIds[i]);
                            if (dataMaterial != null)
                            {
                                // A missing Material instance is loaded before it is assigned.
                                if (dataMaterial.Material == null)
                                {
                                    ManagerMaterials.LoadMaterial(dataObjectMesh.MaterialIds[i]);
                                }
                                materials[i] = dataMaterial.Material;
                                renderer.materials = materials;
                                // Subscribes so that an edit to the material re-runs SetMaterial
                                // for every slot that uses it.
                                dataMaterial.MaterialChanged += OnMaterialChanged;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces the material id at surfaceIndex. The index must already exist in MaterialIds,
    /// because the list indexer is used rather than Add.
    /// </summary>
    public void SetMaterial(Guid dataObjectMeshId, int surfaceIndex, Guid dataMaterialId)
    {
        DataObjectMesh dataObjectMesh = ManagerObjects.GetDataObject(dataObjectMeshId) as DataObjectMesh;
        if (dataObjectMesh.MaterialIds.Count > 0)
        {
            if (surfaceIndex < dataObjectMesh.MaterialIds.Count)
            {
                DataMaterial dataMaterialPrevious = ManagerMaterials.GetDataMaterial(dataObjectMesh.MaterialIds[surfaceIndex]);
                if (dataMaterialPrevious != null)
                {
                    // The old material's handler is removed before the id changes;
                    // UpdateMeshMaterials then subscribes to the new material.
                    dataMaterialPrevious.MaterialChanged -= OnMaterialChanged;
                }
            }
        }
        dataObjectMesh.MaterialIds[surfaceIndex] = dataMaterialId;
        UpdateMeshMaterials(dataObjectMesh);
        // The record is told about the new material after the renderers have been updated.
        dataObjectMesh.OnNewDataMaterial(surfaceIndex, dataMaterialId);
    }

    private void OnMaterialChanged(object obj, EventArgs args)
    {
        // The sender is expected to be the DataMaterial that changed.
        Guid materialId = (obj as DataMaterial).Id;
        // Every mesh slot holding this id has it re-applied through SetMaterial. This subscribes
        // again through UpdateMeshMaterials and pushes the current Material instance to the
        // renderers.
        foreach (DataObjectMesh dataObjectMesh in Meshes)
        {
            for (int i = 0; i < dataObjectMesh.MaterialIds.Count; i++)
            {
                if (dataObjectMesh.MaterialIds[i] == materialId)
                {
                    SetMaterial(dataObjectMesh.Id, i, materialId);
                }
            }
        }

    }
    private List<DataObjectMesh> GetSubObjects(Guid dataObjectImportedId)
    {
        // Keeps records of exactly the DataObjectMeshImportedSubObject type whose ImportedMeshId
        // matches the given id.
        return Meshes.FindAll(dataObjectMesh => dataObjectMesh.GetType() == typeof(DataObjectMeshImportedSubObject)).FindAll(dataObjectImportedSubObject => (dataObjectImportedSubObject as DataObjectMeshImportedSubObject).ImportedMeshId == dataObjectImportedId);
    }

    public DataObjectMesh GetDataObjectMesh(Guid dataObjectMeshId)
    {
        // Returns null when no record has the id.
        return Meshes.Find(mesh => mesh.Id == dataObjectMeshId);
    }

    public void DeleteObjectMesh(Guid dataObjectId)
    {
        DataObjectMesh dataObjectMesh = GetDataObjectMesh(dataObjectId);
        if (dataObjectMesh != null)
        {
            // A facing plane closes its chroma keyer script before its GameObjects are destroyed.
            if (dataObjectMesh.GetType() == typeof(DataObjectMeshCameraFacingPlane))
            {
                (dataObjectMesh as DataObjectMeshCameraFacingPlane).MaterialScriptChromaKeyer.Close();
            }
            // The null-conditional chain makes the loop bound null when SelectableObject or
            // Components is missing; i < null is false, so the loop is skipped. Otherwise every
            // registered component GameObject is destroyed.
            for (int i = 0; i < dataObjectMesh.SelectableObject?.Components?.Count; i++)
            {
                Destroy(dataObjectMesh.SelectableObject.Components[i]);
            }
            // Material records are left in ManagerMaterials here, unlike in DeleteMeshImported.
            Destroy(dataObjectMesh.GameObject);
            Meshes.Remove(dataObjectMesh);
        }
    }
}
