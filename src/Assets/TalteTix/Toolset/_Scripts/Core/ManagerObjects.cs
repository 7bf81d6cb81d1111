/*
 * Acts as the front door for every scene DataObject. It holds no object list of its own: it picks
 * a per-kind manager by the object's runtime type (groups, meshes, light fixtures, virtual
 * cameras, targets, dollies) and merges those managers' lists plus the addressable UI lists for
 * lookups. Loading and deleting run as coroutines on this MonoBehaviour, so their results arrive
 * later through an ObjectLoaded callback or the ObjectsListChanged event. Parent links are stored
 * as a parent-id setting on each object and mirrored onto GameObject transforms by
 * SetGameObjectParent; objects with no usable parent sit under this manager's own transform.
 * Selection changes, list changes and hierarchy changes are announced through three events, and
 * LoadHierarchy must run only after every object has been loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using TalteTix;
using Unity.XR.CoreUtils;

/// <summary>
/// Adding a new kind of DataObject means extending each type dispatch below: add, load, delete,
/// restore, clone, GetDataObject, GetDataObjectChildren and GetDataObjects each keep their own list
/// of kinds.
/// </summary>
public class ManagerObjects : Manager
{
    // *** PROPERTIES ***
    public delegate void ObjectLoaded(DataObject dataObject);
    public delegate void ObjectsLoaded();

    /// <summary>
    /// Backing field for the selection; Guid.Empty is written to it to clear the selection, and
    /// GetDataObjectSelected resolves it on each call.
    /// </summary>
    private System.Guid dataObjectSelectedId;
    public System.Guid DataObjectSelectedId // Temporary property.
    {
        set { 
            // The field is stored first so that handlers reading GetDataObjectSelected see the new
            // selection.
            dataObjectSelectedId = value;
            // Raised on every assignment, even when the id is unchanged; the sender is the
            // resolved object, which is null when the id matches no object.
            ObjectSelectedChanged?.Invoke(GetDataObjectSelected(), null);
        }
        get { return dataObjectSelectedId; }
    }
    public bool DraggingObject { get; set; } // Temporary property.

    public bool LocalTransform;
   
    // *** EVENT ***
    public event System.EventHandler ObjectsListChanged;
    /// <summary>
    /// Raised only from the DataObjectSelectedId setter.
    /// </summary>
    public event System.EventHandler ObjectSelectedChanged;
    /// <summary>
    /// Raised by SetParent and SetTargetParent with the child object as sender, including when the
    /// requested parent was refused.
    /// </summary>
    public event System.EventHandler HierarchyChanged;

    // *** INITIALIZATION ***
    public override void Initialize()
    {
        // The sibling managers are resolved before the manager is flagged as initialized, because
        // nearly every method below reaches into them.
        FindManagers();
        Initialized = true;
    }

    /// <summary>
    /// Add a DataObject to the list, instantiate a GameObject and get all components attached.
    /// </summary>
    /// <param name="dataObjectType">Type of DataObject. Must be a non abstract type witch inheritate from DataObject</param>
    /// <returns>Created DataObject</returns>
    public DataObject AddDataObject(System.Type dataObjectType) {
       // Groups, camera-facing planes, cameras, targets and dollies are matched by exact type, so
       // their subclasses fall through to the null at the end.
       if (dataObjectType == typeof(DataObjectGroup))
        {
            return ManagerObjectsGroups.AddGroup();
        }
        else if (dataObjectType == typeof(DataObjectMeshCameraFacingPlane))
        {
            return ManagerObjectsMeshes.AddObjectMeshCameraFacingPlane();
        }
        else if (dataObjectType.IsSubclassOf(typeof(DataObjectLight)) || dataObjectType.IsSubclassOf(typeof(LightFixture)))
        {
            return ManagerObjectsLightFixtures.AddLightFixture(dataObjectType);
        } else if (dataObjectType == typeof(DataObjectVirtualCamera))
        {
            return ManagerObjectsVirtualCameras.AddObjectVirtualCamera(null);
        } else if (dataObjectType == typeof(DataObjectTarget))
        {
            return ManagerObjectsTargets.AddTarget();
        } else if (dataObjectType == typeof(DataObjectDolly))
        {
            return ManagerObjectsDolly.AddDolly();
        }

        // Any type not matched above returns null; primitive meshes and imported meshes are
        // created through the two overloads below instead.
        return null;
    }

    /// <summary>
    /// Add a MeshPrimitive
    /// </summary>
    /// <param name="primitiveType"></param>
    /// <returns></returns>
    public DataObject AddDataObject(DataObjectMeshPrimitive.PrimitiveTypes primitiveType)
    {
        return ManagerObjectsMeshes.AddObjectMeshPrimitive(primitiveType);
    }

    /// <summary>
    /// Add an imported Mesh
    /// </summary>
    /// <param name="filepath"></param>
    public void AddDataObject(string filepath, ManagerObjectsMeshes.OnMeshImportedAdded onMeshImportedAddedCallBack)
    {
        // Imported meshes are added asynchronously, so nothing is returned here; the created
        // object reaches the caller only through the callback.
        ManagerObjectsMeshes.AddObjectMeshImported(filepath, onMeshImportedAddedCallBack);
    }

    /// <summary>
    /// Instantiate a GameObject for DataObject if not already created.
    /// </summary>
    /// <param name="dataObject">DataObject to Instantiate</param>
    public void LoadObject(DataObject dataObject, ObjectLoaded objectLoadedCallBack)
    {
        // The coroutine runs on this MonoBehaviour, so the callback fires later, at the earliest
        // on a following frame in the fallback branches, and pending loads stop if this GameObject
        // is disabled or destroyed.
        StartCoroutine(LoadObjectCoroutine(dataObject, objectLoadedCallBack));
    }

    IEnumerator LoadObjectCoroutine(DataObject dataObject, ObjectLoaded objectLoadedCallBack)
    {
        // Null or already-loaded objects are not instantiated again; they take the else branch and
        // get a null callback one frame later.
        if (dataObject != null && !dataObject.Loaded)
        {
            // Groups need an exact type match, while meshes accept DataObjectMesh and every
            // subclass; the per-kind loaders then invoke the callback themselves.
            if (dataObject.GetType() == typeof(DataObjectGroup))
            {
                ManagerObjectsGroups.LoadGroup(dataObject, objectLoadedCallBack);
            }
            else if (dataObject.GetType() == typeof(DataObjectMesh) || dataObject.GetType().IsSubclassOf(typeof(DataObjectMesh)))
            {
                ManagerObjectsMeshes.LoadMesh(dataObject, objectLoadedCallBack);
            }
            else if (dataObject.GetType().IsSubclassOf(typeof(DataObjectLight)))
            {
                // Advances the progress box's current sub-step and waits one frame before the
                // fixture loads, so the progress UI can update first; the box is optional here and
                // is checked for null.
                if (ManagerUI.ProgressionBox != null) ManagerUI.ProgressionBox.SubStepCompleted();
                yield return null;
                ManagerObjectsLightFixtures.LoadLightFixture(dataObject as DataObjectLight, objectLoadedCallBack);
            }
            else if (dataObject.GetType() == typeof(DataObjectVirtualCamera))
            {
                ManagerObjectsVirtualCameras.LoadVirtualCamera(dataObject as DataObjectVirtualCamera, objectLoadedCallBack);
            } else if (dataObject.GetType() == typeof(DataObjectTarget))
            {
                ManagerObjectsTargets.LoadTarget(dataObject as DataObjectTarget, objectLoadedCallBack);
            }
            else if (dataObject.GetType() == typeof(DataObjectDolly))
            {
                ManagerObjectsDolly.LoadDolly(dataObject as DataObjectDolly, objectLoadedCallBack);
            } else if (dataObject.GetType() == typeof(DataObjectAddressableUI))
            {

            }
            else
            {
                // Unhandled types are not instantiated; after one frame the caller is told that
                // nothing was loaded.
                yield return null;
                objectLoadedCallBack(null);
            }
        }
        else
        {
            yield return null;
            objectLoadedCallBack(null);
        }
    }

    /// <summary>
    /// Load hierarchy. Call after all scene objects are loaded.
    /// </summary>
    public void LoadHierarchy()
    {
        // Every object's name is collected first so the progress box knows the full list of
        // sub-steps before any is reported; the names serve as the sub-step keys in the calls
        // below.
        List<string> subStepsNames = new List<string>();
        foreach (DataObject objectFamilyMember in GetDataObjects())
        {
            subStepsNames.Add(objectFamilyMember.GetSettingName().Value);
        }
        ManagerUI.ProgressionBox.SetSubSteps("Hierarchy", subStepsNames);
        foreach (DataObject objectFamilyMember in GetDataObjects())
        {
            // Soft-deleted objects are included in the progress list as well, because
            // GetDataObjects returns them.
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Hierarchy", objectFamilyMember.GetSettingName().Value);
            if (!objectFamilyMember.Deleted)
            {
                // The parent comes from the stored parent-id setting; when no object has that id,
                // GetDataObject returns null and the GameObject is placed under this manager's
                // transform.
                SetGameObjectParent(objectFamilyMember, GetDataObject(objectFamilyMember.GetSettingParentId().Value));
                if (objectFamilyMember.GameObject != null)
                {
                    // Runs after the parent is set, so the transform it applies lands in the final
                    // hierarchy.
                    objectFamilyMember.SetObjectPropertyTransform(null);
                    // The active state comes from the object's own enable setting rather than
                    // being forced on.
                    objectFamilyMember.GameObject.SetActive(
                        objectFamilyMember.GetEnable());
                }
                else
                {
                    Debug.LogWarning("LoadHierarchy - GameObject null pour " + objectFamilyMember.GetSettingName().Value + ", transformation non appliquée.");
                }
            } else
            {
                // Deleted objects stay in their lists (imported objects are only soft-deleted), so
                // their GameObjects are hidden rather than parented.
                if (objectFamilyMember.GameObject != null)
                {
                    objectFamilyMember.GameObject.SetActive(false);
                }
            }
            // Value 1 marks this object's sub-step as finished whichever branch ran.
            ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Hierarchy", objectFamilyMember.GetSettingName().Value, 1);
        }
    }

    /// <summary>
    /// Delete a DataObject.
    /// </summary>
    /// <param name="dataObjectId">Id of object to delete</param>
    public void DeleteObject(System.Guid dataObjectId)
    {
        // Removal is deferred to the end of the frame, so code that reads the lists right after
        // this call still finds the object.
        StartCoroutine(DeleteObjectCoroutine(dataObjectId));
    }

    /// <summary>
    /// Delete a DataObject with delay.
    /// </summary>
    /// <param name="dataObjectId">Id of object to delete</param>
    IEnumerator DeleteObjectCoroutine(System.Guid dataObjectId)
    {
        // The selection is cleared before the wait as well as after it, because the selection may
        // be set to this id again while the coroutine is waiting.
        if (dataObjectId == DataObjectSelectedId)
        {
            DataObjectSelectedId = System.Guid.Empty;
        }
        // An unknown id ends the coroutine with no event raised.
        DataObject objectToDelete = GetDataObject(dataObjectId);
        if (objectToDelete != null)
        {
            // Lets the rest of the current frame finish with the object still in place before it
            // is unlinked and destroyed.
            yield return new WaitForEndOfFrame();

            if (DataObjectSelectedId == dataObjectId)
            {
                DataObjectSelectedId = System.Guid.Empty;
            }

            // Remove parent of object children
            foreach (DataObject child in GetDataObjectChildren(dataObjectId))
            {
                // Each direct child is moved to the root with an empty parent id and placed under
                // this manager's transform, so its GameObject is not destroyed together with the
                // parent.
                SetParent(child.Id, System.Guid.Empty);
            }

            // Remove object
            if (!objectToDelete.Imported)
            {
                // Objects that are not Imported are removed from their manager and destroyed.
                // Imported meshes are tested before the general mesh branch so they reach
                // DeleteMeshImported.
                if (objectToDelete.GetType() == typeof(DataObjectMeshImported))
                {
                    ManagerObjectsMeshes.DeleteMeshImported(objectToDelete.Id);
                }
                else if (objectToDelete.GetType() == typeof(DataObjectGroup))
                {
                    // A group owns an addressable, which is deleted with it when one is registered
                    // under the group's AddressableId.
                    DataAddressable addressable = ManagerAddressables.GetDataAddressable(
                        (objectToDelete as DataObjectGroup).AddressableId);
                    if (addressable != null)
                    {
                        ManagerAddressables.DeleteAddressable(addressable.Id);
                    }
                    ManagerObjectsGroups.Groups.Remove(objectToDelete as DataObjectGroup);
                    Destroy(objectToDelete.GameObject);
                }
                else if (objectToDelete.GetType() == typeof(DataObjectMesh) || objectToDelete.GetType().IsSubclassOf(typeof(DataObjectMesh)))
                {
                    ManagerObjectsMeshes.DeleteObjectMesh(objectToDelete.Id);
                }
                else if (objectToDelete.GetType() == typeof(DataObjectDolly))
                {
                    ManagerObjectsDolly.DeleteObjectDolly(objectToDelete.Id);
                }
                else if (objectToDelete.GetType().IsSubclassOf(typeof(DataObjectLight)))
                {
                    // Lights, groups and targets are unlinked here directly by removing them from
                    // the list and destroying their GameObject; the other kinds are handed to
                    // their manager's delete method.
                    ManagerObjectsLightFixtures.LightFixtures.Remove(objectToDelete as DataObjectLight);
                    Destroy(objectToDelete.GameObject);
                }
                else if (objectToDelete.GetType() == typeof(DataObjectVirtualCamera))
                {
                    ManagerObjectsVirtualCameras.DeleteVirtualCamera(objectToDelete.Id);
                }
                else if (objectToDelete.GetType() == typeof(DataObjectTarget))
                {
                    ManagerObjectsTargets.Targets.Remove(objectToDelete as DataObjectTarget);
                    Destroy(objectToDelete.GameObject);
                }
            } else
            {
                // Imported objects are only hidden and flagged Deleted, so they stay in their
                // lists and RestoreObject can reactivate them in place.
                objectToDelete.GameObject.SetActive(false);
                objectToDelete.Deleted = true;
            }

            //  Event is raised.
            ObjectsListChanged?.Invoke(objectToDelete, null);
        }
    }

    /// <summary>
    /// Remove then all objects
    /// </summary>
    public void DeleteObjects()
    {
        // Each kind's GameObjects are destroyed and then its list is emptied. Unity's Destroy
        // takes effect at the end of the frame, so the loops can run over the lists before they
        // are cleared.
        foreach (DataObjectGroup group in ManagerObjectsGroups.Groups)
        {
            Destroy(group.GameObject);
        }
        ManagerObjectsGroups.Groups.Clear();

        foreach (DataObjectMesh mesh in ManagerObjectsMeshes.Meshes)
        {
            Destroy(mesh.GameObject);
        }
        ManagerObjectsMeshes.Meshes.Clear();

        foreach (DataObjectLight dataObjectLight in ManagerObjectsLightFixtures.LightFixtures)
        {
            Destroy(dataObjectLight.GameObject);
        } 
        ManagerObjectsLightFixtures.LightFixtures.Clear();

        foreach (DataObjectVirtualCamera virtualCamera in ManagerObjectsVirtualCameras.VirtualCameras)
        {
            Destroy(virtualCamera.GameObject);
        }
        // Cameras and targets are emptied through their managers' own methods, while the other
        // lists are cleared directly.
        ManagerObjectsVirtualCameras.DeleteVirtualCameras();

        foreach (DataObjectTarget target in ManagerObjectsTargets.Targets)
        {
            Destroy(target.GameObject);
        } 
        ManagerObjectsTargets.DeleteTargets();

        foreach (DataObjectDolly dolly in ManagerObjectsDolly.Dollys)
        {
            // Dolly waypoints are not in any manager list of their own, so they are destroyed
            // through their dolly before the dolly itself.
            foreach (DataObjectDollyWayPoint wayPoint in dolly.WayPoints)
            {
                Destroy(wayPoint.GameObject);
            }
            dolly.WayPoints.Clear();
            Destroy(dolly.GameObject);
        }
        ManagerObjectsDolly.Dollys.Clear();
    }

    /// <summary>
    /// Restore a deleted DataObject. Used after an undo Delete command.
    /// </summary>
    /// <param name="dataObject">Deleted object to restore</param>
    /// <param name="subObjects">SubObjects linked to object to restore</param>
    public void RestoreObject(DataObject dataObject, List<(DataObjectMesh, List<System.Guid>)> subObjects, List<DataObjectDollyWayPoint> dataObjectDollyWayPoints, ObjectLoaded objectLoadedCallBack)
    {
        // A null object does nothing and the callback is not invoked.
        if (dataObject != null)
        {
            // Non-imported objects were destroyed on delete, so they are put back into their
            // manager's list and instantiated again; imported objects were only hidden and are
            // reactivated in the else branch.
            if (!dataObject.Imported)
            {
                // Ajout a la liste
                if (dataObject.GetType() == typeof(DataObjectGroup))
                {
                    // The group's addressable is reloaded in its own coroutine, independently of
                    // the LoadObject callback below.
                    ManagerObjectsGroups.Groups.Add(dataObject as DataObjectGroup);
                    DataAddressable dataAddressableChild = ManagerAddressables.GetDataAddressable(
                        (dataObject as DataObjectGroup).AddressableId);
                    if (dataAddressableChild != null)
                    {
                        StartCoroutine(ManagerAddressables.LoadAddressable(dataAddressableChild));
                    }
                }
                else if (dataObject.GetType() == typeof(DataObjectMesh) || dataObject.GetType().IsSubclassOf(typeof(DataObjectMesh)))
                {
                    // Sub-objects are put back into Meshes next to their mesh so that
                    // GetDataObject can find them when the callback relinks children.
                    ManagerObjectsMeshes.Meshes.Add(dataObject as DataObjectMesh);
                    foreach ((DataObjectMesh, List<System.Guid>) subObject in subObjects)
                    {
                        ManagerObjectsMeshes.Meshes.Add(subObject.Item1);
                    }
                }
                else if (dataObject.GetType().IsSubclassOf(typeof(DataObjectLight)))
                {
                    ManagerObjectsLightFixtures.LightFixtures.Add(dataObject as DataObjectLight);
                }
                else if (dataObject.GetType() == typeof(DataObjectDolly))
                {
                    // The dolly's waypoints are replaced only when a non-empty list is passed; an
                    // empty list keeps whatever waypoints the dolly already holds.
                    if (dataObjectDollyWayPoints.Count > 0)
                    {
                        (dataObject as DataObjectDolly).WayPoints.Clear();
                        foreach (DataObjectDollyWayPoint dataObjectDollyWayPoint in dataObjectDollyWayPoints)
                        {
                            (dataObject as DataObjectDolly).WayPoints.Add(dataObjectDollyWayPoint);
                        }
                    }
                    ManagerObjectsDolly.Dollys.Add(dataObject as DataObjectDolly);
                }
                else if (dataObject.GetType() == typeof(DataObjectVirtualCamera))
                {
                    ManagerObjectsVirtualCameras.VirtualCameras.Add(dataObject as DataObjectVirtualCamera);
                    // A fresh target takes the camera's stored DataObjectTargetId so the camera's
                    // link resolves again; a camera named "Cam A" gets a target named "Cam A
                    // target".
                    DataObject target = ManagerObjectsTargets.AddTarget();
                    target.Id = (dataObject as DataObjectVirtualCamera).DataObjectTargetId;
                    target.GetSettingName().Value = dataObject.GetName() + " target";
                }
                else if (dataObject.GetType() == typeof(DataObjectTarget))
                {
                    ManagerObjectsTargets.Targets.Add(dataObject as DataObjectTarget);
                }

                // Instantiate.
                LoadObject(dataObject, (DataObject dataObjectLoaded) =>
                {
                    // The parent is looked up when loading completes, not when RestoreObject was
                    // called, so it reflects any parent restored in the meantime.
                    DataObject dataObjectParent = GetDataObject(dataObject.GetSettingParentId().Value);
                    SetGameObjectParent(dataObject, dataObjectParent);
                    if (dataObject.GameObject != null)
                    {
                        dataObject.SetObjectPropertyTransform(null);
                        dataObject.UpdateGameObjectLayer();

                        // Each child id listed with a sub-object is reparented under the restored
                        // object itself, and then the sub-object's stored transform is applied
                        // again.
                        foreach ((DataObjectMesh, List<System.Guid>) subObject in subObjects)
                        {
                            if (subObject.Item2 != null)
                            {
                                foreach (System.Guid childId in subObject.Item2)
                                {
                                    SetParent(childId, dataObject.Id);
                                }
                            }
                            subObject.Item1.SetObjectPropertyTransform(null);
                        }

                        // On this path the list event is raised before the caller's callback; the
                        // imported path below does it in the opposite order.
                        ObjectsListChanged?.Invoke(this, null);

                        objectLoadedCallBack(dataObjectLoaded);
                    }
                    else
                    {
                        Debug.LogWarning("RestoreObject - GameObject null pour " + dataObject.GetSettingName().Value + ", transformation non appliquée.");
                        // Without a GameObject nothing is relinked and the caller receives null,
                        // although the object has already been added back to its list.
                        objectLoadedCallBack(null);
                    }
                });
            }
            else
            {
                // Imported
                dataObject.GameObject.SetActive(true);
                // The imported path is synchronous: the object is marked live again and parented
                // at once, without going through LoadObject.
                dataObject.Deleted = false;

                // The parent comes from the stored setting, as in LoadHierarchy, and a missing
                // parent puts the object under this manager's transform.
                DataObject dataObjectParent = GetDataObject(dataObject.GetSettingParentId().Value);
                SetGameObjectParent(dataObject, dataObjectParent);
                dataObject.SetObjectPropertyTransform(null);

                foreach ((DataObjectMesh, List<System.Guid>) subObject in subObjects)
                {
                    if (subObject.Item2 != null)
                    {
                        foreach (System.Guid childId in subObject.Item2)
                        {
                            SetParent(childId, dataObject.Id);
                        }
                    }
                }

                // The GameObject layer is refreshed from the object's layer mask after
                // reactivation.
                dataObject.UpdateGameObjectLayer();

                // The callback runs before ObjectsListChanged on this path.
                objectLoadedCallBack(dataObject);

                ObjectsListChanged?.Invoke(this, null);
            }
        }
    }

    /// <summary>
    /// Clone a DataObject.
    /// </summary>
    /// <param name="dataObjectSourceId">Id of source object</param>    
    public void CloneObject(System.Guid dataObjectSourceId, ObjectLoaded objectLoadedCallBack)
    {
        // The source is resolved by id; a target on its own is skipped with no callback, because
        // targets are cloned only together with their virtual camera.
        DataObject dataObjectSource = GetDataObject(dataObjectSourceId);

        if(dataObjectSource.GetType()  != typeof(DataObjectTarget)) { 
            DataObject dataObjectClone = null;
            // Light systems match any subclass of DataObjectLightSystem, while light fixtures need
            // the exact DataObjectLightFixture type.
            if (dataObjectSource.GetType() == typeof(DataObjectGroup))
            {
                dataObjectClone = (dataObjectSource as DataObjectGroup).Clone() as DataObjectGroup;
                ManagerObjectsGroups.Groups.Add(dataObjectClone as DataObjectGroup);
            }
            else if (dataObjectSource.GetType() == typeof(DataObjectMesh) || dataObjectSource.GetType().IsSubclassOf(typeof(DataObjectMesh)))
            {
                dataObjectClone = (dataObjectSource as DataObjectMesh).Clone() as DataObjectMesh;
                ManagerObjectsMeshes.Meshes.Add(dataObjectClone as DataObjectMesh);
            }
            else if (dataObjectSource.GetType() == typeof(DataObjectDolly))
            {
                dataObjectClone = (dataObjectSource as DataObjectDolly).Clone() as DataObjectDolly;
                ManagerObjectsDolly.Dollys.Add(dataObjectClone as DataObjectDolly);
            }
            else if (dataObjectSource.GetType().IsSubclassOf(typeof(DataObjectLightSystem)))
            {
                dataObjectClone = (dataObjectSource as DataObjectLightSystem).Clone() as DataObjectLightSystem;
                ManagerObjectsLightFixtures.LightFixtures.Add(dataObjectClone as DataObjectLightSystem);
            }
            else if (dataObjectSource.GetType() == typeof(DataObjectLightFixture))
            {
                dataObjectClone = (dataObjectSource as DataObjectLightFixture).Clone() as DataObjectLightFixture;
                ManagerObjectsLightFixtures.LightFixtures.Add(dataObjectClone as DataObjectLightFixture);
                LightFixture lightFixtureComponent;
                // The fixture options of the clone are set from the runtime type of the source's
                // LightFixture component, and only when the source has a GameObject that carries
                // that component.
                if (dataObjectSource.GameObject != null && dataObjectSource.GameObject.TryGetComponent<LightFixture>(out lightFixtureComponent))
                {
                    ManagerObjectsLightFixtures.SetLightFixtureOptions(dataObjectClone as DataObjectLightFixture, lightFixtureComponent.GetType());
                }
            } else if (dataObjectSource.GetType() == typeof(DataObjectVirtualCamera))
            {
                dataObjectClone = (dataObjectSource as DataObjectVirtualCamera).Clone() as DataObjectVirtualCamera;
                DataObjectVirtualCamera dataObjectVirtualCameraClone = (dataObjectClone as DataObjectVirtualCamera);
                // The camera's target is cloned too and the cloned camera is pointed at the
                // clone's Id, so the copy does not share the source camera's target.
                DataObjectTarget dataObjectTarget = ManagerObjects.GetDataObject(dataObjectVirtualCameraClone.DataObjectTargetId).Clone() as DataObjectTarget;
                ManagerObjectsTargets.Targets.Add(dataObjectTarget);
                dataObjectVirtualCameraClone.DataObjectTargetId = dataObjectTarget.Id;
                ManagerObjectsVirtualCameras.VirtualCameras.Add(dataObjectVirtualCameraClone);
            }

            // Types not handled above leave the clone null, and the callback then receives null.
            if (dataObjectClone != null)
            {
                // The name gets a suffix, so "Lamp" becomes "Lamp - copy".
                dataObjectClone.GetSettingName().Value += " - copy";
            }

            // The clone is only registered in its list here and is not loaded; it is passed to the
            // callback synchronously.
            objectLoadedCallBack(dataObjectClone);
        }
    }

    /// <summary>
    /// Get is a DataObject is visible for a DataMixer. 
    /// </summary>
    /// <param name="dataObjectId">Id of DataObject</param>
    /// <param name="dataMixerId">Id of DataMixer</param>
    /// <returns>True if visible or false is not</returns>
    public bool GetVisibility(System.Guid dataObjectId, System.Guid dataMixerId)
    {
        DataObject dataObject = GetDataObject(dataObjectId);
        int layerMask = ManagerMixers.GetDataMixer(dataMixerId).LayerMask;
        // Visible when the object's layer mask shares any bit with the mixer's mask: object 0b0110
        // and mixer 0b0100 give 0b0100, which is greater than 0, so the result is true.
        if (((int)dataObject.LayerMask.Value & layerMask) > 0)
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Set position of object with transform.
    /// </summary>
    /// <param name="dataObjectId">Id object</param>
    /// <param name="position">New position</param>
    public void SetPosition(System.Guid dataObjectId, Vector3 position)
    {
        DataObject dataObject = GetDataObject(dataObjectId);
        // After the parent moves, each direct child's stored transform is read back from its
        // GameObject, since moving the parent moved the child's GameObject too; deeper descendants
        // are not refreshed here.
        dataObject.SetPropertyPosition(position);
        List<DataObject> dataObjectChildren = GetDataObjectChildren(dataObjectId);
        foreach (DataObject child in dataObjectChildren)
        {
            child.SetPropertyTransformFromObject();
        }
    }
    
    /// <summary>
    /// Set rotation of object with transform.
    /// </summary>
    /// <param name="dataObjectId">Id object</param>
    /// <param name="Rotation">New Rotation</param>
    public void SetRotation(System.Guid dataObjectId, Vector3 rotation)
    {
        DataObject dataObject = GetDataObject(dataObjectId);
        // Same child refresh as SetPosition, after a rotation change.
        dataObject.SetPropertyRotation(rotation);
        List<DataObject> dataObjectChildren = GetDataObjectChildren(dataObjectId);
        foreach (DataObject child in dataObjectChildren)
        {
            child.SetPropertyTransformFromObject();
        }
    }
    
    /// <summary>
    /// Set scale of object with transform.
    /// </summary>
    /// <param name="dataObjectId">Id object</param>
    /// <param name="scale">New Scale</param>
    public void SetScale(System.Guid dataObjectId, Vector3 scale)
    {
        DataObject dataObject = GetDataObject(dataObjectId);
        // Same child refresh as SetPosition, after a scale change.
        dataObject.SetPropertyScale(scale);
        List<DataObject> dataObjectChildren = GetDataObjectChildren(dataObjectId);
        foreach (DataObject child in dataObjectChildren)
        {
            child.SetPropertyTransformFromObject();
        }
    }
    
    /// <summary>
    /// Set transform of an object and all children.
    /// </summary>
    /// <param name="dataObjectId">Id object</param>
    /// <param name="position">New Position</param>
    /// <param name="rotation">New Rotation</param>
    /// <param name="scale">New Scale</param>
    public void SetTransform(System.Guid dataObjectId, Vector3 position, Vector3 rotation, Vector3 scale)
    {
        DataObject dataObject = GetDataObject(dataObjectId);
        dataObject.SetPropertyPosition(position);
        dataObject.SetPropertyRotation(rotation);
        // All three values are set before the children are refreshed, so the refresh pass runs
        // once instead of three times.
        dataObject.SetPropertyScale(scale);
        List<DataObject> dataObjectChildren = GetDataObjectChildren(dataObjectId);
        foreach (DataObject child in dataObjectChildren)
        {
            child.SetPropertyTransformFromObject();
        }
    }

    /// <summary>
    /// Set target parent of virtual camera
    /// </summary>
    /// <param name="dataObjectId"></param>
    /// <param name="dataObjectIdParent"></param>
    public void SetTargetParent(System.Guid dataObjectId, System.Guid dataObjectIdParent)
    {
        Debug.Log(">>>>>>>>>> SetTargetParent <<<<<<<<<<");
        DataObject dataObject = GetDataObject(dataObjectId);

        List<DataObject> childs = GetDataObjectChildren(dataObjectId);
        // The change is refused when the object would become its own parent or the child of one of
        // its direct children, for example A under its child B; the settings then stay unchanged
        // but HierarchyChanged is still raised.
        if (dataObjectId != dataObjectIdParent && childs.FindAll(child => child.Id == dataObjectIdParent).Count == 0)
        {
            dataObject.GetSettingParentId().Value = dataObjectIdParent;
            DataObject newParentDataObject = GetDataObject(dataObjectIdParent);
            // Unlike SetParent there is no separate path for Guid.Empty here; a parent id that
            // resolves to nothing reaches SetGameObjectParent, which places the object under this
            // manager's transform.
            SetGameObjectParent(dataObject, newParentDataObject);
            dataObject.SetPropertyTransformFromObject();
        }

        HierarchyChanged?.Invoke(dataObject, null);
    }

    /// <summary>
    /// Add or remove a Parent
    /// </summary>
    /// <param name="dataObjectId">Id of object the add or remove parent</param>
    /// <param name="dataObjectIdParent">Id of parent to add or Guid.Empty to remove parent</param>
    public void SetParent(System.Guid dataObjectId, System.Guid dataObjectIdParent)
    {
        DataObject dataObject = GetDataObject(dataObjectId);

        List<DataObject> childs = GetDataObjectChildren(dataObjectId);
        // An unknown object or one without a GameObject returns early with no event.
        if (dataObject == null || dataObject.GameObject == null)
        {
            return;
        }

        // The same self and direct-child checks as SetTargetParent apply here.
        if (dataObjectId != dataObjectIdParent && childs.FindAll(child => child.Id == dataObjectIdParent).Count == 0)
        {
            dataObject.GetSettingParentId().Value = dataObjectIdParent;
            DataObject newParentDataObject = GetDataObject(dataObjectIdParent);

            if (dataObjectIdParent == System.Guid.Empty)
            {
                // An empty parent id puts the GameObject under this manager's transform; true
                // keeps its world pose.
                dataObject.GameObject.transform.SetParent(base.transform, true);
            } else
            {
                SetGameObjectParent(dataObject, newParentDataObject);
            }

            // worldPositionStays keeps the world pose but changes the local values, so the stored
            // transform is read back from the GameObject after the move.
            dataObject.SetPropertyTransformFromObject();
        }

        HierarchyChanged?.Invoke(dataObject, null);
    }
    /// <summary>
    /// Objects without a GameObject are left alone. A missing parent, or a parent without a
    /// GameObject, puts the object under this manager's transform. Children of a dolly other than
    /// waypoints are attached to its child named "Dolly Cart", while waypoints attach to the dolly
    /// itself; world pose is kept in every case.
    /// </summary>
    private void SetGameObjectParent(DataObject dataObject, DataObject dataObjectParent)
    {
        if (dataObject.GameObject != null)
        {
            if (dataObjectParent != null && dataObjectParent.GameObject != null)
            {
                if (dataObjectParent.GetType() == typeof(DataObjectDolly) &&
                    dataObject.GetType() != typeof(DataObjectDollyWayPoint))
                {
                    GameObject dollyCart =
                        GameObjectUtils.GetNamedChild(dataObjectParent.GameObject, "Dolly Cart");
                    dataObject.GameObject.transform.SetParent(dollyCart.transform, true);
                }
                else
                {
                    dataObject.GameObject.transform.SetParent(dataObjectParent.GameObject.transform, true);
                }
            }
            else
            {
                dataObject.GameObject.transform.SetParent(base.transform, true);
            }
        }
    }

    /// <summary>
    /// Set visibility
    /// </summary>
    /// <param name="dataObjectId">Id of DataObject</param>
    /// <param name="dataMixerId">Id of DataMixer</param>
    /// <param name="visibility">True of false for visibility</param>
    public void SetVisibility(System.Guid dataObjectId, System.Guid dataMixerId, bool visibility)
    {
        DataObject dataObject = GetDataObject(dataObjectId);
        int layerMask = ManagerMixers.GetDataMixer(dataMixerId).LayerMask;
        if (visibility)
        {
            // Setting adds the mixer's bits and clearing removes only those bits: object 0b0010
            // with mixer 0b0100 becomes 0b0110 when shown, and 0b0110 goes back to 0b0010 when
            // hidden.
            dataObject.LayerMask.Value = (LayerMask)((int)dataObject.LayerMask.Value | layerMask);
        }
        else
        {
            dataObject.LayerMask.Value = (LayerMask)((int)dataObject.LayerMask.Value & ~layerMask);
        }
        // The GameObject layer is updated from the changed mask.
        dataObject.UpdateGameObjectLayer();
    }

    /// <summary>
    /// Get a DataObject by Id. Search in ManagerObjectsGroups, ManagerObjectsMeshes, ManagerObjectsDolly, ManagerObjectsLightFixtures, ManagerObjectsVirtualCameras, ManagerObjectsTargets, ManagerAddressables
    /// </summary>
    /// <param name="dataObjectId">Id of DataObject</param>
    /// <returns>DataObject if found oterwise null</returns>
    public DataObject GetDataObject(System.Guid dataObjectId)
    {
        DataObject dataObject;

        // Lists are searched in a fixed order (groups, meshes, dollies, dolly waypoints, lights,
        // cameras, targets, addressable UIs), and the first match wins. Each lookup is a linear
        // scan across all of them, and null is returned when nothing matches.
        dataObject = ManagerObjectsGroups.Groups.Find(dataObject => dataObject.Id == dataObjectId);
        if (dataObject == null)
        {
            dataObject = ManagerObjectsMeshes.Meshes.Find(dataObject => dataObject.Id == dataObjectId);
        }
        if (dataObject == null)
        {
            dataObject = ManagerObjectsDolly.Dollys.Find(dataObject => dataObject.Id == dataObjectId);
        }
        if (dataObject == null)
        {
            foreach (DataObjectDolly dolly in ManagerObjectsDolly.Dollys)
            {
                // The search stops at the first dolly whose waypoints contain the id.
                dataObject = dolly.WayPoints.Find(dataObject => dataObject.Id == dataObjectId);
                if (dataObject != null)
                {
                    break;
                }
            }
        }
        if (dataObject == null)
        {
            dataObject = ManagerObjectsDolly.Dollys.Find(dataObject => dataObject.Id == dataObjectId);
        }
        if (dataObject == null)
        {
            dataObject = ManagerObjectsLightFixtures.LightFixtures.Find(dataObject => dataObject.Id == dataObjectId);
        }
        if (dataObject == null)
        {
            dataObject = ManagerObjectsVirtualCameras.VirtualCameras.Find(dataObject => dataObject.Id == dataObjectId);
        }
        if (dataObject == null)
        {
            dataObject = ManagerObjectsTargets.Targets.Find(dataObject => dataObject.Id == dataObjectId);
        }
        if (dataObject == null)
        {
            for (int i = 0; i < ManagerAddressables.Addressables.Count; i++)
            {
                // Addressable UI objects are found through each addressable's AddressableUIs list,
                // and the search stops at the first match.
                dataObject = ManagerAddressables.Addressables[i].AddressableUIs.Find(dataObject => dataObject.Id == dataObjectId);
                if (dataObject != null)
                {
                    break;
                }
            }
        }
        return dataObject;
    }
    public DataObject GetDataObjectSelected()
    {
        // Resolves the stored id on every call, so it returns null once the selected object has
        // left every list.
        return GetDataObject(dataObjectSelectedId);
    }

    /// <summary>
    /// Get all DataObject in the scene.
    /// </summary>
    /// <returns>List of DataObject</returns>
    public List<DataObject> GetDataObjects()
    {
        // A new list is built on every call, in the same kind order as GetDataObject, with each
        // dolly's waypoints right after that dolly; soft-deleted imported objects are included.
        List<DataObject> dataObjects = new List<DataObject>();
        foreach (DataObjectGroup group in ManagerObjectsGroups.Groups)
        {
            dataObjects.Add(group);
        }
        foreach (DataObjectMesh mesh in ManagerObjectsMeshes.Meshes)
        {
            dataObjects.Add(mesh);
        }
        foreach (DataObjectDolly dolly in ManagerObjectsDolly.Dollys)
        {
            dataObjects.Add(dolly);
            foreach (DataObjectDollyWayPoint wayPoint in (dolly as DataObjectDolly).WayPoints)
            {
                dataObjects.Add(wayPoint);
            }
        }
        foreach (DataObjectLight light in ManagerObjectsLightFixtures.LightFixtures)
        {
            dataObjects.Add(light);
        }
        foreach (DataObjectVirtualCamera virtualCamera in ManagerObjectsVirtualCameras.VirtualCameras)
        {
            dataObjects.Add(virtualCamera);
        }
        foreach (DataObjectTarget target in ManagerObjectsTargets.Targets)
        {
            dataObjects.Add(target);
        }
        foreach (DataAddressable are in ManagerAddressables.Addressables)
        {
            foreach (DataObject adressableUI in are.AddressableUIs)
            {
                dataObjects.Add(adressableUI);
            }
        }
        return dataObjects;
    }

    /// <summary>
    /// Get all DataObject child of a DataObject.
    /// </summary>
    /// <param name="dataObjectId">Id of DataObject</param>
    /// <returns>List of child</returns>
    public List<DataObject> GetDataObjectChildren(System.Guid dataObjectId)
    {
        List<DataObject> children = new List<DataObject>();
        // Direct children are those whose stored parent id equals the given id; grandchildren are
        // not included.
        List<DataObjectGroup> groupChildren = ManagerObjectsGroups.Groups.FindAll(child => child.GetSettingParentId().Value == dataObjectId);
        foreach (DataObject child in groupChildren)
        {
            children.Add(child);
        }
        List<DataObjectMesh> meshChildren = ManagerObjectsMeshes.Meshes.FindAll(child => child.GetSettingParentId().Value == dataObjectId);
        foreach (DataObject child in meshChildren)
        {
            children.Add(child);
        }
        List<DataObjectDolly> dollyChildren = ManagerObjectsDolly.Dollys.FindAll(child => child.GetSettingParentId().Value == dataObjectId);
        foreach (DataObject child in dollyChildren)
        {
            children.Add(child);
        }

        // DollyWayPoints
        if (GetDataObject(dataObjectId) != null && GetDataObject(dataObjectId).GetType() == typeof(DataObjectDolly))
        {
            // For a dolly, all of its waypoints count as children regardless of their own
            // parent-id setting.
            foreach (DataObjectDollyWayPoint dataObjectDollyWayPoint in (GetDataObject(dataObjectId) as DataObjectDolly).WayPoints)
            {
                children.Add(dataObjectDollyWayPoint);
            }
        }
        List<DataObjectLight> lightChildren = ManagerObjectsLightFixtures.LightFixtures.FindAll(child => child.GetSettingParentId().Value == dataObjectId);
        foreach (DataObject child in lightChildren)
        {
            children.Add(child);
        }
        List<DataObjectVirtualCamera> dataObjectVirtualCameraChildren = ManagerObjectsVirtualCameras.VirtualCameras.FindAll(child => child.GetSettingParentId().Value == dataObjectId);
        foreach (DataObject child in dataObjectVirtualCameraChildren)
        {
            children.Add(child);
        }
        List<DataObjectTarget> dataObjectTargetChildren = ManagerObjectsTargets.Targets.FindAll(child => child.GetSettingParentId().Value == dataObjectId);
        foreach (DataObject child in dataObjectTargetChildren)
        {
            children.Add(child);
        }
        foreach (DataAddressable are in ManagerAddressables.Addressables)
        {
            // Addressable UI objects from every addressable are also matched by parent id.
            List<DataObjectAddressableUI> adressableUIChildren = are.AddressableUIs.FindAll(child => child.GetSettingParentId().Value == dataObjectId);
            foreach (DataObject child in adressableUIChildren)
            {
                children.Add(child);
            }
        }
        return children;
    }

    /// <summary>
    /// Get all DataObject subObject of a DataObjectMeshImported
    /// </summary>
    /// <param name="importedMeshId"></param>
    /// <returns>List of subobjects</returns>
    public List<DataObjectMesh> GetDataObjectMeshImportedSubObjects(System.Guid importedMeshId)
    {
        // An exact type match is required, so subclasses of DataObjectMeshImportedSubObject are
        // not returned; an unknown mesh id gives an empty list.
        List<DataObjectMesh> dataObjectMeshSubObjects = ManagerObjectsMeshes.Meshes.FindAll(dataObject =>
           dataObject.GetType() == typeof(DataObjectMeshImportedSubObject) && (dataObject as DataObjectMeshImportedSubObject).ImportedMeshId == importedMeshId);
        return dataObjectMeshSubObjects;
    }

    public DataObjectMesh GetDataObjectMeshImportedSubObject(System.Guid meshImportedId, string gameObjectPath)
    {
        // Returns the first sub-object that has both this imported mesh id and this GameObject
        // path, or null.
        DataObjectMesh dataObjectMeshSubObject = ManagerObjectsMeshes.Meshes.Find(dataObject =>
           dataObject.GetType() == typeof(DataObjectMeshImportedSubObject) && (dataObject as DataObjectMeshImportedSubObject).ImportedMeshId == meshImportedId
           && (dataObject as DataObjectMeshImportedSubObject).GameObjectPath == gameObjectPath);
        return dataObjectMeshSubObject;
    }
    /// <summary>
    /// Get dataObjects wit an specific dataAnimation.
    /// </summary>
    /// <param name="animationId"></param>
    /// <returns>Return a list of DataObject</returns>
    public List<DataObject> GetDataObjectsWithAnimation(System.Guid animationId)
    {
        List<DataObject> dataObjectAnimations = new List<DataObject>();
        // Filters the full object list from GetDataObjects, including soft-deleted objects, by
        // membership of the id in each object's AnimationIds.
        return GetDataObjects().FindAll(dataObject => dataObject.AnimationIds.Contains(animationId));
    }

    /// <summary>
    /// Get animations atached to a Dataobject
    /// </summary>
    /// <param name="dataObjectId"></param>
    /// <returns>Return a list of DataAnimation</returns>
    public List<DataAnimation> GetObjectAnimations(System.Guid dataObjectId)
    {
        List<DataAnimation> dataAnimationsDataObject = new List<DataAnimation>();
        DataObject dataOject = GetDataObject(dataObjectId);
        if(dataOject != null)
        {
            // Ids that ManagerAnimations cannot resolve are skipped, and an unknown object gives
            // an empty list.
            foreach(System.Guid animationId in dataOject.AnimationIds)
            {
                DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(animationId);
                if(dataAnimation != null)
                {
                    dataAnimationsDataObject.Add(dataAnimation);
                }
            }
        }
        return dataAnimationsDataObject;
    }
    /// <summary>
    /// Remove all animations in a dataObject
    /// </summary>
    /// <param name="dataObjectId"></param>
    public void RemoveAnimations(System.Guid dataObjectId)
    {
        DataObject dataOject = GetDataObject(dataObjectId);
        if (dataOject != null)
        {
            // Iterates from the end so that ids dropped from AnimationIds by RemoveAnimation
            // during the loop do not shift indices that are still to be visited.
            for(int i = dataOject.AnimationIds.Count - 1; i >= 0; i--){
                RemoveAnimation(dataObjectId, dataOject.AnimationIds[i]);
            }
        }
    }
    /// <summary>
    /// Removes one animation from an object: the first AnimationPlayer on its GameObject with this
    /// AnimationId is unregistered from the DataAnimation and destroyed, and the id is removed from
    /// the object even when it has no GameObject.
    /// </summary>
    public void RemoveAnimation(System.Guid dataObjectId, System.Guid dataAnimationId)
    {
        DataObject dataOject = GetDataObject(dataObjectId);
        if (dataOject != null)
        {
            if (dataOject.GameObject != null)
            {
                AnimationPlayer animationPlayer = new List<AnimationPlayer>(dataOject.GameObject.GetComponents<AnimationPlayer>()).Find(
                        animationPlayerComponent => animationPlayerComponent.AnimationId == dataAnimationId);
                if (animationPlayer != null)
                {
                    DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);
                    dataAnimation.AnimationPlayers.Remove(animationPlayer);
                    Destroy(animationPlayer);
                }
            }
            dataOject.RemoveAnimation(dataAnimationId);
        }
    }
    /// <summary>
    /// Lets other classes raise ObjectsListChanged, since a C# event can only be invoked from
    /// inside the class that declares it.
    /// </summary>
    public void OnObjectListModified(object obj, System.EventArgs args = null)
    {
        ObjectsListChanged?.Invoke(obj, args);
    }
}
