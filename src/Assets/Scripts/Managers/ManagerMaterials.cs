/*
 * Keeps the list of material descriptions and the Unity Material instances behind them, and tracks
 * which material is selected. Materials enter the list in three ways: from a material type loaded
 * from Resources, as a copy of an existing description, or by wrapping an existing Material, which
 * is then flagged Imported. Loading builds the Unity material for descriptions that are not
 * Imported, and initializes it with textures from ManagerTextures; unloading destroys that
 * instance. The selection follows the surface selected on a mesh object through the
 * ObjectSelectedChanged event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalteTix;

public class ManagerMaterials : Manager
{    
    public List<DataMaterial> Materials { get; set; }

    private Guid dataMaterialSelectedId;
    /// <summary>
    /// Setting the id raises DataMaterialSelectedChanged with the matching description as sender,
    /// which is null when no material has that id, such as Guid.Empty.
    /// </summary>
    public Guid DataMaterialSelectedId
    {
        get
        {
            return dataMaterialSelectedId;
        }
        set
        {
            dataMaterialSelectedId = value;
            DataMaterialSelectedChanged?.Invoke(GetDataMaterial(DataMaterialSelectedId), null);
        }
    }
    public EventHandler DataMaterialSelectedChanged;

    public override void Initialize()
    {        
        // FindManagers has to run before the subscription below, which reads ManagerObjects.
        FindManagers();
        
        Materials = new List<DataMaterial>();

        ManagerObjects.ObjectSelectedChanged += OnObjectSelectedChanged;

        Initialized = true;
    }

    public DataMaterial AddDataMaterial(Type materialType)
    {
        DataMaterial dataMaterial = System.Activator.CreateInstance(materialType) as DataMaterial;
        dataMaterial.Initialize();
        // The default name is numbered from the count before the material is added, so with 2
        // materials already present the new one is called "Material 3".
        dataMaterial.GetSettingName().Value = "Material " + (Materials.Count + 1);
        Materials.Add(dataMaterial);

        // With the import flag set, the description takes its values from a fresh copy of the
        // asset. Otherwise LoadMaterial builds the material and applies the description's own
        // values to it.
        if(dataMaterial.GetImportMaterialProperties())
        {
            dataMaterial.Material = MonoBehaviour.Instantiate(Resources.Load<Material>("Materials/" + dataMaterial.GetAssetPath()));
            dataMaterial.SetDataFromMaterial(ManagerTextures);
        }
        else
        {
            LoadMaterial(dataMaterial.Id);
        }

        return dataMaterial;
    }

    public DataMaterial AddDataMaterial(DataMaterial dataMaterial)
    {
        DataMaterial clonedDataMaterial = dataMaterial.Clone() as DataMaterial;        
        clonedDataMaterial.GetSettingName().Value = "Copy of " + dataMaterial.GetName();

        // An imported source gets a new Material on the same shader, which has that shader's
        // defaults and not the source material's values.
        if (dataMaterial.Imported)
        {
            clonedDataMaterial.Material = new Material(dataMaterial.Material.shader);
        }

        Materials.Add(clonedDataMaterial);
        
        return clonedDataMaterial;
    }

    public DataMaterial AddDataMaterial(Material material)
    {
        DataMaterial dataMaterial;

        // Shader names containing "Unlit" map to a cutout or an opaque unlit type; anything else
        // is classified by its RenderType tag, with opaque as the default.
        if (material.shader.name.Contains("Unlit"))
        {
            if (material.GetTag("RenderType", true) == "TransparentCutout")
            {
                dataMaterial = new DataMaterialUnlitTransparentCutout();
            }
            else
            {
                dataMaterial = new DataMaterialUnlitOpaque();
            }
        }
        else
        {
            switch (material.GetTag("RenderType", true))
            {
                case "Transparent":
                    dataMaterial = new DataMaterialLitTransparent();
                    break;
                case "TransparentCutout":
                    dataMaterial = new DataMaterialLitTransparentCutout();
                    break;
                default:
                    dataMaterial = new DataMaterialLitOpaque();
                    break;
            }
        }

        dataMaterial.Initialize();
        dataMaterial.Imported = true;
        dataMaterial.SourceName = material.name;
        dataMaterial.Material = material;
        dataMaterial.SetDataFromMaterial(ManagerTextures);

        Materials.Add(dataMaterial);

        return dataMaterial;
    }

    public void LoadMaterials()
    {
        // Unlike ManagerLinks.LoadLinks, this method reads ManagerUI.ProgressionBox without a null
        // check, so the box must exist before it is called.
        List<DataMaterial> notLoadedMaterials = Materials.FindAll(dataItem => dataItem.Loaded == false);

        List<string> subSteps = new List<string>();
        foreach (DataMaterial item in notLoadedMaterials)
        {
            subSteps.Add(item.GetSettingName().Value);
        }
        ManagerUI.ProgressionBox.SetSubSteps("Materials", subSteps);

        foreach (DataMaterial dataMaterial in notLoadedMaterials)
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Materials", dataMaterial.GetSettingName().Value);
            LoadMaterial(dataMaterial.Id);
            ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Materials", dataMaterial.GetSettingName().Value, 1);
        }
    }

    public Material LoadMaterial(Guid materialDataId)
    {
        DataMaterial dataMaterial = GetDataMaterial(materialDataId);
        
        // Returns null without doing anything when the id is unknown or the material is already
        // loaded.
        if (dataMaterial != null && dataMaterial.Loaded == false)
        {
            if (dataMaterial.Imported == false)
            {
                // Any previous instance is destroyed before a new one is created from Resources,
                // so only one copy is kept per description. Imported materials keep the Material
                // they wrap.
                if(dataMaterial.Material != null)
                {
                    UnityEngine.Object.Destroy(dataMaterial.Material);
                }
                dataMaterial.Material = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<Material>("Materials/" + dataMaterial.GetAssetPath()));
                dataMaterial.Material.name = dataMaterial.GetSettingName().Value;
            }
            dataMaterial.InitializeMaterial(ManagerTextures);

            dataMaterial.Loaded = true;

            return dataMaterial.Material;
        }

        return null;
    }

    public void DeleteMaterials()
    {
        // Walks backwards because DeleteMaterial removes entries from the list during the loop.
        for (int i = Materials.Count - 1; i >= 0; i--)
        {
            DeleteMaterial(Materials[i].Id);
        }
        Materials.Clear();
    }

    public void DeleteMaterial(Guid materialId)
    {
        DataMaterial materialData = GetDataMaterial(materialId);
        if (materialData != null)
        {
            UnloadMaterial(materialId);
            
            Materials.Remove(materialData);            
        }
    }

    void UnloadMaterial(Guid materialId)
    {
        DataMaterial materialData = GetDataMaterial(materialId);
        if (materialData != null)
        {
            materialData.Loaded = false;

            // The description stays usable after this, and RestoreMaterial or LoadMaterial can
            // build a new instance for it later.
            UnityEngine.Object.Destroy(materialData.Material);
        }
    }
    
    public void RestoreMaterial(DataMaterial material)
    {
        if(material != null)
        {
            Materials.Add(material);

            LoadMaterial(material.Id);
        }
    }

    public DataMaterial GetDataMaterial(Guid dataMaterialId)
    {
        return Materials.Find(materialData => materialData.Id == dataMaterialId);
    }

    public DataMaterial GetDataMaterialSelected()
    {
        return GetDataMaterial(DataMaterialSelectedId);
    }

    void OnObjectSelectedChanged(object obj, EventArgs args)
    {
        DataObject dataObject = obj as DataObject;
        if (dataObject != null)
        {
            // Only mesh objects, or types derived from DataObjectMesh, change the selection; any
            // other object leaves it unchanged.
            if (dataObject.GetType() == typeof(DataObjectMesh) || dataObject.GetType().IsSubclassOf(typeof(DataObjectMesh)))
            {
                if ((dataObject as DataObjectMesh).MaterialIds.Count > 0)
                {
                    // The selected surface index picks the material id for that surface. A mesh
                    // with no materials clears the selection to Guid.Empty.
                    ManagerMaterials.DataMaterialSelectedId = (dataObject as DataObjectMesh).MaterialIds[(dataObject as DataObjectMesh).SurfaceIndexSelected];
                }
                else
                {
                    ManagerMaterials.DataMaterialSelectedId = Guid.Empty;
                }
            }
        }
    }

    public List<Guid> GetTextures(Guid dataMaterialId)
    {
        List<Guid> textures = new List<Guid>();

        DataMaterial dataMaterial = GetDataMaterial(dataMaterialId);
        if(dataMaterial != null)
        {
            // Only parameters whose exact type is DataParameterMap are collected, and the Guid
            // value of each one is returned.
            List<DataParameter> dataParameterMaps = dataMaterial.Properties.FindAll(property => property.GetType() == typeof(DataParameterMap));

            foreach (DataParameterMap parameter in dataParameterMaps)
            {
                textures.Add(parameter.Value);
            }
        }
        return textures;
    }
}
