/*
 * Keeps a registry of Addressables content catalogs, saved to Addressables.xml, opens those
 * catalogs, and fills a list of available library contents from their thumbnails. Library contents
 * can be added to the project as additive scenes, and their marked objects are turned into the
 * application's data objects. Initialize reads the registry, matches it against the catalog json
 * files on disk, and then starts opening the catalogs. The counters remainCatalogToOpen,
 * catalogCount and projectContentCount are shared between coroutines and callbacks so that each
 * wait knows when the asynchronous work behind it has finished. Loading runs LoadAddressable, then
 * SceneLoadCompleted, then ProcessSceneContent, then LoadDataItems, and each step moves a
 * progression box forward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering.HighDefinition;  
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace TalteTix
{
  public class ManagerAddressables : Manager
  {
    /// <summary>
    /// Callback run by WaitAddressablesLoaded once every entry started by LoadAddressables has
    /// finished or failed its scene load.
    /// </summary>
    public delegate void OnAddressableLoaded();

    private OnAddressableLoaded onAddressableLoadedCallBack;

    /// <summary>
    /// Registry of catalogs and available contents, saved to DataAddressablesDataPath.
    /// </summary>
    public DataAddressables DataAddressables { get; internal set; }
    /// <summary>
    /// Set to true by UpdateCatalogContent and set back to false by SaveDataAddressables.
    /// </summary>
    public bool UpdatingContent { get; internal set; } = false;
    /// <summary>
    /// Set to true when an entry load starts. Set to false when its processing ends or its scene
    /// load fails, so with several loads running at once the first one to finish clears it.
    /// </summary>
    public bool IsLoading = false;

    /// <summary>
    /// Assigned in LoadDataAddressables and must be set before any SaveDataAddressables call.
    /// </summary>
    private string DataAddressablesDataPath;

    /// <summary>
    /// Keeps one handle for each catalog opened by OpenCatalog.
    /// </summary>
    private List<AsyncOperationHandle<UnityEngine.AddressableAssets.ResourceLocators.IResourceLocator>> catalogHandles;
    private AsyncOperationHandle<IList<Texture>> catalogThumbnailHandles;

    /// <summary>
    /// Number of catalog opens still in flight. OpenCatalog increments it and its completion
    /// callback decrements it on success and on failure alike; UpdateContentCoroutine waits for it
    /// to reach zero.
    /// </summary>
    private int remainCatalogToOpen;    
    
    /// <summary>
    /// Catalogs opened successfully in the current pass; thumbnails are loaded only when this is
    /// above zero.
    /// </summary>
    private int catalogCount;

    /// <summary>
    /// Entries that are part of the project. DataAddressables.Contents, by contrast, lists what the
    /// catalogs offer.
    /// </summary>
    public List<DataAddressable> Addressables { get; set; }

    /// <summary>
    /// Scene loads still outstanding for LoadAddressables. ProcessSceneContent decrements it, and
    /// so does a failed load in SceneLoadCompleted.
    /// </summary>
    private int projectContentCount;

    #region Initialize

    /// <summary>
    /// The order matters: the registry must be read before CheckCatalogFiles matches it against
    /// disk, and matching must happen before UpdateCatalogContent opens the catalogs still
    /// NotLoaded. Initialized becomes true while those opens are still running.
    /// </summary>
    public override void Initialize()
    {
      FindManagers();

      catalogHandles = new List<AsyncOperationHandle<UnityEngine.AddressableAssets.ResourceLocators.IResourceLocator>>(); 
      Addressables = new List<DataAddressable>();

      LoadDataAddressables();
      CheckCatalogFiles();

      UpdateCatalogContent();

      Initialized = true;
    }
        
    /// <summary>
    /// Starts from an empty registry, so a missing or unreadable file still leaves a usable object.
    /// The result is saved straight back, which creates the file on first run.
    /// </summary>
    private void LoadDataAddressables()
    {
      DataAddressables = new DataAddressables();

      DataAddressablesDataPath = Path.Combine(ManagerApplication.CommonFilePath, "Addressables.xml");

      if(File.Exists(DataAddressablesDataPath))
      {
        try
        {
          // If deserialization throws, the empty default set above is kept.
          DataAddressables = XmlFileOperation.Deserialize<DataAddressables>(DataAddressablesDataPath);
        }
        catch(Exception e)
        {
          ManagerApplication.Log(e.Message);

          ManagerUI.ModalBox("Failed to load library", e.Message);
        }        

        // Runs whenever the file exists, even after a failed read, in which case the empty default
        // is passed.
        ManagerApplication.UpdateData(DataAddressables);
      }

      SaveDataAddressables();
    }

    /// <summary>
    /// Errors are shown to the user instead of being thrown. UpdatingContent is cleared in every
    /// case, which marks the end of an UpdateContentCoroutine pass.
    /// </summary>
    public void SaveDataAddressables()
    {
      try
      {
        XmlFileOperation.Serialize(this.DataAddressables, this.DataAddressablesDataPath);        
      }
      catch (Exception e)
      {
        ManagerApplication.Log(e.Message);

        ManagerUI.ModalBox("Failed to save library", e.Message);
      }

      UpdatingContent = false;
    }

    #endregion Initialize

    /// <summary>
    /// Drops registry catalogs whose file is gone, then scans Application.dataPath/Library exactly
    /// two folder levels deep for json files. For example, Library/PackA/Windows/catalog_1.json is
    /// added as "catalog_1" with status NotLoaded, while json files placed directly in Library or
    /// in PackA are not picked up.
    /// </summary>
    private void CheckCatalogFiles()
    {
      // Removals are collected first because removing from Catalogs inside its own foreach would
      // throw InvalidOperationException.
      List<DataAddressables.Catalog> toRemove = new List<DataAddressables.Catalog>();

      foreach(var catalog in DataAddressables.Catalogs)
      {
        if (!File.Exists(catalog.path))
        {
          toRemove.Add(catalog);
        }
      }

      foreach(var catalog in toRemove)
      {
        DataAddressables.Catalogs.Remove(catalog);
      }

      string libraryfilePath = Path.Combine(Application.dataPath, "Library");

      // Creating the root keeps GetDirectories from throwing DirectoryNotFoundException on first
      // run.
      if(!Directory.Exists(libraryfilePath))
      {
        Directory.CreateDirectory(libraryfilePath);
      }

      string[] libraryfolders = Directory.GetDirectories(libraryfilePath);

      foreach(string libraryFloder in libraryfolders)
      {
        string[] subFolders = Directory.GetDirectories(libraryFloder);

        foreach(var subFolder in subFolders)
        {
          string[] catalogsfiles = Directory.GetFiles(subFolder, "*.json");

          foreach (var catalogfilePath in catalogsfiles)
          {
            // Duplicates are detected by exact path string. Because the paths come from the same
            // root each run, a known file is not added twice.
            if (DataAddressables.Catalogs.FindIndex(catalog => catalog.path == catalogfilePath) == -1)
            {
              var name = Path.GetFileNameWithoutExtension(catalogfilePath);

              var catalog = new DataAddressables.Catalog
              {
                name = name,
                path = catalogfilePath,
                added = System.DateTime.Now,
                status = DataAddressables.CatalogStatus.NotLoaded
              };

              DataAddressables.Catalogs.Add(catalog);
            }
          }
        }
      }

      SaveDataAddressables();
    }

    /// <summary>
    /// Stops every coroutine on this component, including entry loads and deletions in progress,
    /// and resets the counters. It then opens each catalog still NotLoaded and rebuilds Contents
    /// from thumbnails. Catalogs already Loaded or in Error are not reopened.
    /// </summary>
    public void UpdateCatalogContent()
    {
      UpdatingContent = true;

      StopAllCoroutines();

      catalogCount = 0;
      remainCatalogToOpen = 0;

      foreach (var catalog in DataAddressables.Catalogs)
      {
        if (catalog.status == DataAddressables.CatalogStatus.NotLoaded)
        {
          // StartCoroutine runs OpenCatalog up to its first yield, so remainCatalogToOpen is
          // already incremented before UpdateContentCoroutine starts waiting.
          StartCoroutine(OpenCatalog(catalog));
        }
      }

      DataAddressables.Contents.Clear();

      StartCoroutine(UpdateContentCoroutine());
    }

    IEnumerator OpenCatalog(DataAddressables.Catalog catalog)
    {            
      remainCatalogToOpen++;

      AsyncOperationHandle<UnityEngine.AddressableAssets.ResourceLocators.IResourceLocator> opCatalog = UnityEngine.AddressableAssets.Addressables.LoadContentCatalogAsync(catalog.path);
      catalogHandles.Add(opCatalog);

      // The catalog is found again by path and the edited element is written back into the list,
      // which keeps the status change even if Catalog is a value type. The message language
      // follows the application language setting.
      opCatalog.Completed += (AsyncOperationHandle<UnityEngine.AddressableAssets.ResourceLocators.IResourceLocator> result) =>
      {
        if (result.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
        {
          if (ManagerApplication.DataApplication.GetLanguage() == "FR")        
            ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Catalogue "+ catalog.name + " ouvert avec succès");
          else 
            ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Catalog " + catalog.name + " opened successfully");

          var indexCatalog = DataAddressables.Catalogs.FindIndex(catalogToFind => catalogToFind.path == catalog.path);
          
          var catalogToEdit = DataAddressables.Catalogs[indexCatalog];
          catalogToEdit.status = DataAddressables.CatalogStatus.Loaded;
          DataAddressables.Catalogs[indexCatalog] = catalogToEdit;

          remainCatalogToOpen--;
          // Only successful opens count, so a pass in which every open fails loads no thumbnails.
          catalogCount++;
        }
        else
        {
          if (ManagerApplication.DataApplication.GetLanguage() == "FR")
            ManagerUI.ModalBox("Erreur", "Ouverture du catalogue " + catalog.name + " impossible");
          else ManagerUI.ModalBox("Error", "Failed to open catalog " + catalog.name);

          var indexCatalog = DataAddressables.Catalogs.FindIndex(catalogToFind => catalogToFind.path == catalog.path);

          var catalogToEdit = DataAddressables.Catalogs[indexCatalog];
          catalogToEdit.status = DataAddressables.CatalogStatus.Error;
          DataAddressables.Catalogs[indexCatalog] = catalogToEdit;

          remainCatalogToOpen--;
        }
      };

      // Waiting on the handle ends the coroutine when the open completes; all bookkeeping is done
      // in the Completed callback.
      yield return opCatalog;
    }

    /// <summary>
    /// Waits for every open to finish, then loads all Texture assets under the "Thumbnail" key and
    /// adds one content entry per texture, named after it. For example, two opened catalogs holding
    /// three thumbnails give three entries. When catalogCount is zero, Contents stays empty and
    /// nothing is saved.
    /// </summary>
    IEnumerator UpdateContentCoroutine()
    {
      yield return new WaitWhile(() => remainCatalogToOpen > 0);

			if (catalogCount > 0)
			{
        try
        {
          catalogThumbnailHandles = UnityEngine.AddressableAssets.Addressables.LoadAssetsAsync<Texture>("Thumbnail", (Texture texture) =>
          {
            if (texture != null)
            {
              var contentData = new DataAddressable();

              // The as cast gives null when the thumbnail is not a Texture2D.
              contentData.Initialize(texture.name, texture as Texture2D);
              
              DataAddressables.Contents.Add(contentData);
            }
            else
            {
              if (ManagerApplication.DataApplication.GetLanguage() == "FR")
                ManagerUI.ModalBox("Erreur", "Impossible d'ouvrir l'apperçu du plateau virtuel");
              else
                ManagerUI.ModalBox("Error", "Failed to open thumbnail of virtual set");
            }
          });
        }
        catch(Exception e)
        {
          Debug.Log(e.Message);
        }
        

				// Yielding on the handle waits until every thumbnail has gone through the callback
				// above.
				yield return catalogThumbnailHandles;

				SaveDataAddressables();
			}
    }

    #region Addressables

    /// <summary>
    /// Starts a load for each project entry and a waiter that fires the callback once
    /// projectContentCount drops to zero. For example, with 3 entries the count starts at 3 and
    /// each successful processing or failed scene load subtracts 1. With no entries the callback
    /// runs at once, inside StartCoroutine.
    /// </summary>
    public void LoadAddressables(OnAddressableLoaded onAddressableLoadedCallBack)
    {
      // Utile pour le chargement de projet en lançant le callBackk après que tout soit chargé

      projectContentCount = Addressables.Count;

      foreach (var dataAddressable in Addressables)
      {
        StartCoroutine(LoadAddressable(dataAddressable));
      }

      StartCoroutine(WaitAddressablesLoaded(onAddressableLoadedCallBack));
    }

    /// <summary>
    /// Polls once per frame.
    /// </summary>
    IEnumerator WaitAddressablesLoaded(OnAddressableLoaded onAddressableLoadedCallBack)
    {
      while (projectContentCount > 0)
      {
        yield return null;
      }

      onAddressableLoadedCallBack();
    }

    /// <summary>
    /// Unloads the scenes and clears the entry list; data objects created from the entries are left
    /// in place.
    /// </summary>
    public void DeleteAddressables()
    {
      foreach (var addressable in this.Addressables)
      {
        this.UnloadAddAddressable(addressable);
      }

      this.Addressables.Clear();
    }

    /// <summary>
    /// The group is created with AddressableId set before loading, so ProcessSceneContent finds it
    /// through GetAddressableDataObjectGroup instead of creating another.
    /// </summary>
    public void AddAddressable(DataAddressable dataAddressable)
    {
      var group = ManagerObjectsGroups.AddGroup();

			group.GetSettingName().Value = dataAddressable.GetName();
      group.AddressableId = dataAddressable.Id;

      this.Addressables.Add(dataAddressable);
            
      StartCoroutine(LoadAddressable(dataAddressable));
    }            
    
    /// <summary>
    /// Opens a three-step progression box and yields one frame so the box can appear, then starts
    /// an additive scene load keyed by the entry name; processing continues in SceneLoadCompleted.
    /// The catch only sees exceptions thrown while starting the load, because asynchronous failures
    /// arrive in SceneLoadCompleted.
    /// </summary>
    public IEnumerator LoadAddressable(DataAddressable dataAdressable)
    {
      IsLoading = true;

      ManagerUI.OpenProgressionBox("Library", new List<string> { "Loading scene", "Process content", "Load objects" });

      ManagerUI.ProgressionBox.SetCurrentProgressionStep("Loading scene", null);
      yield return null;

      try
      {
        // Additive mode keeps the current scenes. The scene activates as soon as it loads, with
        // priority 100.
        var opSceneLoad = UnityEngine.AddressableAssets.Addressables.LoadSceneAsync(dataAdressable.GetName(), LoadSceneMode.Additive, true, 100);
        opSceneLoad.Completed += SceneLoadCompleted;
      }
      catch(Exception e)
      {
        if (ManagerApplication.DataApplication.GetLanguage() == "FR")
          ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Erreur lors du chargement du plateau virtuel\n" + e.ToString(), true);
        else
          ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Error while loading virtual set\n" + e.ToString(), true);

        IsLoading = false;

        onAddressableLoadedCallBack();
      }
    }
    
    void SceneLoadCompleted(AsyncOperationHandle<SceneInstance> sceneHandle)
    {
      if (sceneHandle.Status == AsyncOperationStatus.Succeeded)
      {
        StartCoroutine(ProcessSceneContent(sceneHandle));
      }
      else
      {
        if (ManagerApplication.DataApplication.GetLanguage() == "FR")
          ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Erreur lors du chargement de l'objet de la librairie " + sceneHandle.OperationException.ToString(), true);
        else
          ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Error while loading library " + sceneHandle.OperationException.ToString(), true);

        IsLoading = false;

        // A failed load still decrements the counter, so WaitAddressablesLoaded does not wait
        // forever.
        this.projectContentCount--;
      }
    }    

    IEnumerator ProcessSceneContent(AsyncOperationHandle<SceneInstance> sceneHandle)
    {
      ManagerUI.ProgressionBox.SetStepPercentageCompleted("Loadinging scene", 1f);

      yield return null;

      ManagerUI.ProgressionBox.SetCurrentProgressionStep("Processing content", null);
      yield return null;

      // The decrement happens before processing. The LoadAddressables callback can therefore fire
      // on a later frame while LoadDataItems is still going through this entry's items.
      this.projectContentCount--;

      // Find returns the first project entry whose name appears in the handle's DebugName.
      var addressable = this.Addressables.Find(dataAddressable => sceneHandle.DebugName.Contains(dataAddressable.GetName()));
      addressable.sceneHandle = sceneHandle;

      var scene = SceneManager.GetSceneByName(addressable.GetName());

      var bundleRootObjects = scene.GetRootGameObjects();

      var libraryComponents = new List<TalteTixLibraryObject>();

      var dataObjectGroupAddressable = ManagerObjectsGroups.GetAddressableDataObjectGroup(addressable.Id);

      if(dataObjectGroupAddressable == null)
      {
        dataObjectGroupAddressable = ManagerObjectsGroups.AddGroup();

        dataObjectGroupAddressable.GetSettingName().Value = addressable.GetName();
        dataObjectGroupAddressable.AddressableId = addressable.Id;        
      }

      // The group's GameObject is used as a parent right after this call, so it must exist once
      // LoadGroup returns.
      ManagerObjectsGroups.LoadGroup(dataObjectGroupAddressable, (dataObjectGroupLoaded) =>
      {
      });

      foreach (var bundleRootObject in bundleRootObjects)
      {
        // worldPositionStays is true, so every root keeps its world placement under the group.
        bundleRootObject.transform.SetParent(dataObjectGroupAddressable.GameObject.transform, true);

        if(bundleRootObject.TryGetComponent<TalteTixLibraryObject>(out var libraryRootObject))
          libraryComponents.Add(libraryRootObject);

        libraryComponents.AddRange(bundleRootObject.GetComponentsInChildren<TalteTixLibraryObject>(true));

        // Set cameras inactive and remove their audio listeners
        foreach (var camera in bundleRootObject.GetComponentsInChildren<Camera>(true))
        {
          camera.gameObject.SetActive(false);

          if (camera.gameObject.TryGetComponent<AudioListener>(out var audioListener))
          {
            // DestroyImmediate removes the listener within this frame instead of at the end of it.
            DestroyImmediate(audioListener);
          }
        }

        // Volumes are matched to stored profiles by GameObject name. A new profile is marked
        // imported, recorded in the entry's items and, if its GameObject is active, made the
        // active preset. An existing profile is rebound to the newly loaded Volume and its
        // profile.
        foreach (var volume in bundleRootObject.GetComponentsInChildren<Volume>(true))
        {
          var dataVolumeProfile = this.ManagerRenderSettings.DataRenderSettings.GetDataVolumeProfile(volume.name);

          if (dataVolumeProfile == null)
          {
            dataVolumeProfile = this.ManagerRenderSettings.CreateDataVolumeProfileFromVolume(volume);
            dataVolumeProfile.Imported = true;

            addressable.DataItems.Add(dataVolumeProfile.Id);

            if (volume.gameObject.activeSelf)
              this.ManagerRenderSettings.DataRenderSettings.RenderingPresetActiveId = dataVolumeProfile.Id;
          }
          else
          {            
            dataVolumeProfile.Volume = volume;
            dataVolumeProfile.VolumeProfile = volume.profile;
          }
        }
      }

      // A component with no data object for its ObjectId gets a new one, chosen in this order:
      // Camera, HD light, Renderer, UI flag, otherwise group. Components that already have a data
      // object, as when a saved project is reopened, skip creation but are still rebound below.
      foreach (var libraryComponent in libraryComponents)
      {
        var dataObject = this.ManagerObjects.GetDataObject(libraryComponent.ObjectId);

        if (dataObject == null)
        {
          if (libraryComponent.TryGetComponent<Camera>(out var cameraComponent))
          {
            dataObject = this.ManagerObjectsVirtualCameras.AddObjectVirtualCamera(cameraComponent);
          }
          else if (libraryComponent.TryGetComponent<HDAdditionalLightData>(out var lightFixtureComponent))
          {
            dataObject = this.ManagerObjects.ManagerObjectsLightFixtures.AddLightFixture(lightFixtureComponent);
          }
          else if (libraryComponent.GetComponent<Renderer>() != null)
          {
            dataObject = this.ManagerObjects.ManagerObjectsMeshes.AddDataObjectMesh(libraryComponent.gameObject);
            (dataObject as DataObjectMesh).Editable = libraryComponent.Editable;

            // Only editable meshes register their materials. Each material id, plus its texture
            // ids, goes into DataItems, and MaterialIds follows renderer.materials order.
            if ((dataObject as DataObjectMesh).Editable && libraryComponent.TryGetComponent<Renderer>(out var renderer))
            {
              foreach (var material in renderer.materials)
              {
                var dataMaterial = this.ManagerMaterials.AddDataMaterial(material);
                (dataObject as DataObjectMesh).MaterialIds.Add(dataMaterial.Id);

                addressable.DataItems.Add(dataMaterial.Id);

                addressable.DataItems.AddRange(this.ManagerMaterials.GetTextures(dataMaterial.Id));
              }
            }
          }
          else if (libraryComponent.IsUI)
          {
            dataObject = new DataObjectAddressableUI();
            dataObject.Initialize();

            dataObject.GetSettingName().Value = libraryComponent.name;
            dataObject.IsMovable = false;
            dataObject.IsOrientable = false;
            dataObject.IsScalable = false;

            // Only header UI objects stay enabled.
            if (!libraryComponent.IsUIHeader)
              dataObject.GetSettingEnable().Value = false;

            addressable.AddressableUIs.Add(dataObject as DataObjectAddressableUI);
          }
          else
          {
            dataObject = ManagerObjectsGroups.AddGroup(libraryComponent.gameObject);          
          }

          // Taking the component's ObjectId lets the next load of this entry find the object
          // through GetDataObject.
          dataObject.Id = libraryComponent.ObjectId;
          dataObject.Imported = true;

          addressable.DataItems.Add(dataObject.Id);

          // Virtual cameras are always movable. Other objects follow the component's Movable flag,
          // and when they are not movable their transform properties are hidden in the editor.
          if (dataObject.GetType() == typeof(DataObjectVirtualCamera))
          {
            dataObject.IsMovable = true;
          }
          else
          {
            dataObject.IsMovable = libraryComponent.Movable;

            if (dataObject.GetPropertyPosition() != null)
              dataObject.GetPropertyPosition().ShowOnEditor = dataObject.IsMovable;
            if (dataObject.GetPropertyRotation() != null)
              dataObject.GetPropertyRotation().ShowOnEditor = dataObject.IsMovable;
            if (dataObject.GetPropertyScale() != null)
              dataObject.GetPropertyScale().ShowOnEditor = dataObject.IsMovable;

          }

          if (libraryComponent.transform.GetComponentsInParent<TalteTixLibraryObject>(true).Length != 0)
          {
            var parentTransform = libraryComponent.transform.parent;

            TalteTixLibraryObject libraryObject = null;

            // Walks up from the parent to the nearest ancestor that carries a
            // TalteTixLibraryObject. For example, a mesh under a library group under a plain root
            // gets that group's ObjectId as its parent id. If no such ancestor is found, the
            // entry's group becomes the parent id and the transform is detached to the scene root.
            while (parentTransform != null && !parentTransform.TryGetComponent<TalteTixLibraryObject>(out libraryObject))
            {
              parentTransform = parentTransform.transform.parent;
            }

            if (libraryObject != null)
            {
              dataObject.GetSettingParentId().Value = libraryObject.ObjectId;
            }
            else
            {
              dataObject.GetSettingParentId().Value = dataObjectGroupAddressable.Id;
              libraryComponent.transform.SetParent(null, true);
            }
          }
          else
          {
            dataObject.GetSettingParentId().Value = dataObjectGroupAddressable.Id;
            libraryComponent.transform.SetParent(dataObjectGroupAddressable.GameObject.transform, true);
          }

          // Captured after reparenting, so the stored transform matches the final hierarchy.
          dataObject.SetPropertyTransform(libraryComponent.transform);
        }

        if (dataObject.GetType().IsSubclassOf(typeof(DataObjectLight)))
        {
          // Destroy is deferred to the end of the frame.
          Destroy(libraryComponent.gameObject);
        }

        if (dataObject.GetType() == typeof(DataObjectGroup) || dataObject.GetType() == typeof(DataObjectMesh) || dataObject.GetType() == typeof(DataObjectAddressableUI))
        {
          // Binds the newly loaded scene instance to the data object, including objects that
          // already existed from a saved project.
          dataObject.GameObject = libraryComponent.gameObject;
        }

        if (dataObject.GetType() == typeof(DataObjectMesh) && libraryComponent.TryGetComponent<Renderer>(out var rendererComponent))
        {
          // Material i is bound to renderer material i, which relies on the order in which
          // MaterialIds was filled. For example, a renderer with two materials maps ids [m0, m1]
          // to materials[0] and materials[1].
          for(var i = 0; i < (dataObject as DataObjectMesh).MaterialIds.Count; i++)
            this.ManagerMaterials.GetDataMaterial((dataObject as DataObjectMesh).MaterialIds[i]).Material = rendererComponent.materials[i];
        }
      }
      
      this.ManagerObjects.OnObjectListModified(null, null);

      IsLoading = false;

      ManagerUI.ProgressionBox.SetStepPercentageCompleted("Processing content", 1f);

      StartCoroutine(LoadDataItems(addressable));
    }

    public void DeleteAddressable(Guid dataAddressableId)
    {
      StartCoroutine(DeleteAddressableCoroutine(dataAddressableId));
    }

    /// <summary>
    /// Unloads the scene first. Each id in DataItems can belong to any kind, so every id is tried
    /// against the object, material, texture and volume managers, and one id is handled per frame.
    /// The entry is removed from the list only after all its items are gone.
    /// </summary>
    public IEnumerator DeleteAddressableCoroutine(Guid dataAddressableId)
    {
      var dataAddressable = GetDataAddressable(dataAddressableId);
      
      this.UnloadAddAddressable(dataAddressable);
      
      for (var i = 0; i < dataAddressable.DataItems.Count; i++)
      {
        var dataObject = this.ManagerObjects.GetDataObject(dataAddressable.DataItems[i]);

        if (dataObject != null)
        {
          dataObject.Imported = false;

          this.ManagerObjects.DeleteObject(dataAddressable.DataItems[i]);
        }

        var dataMaterial = this.ManagerMaterials.GetDataMaterial(dataAddressable.DataItems[i]);

        if(dataMaterial != null)
        {
          this.ManagerMaterials.DeleteMaterial(dataMaterial.Id);
        }

        var dataTexture = this.ManagerTextures.GetDataTexture(dataAddressable.DataItems[i]);

        if(dataTexture != null)
        {
          this.ManagerTextures.DeleteTexture(dataTexture.Id);
        }

        if (this.ManagerRenderSettings.GetDataVolumeProfile(dataAddressable.DataItems[i]) != null)
        {          
          this.ManagerRenderSettings.DeleteVolume(dataAddressable.DataItems[i]);
        }

        yield return null;
      }

      this.Addressables.Remove(dataAddressable);
    }


    /// <summary>
    /// A handle is valid only after a successful load and before it is released, so entries that
    /// never loaded are skipped.
    /// </summary>
    public void UnloadAddAddressable(DataAddressable addressable)
    {
      if(addressable.sceneHandle.IsValid())
        UnityEngine.AddressableAssets.Addressables.UnloadSceneAsync(addressable.sceneHandle);
      
      addressable.AddressableUIs.Clear();
    }
    
    /// <summary>
    /// Unlike AddAddressable, no group is created here; ProcessSceneContent creates one if
    /// GetAddressableDataObjectGroup finds none.
    /// </summary>
    public void RestoreAddressable(DataAddressable dataAdressable)
    {      
      this.Addressables.Add(dataAdressable);

      StartCoroutine(this.LoadAddressable(dataAdressable));
    }

    /// <summary>
    /// Returns null when no entry has the id.
    /// </summary>
    public DataAddressable GetDataAddressable(Guid dataAddressableId)
    {
      return this.Addressables.Find(addressable => addressable.Id == dataAddressableId);
    }

    #endregion Addressables

    #region DataItems
    
    /// <summary>
    /// Each id is offered to every loader, and the as casts give null for kinds that do not match.
    /// One item is handled per frame, so ten items take about ten frames. The hierarchy is applied
    /// last so that the parent ids set in ProcessSceneContent refer to objects that are already
    /// loaded.
    /// </summary>
    public IEnumerator LoadDataItems(DataAddressable dataAddressable)
    {      
      ManagerUI.ProgressionBox.SetCurrentProgressionStep("Loading objects", null);

      yield return null;

      foreach (var dataItemId in dataAddressable.DataItems)
      {
        DataItem volumeDataItem = this.ManagerObjects.GetDataObject(dataItemId);
        this.ManagerObjects.LoadObject(volumeDataItem as DataObject, (dataObjectLoaded) => { });

        volumeDataItem = this.ManagerTextures.GetDataTexture(dataItemId);
        this.ManagerTextures.LoadTexture(volumeDataItem as DataTexture, () =>{});      
  
        this.ManagerMaterials.LoadMaterial(dataItemId);

        volumeDataItem = this.ManagerRenderSettings.GetDataVolumeProfile(dataItemId);

        this.ManagerRenderSettings.LoadVolume(volumeDataItem as DataVolumeProfile);

				yield return null;
      }

      // Runs once, after every volume profile of the entry has been loaded.
      ManagerRenderSettings.ActivateVolume();

			ManagerUI.ProgressionBox.SetStepPercentageCompleted("Loading objects", 1f);

			ManagerUI.OpenProgressionBox("Applying hierarchy", new List<string> { "Hierarchy" });

      ManagerCommands.ManagerObjects.LoadHierarchy();

			ManagerUI.ProgressionBox.SetStepPercentageCompleted("Hierarchy", 1f);
		}    

    #endregion DataItems    
  }
}
