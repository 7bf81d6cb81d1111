/*
 * Builds one header per mesh surface, the first reusing the base header. Each holds a material
 * dropdown, New and Duplicate buttons, the material's name and its properties, and every edit is
 * sent as a ManagerCommands command. Dropdown indices point into dataMaterials, which
 * UpdateMaterialLists rebuilds. BuildPropertiesEditor subscribes to the mesh's NewDataMaterial
 * event and to history changes, and Close unsubscribes them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using TalteTix;

// The material tab of a mesh: a header a surface, with the surface's material among the project's materials,
// a new or a duplicated material, its name and its properties
public class ParameterEditorTabSurfaceMaterials : ParameterEditorTabMaterial
{
    /// <summary>
    /// surfaceHeaders and surfaceMaterialLists run parallel to dataObjectMesh.MaterialIds: index i
    /// in each belongs to surface i.
    /// </summary>
    DataObjectMesh dataObjectMesh;
    List<ParameterEditorHeader> surfaceHeaders;
    List<DataParameterList> surfaceMaterialLists;
    List<DataMaterial> dataMaterials;

    public override void BuildPropertiesEditor()
    {
        // The item must be a DataObjectMesh; any other type gives null here, and the loop below
        // then throws.
        dataObjectMesh = ManagerObjects.GetDataObject(DataItemId) as DataObjectMesh;
        surfaceHeaders = new List<ParameterEditorHeader>();
        surfaceMaterialLists = new List<DataParameterList>();

        for (int surfaceIndex = 0; surfaceIndex < dataObjectMesh.MaterialIds.Count; surfaceIndex++)
        {
            // Surface 0 reuses the base header, so its material-name label is overwritten with
            // "Surface 1".
            ParameterEditorHeader surfaceHeader = ParameterEditorHeader;
            if (surfaceIndex > 0)
            {
                surfaceHeader = ((GameObject)Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), Content)).GetComponent<ParameterEditorHeader>();
                surfaceHeader.Initialize("", false, false, false, false, false, false, true, true, null, DataItemId);
            }
            surfaceHeader.gameObject.name = "Surface " + (surfaceIndex + 1);
            surfaceHeader.SetLabel(surfaceHeader.gameObject.name);
            surfaceHeader.SetResetEnable(true);
            // A for loop shares one variable across iterations, so the reset lambda captures this
            // copy to reset its own surface rather than the count the loop ends on.
            int index = surfaceIndex;
            surfaceHeader.ResetPressedCallBack = () =>
            {
                ManagerCommands.AddCommand<ManagerCommands.ResetMaterialProperties>(new ManagerCommands.ResetMaterialProperties(dataObjectMesh.MaterialIds[index]));
            };

            surfaceHeaders.Add(surfaceHeader);
            surfaceMaterialLists.Add(new DataParameterList { Label = "Material" });
        }

        // The dropdown editors read Values and Value, so the lists are filled before any surface
        // editor is built.
        UpdateMaterialLists();
        for (int surfaceIndex = 0; surfaceIndex < dataObjectMesh.MaterialIds.Count; surfaceIndex++)
        {
            BuildSurfaceEditor(surfaceIndex);
        }

        dataObjectMesh.NewDataMaterial += OnNewDataMaterial;
        ManagerCommands.HistoryIndexChanged += OnHistoryIndexChanged;
    }

    void BuildSurfaceEditor(int surfaceIndex)
    {
        ParametersEditorBuilder parametersEditorBuilder = surfaceHeaders[surfaceIndex].ParametersEditorBuilder;
        DataMaterial dataMaterial = ManagerMaterials.GetDataMaterial(dataObjectMesh.MaterialIds[surfaceIndex]);

        parametersEditorBuilder.CloseEditors();

        // The chosen Value indexes dataMaterials: with project materials [A, chroma keyer, B],
        // dataMaterials is [A, B], and choosing 1 sets B.
        parametersEditorBuilder.BuildParameterEditor(surfaceMaterialLists[surfaceIndex], null,
            delegate (DataParameter dataParameter)
            {
                ManagerCommands.AddCommand<ManagerCommands.SetObjectMaterial>(new ManagerCommands.SetObjectMaterial(DataItemId, surfaceIndex, dataMaterials[(dataParameter as DataParameterList).Value].Id));
            },
            DataItemId);
        parametersEditorBuilder.AddButton("New material", delegate ()
        {
            // The new material has the same type as the surface's current one.
            ManagerCommands.AddCommand<ManagerCommands.AddMaterialToObject>(new ManagerCommands.AddMaterialToObject(dataMaterial.GetType(), DataItemId, surfaceIndex));
        }).gameObject.name = "New material";
        parametersEditorBuilder.AddButton("Duplicate material", delegate ()
        {
            ManagerCommands.AddCommand<ManagerCommands.DuplicateMaterialToObject>(new ManagerCommands.DuplicateMaterialToObject(DataItemId, surfaceIndex));
        }).gameObject.name = "Duplicate material";
        parametersEditorBuilder.BuildParameterEditor(dataMaterial.GetSettingName(), null,
            delegate (DataParameter dataParameter)
            {
                ManagerCommands.AddCommand<ManagerCommands.SetMaterialName>(new ManagerCommands.SetMaterialName(dataMaterial.Id, (dataParameter as DataParameterString).Value));
            },
            dataMaterial.Id);

        foreach (DataParameter property in dataMaterial.Properties)
        {
            // The first callback applies a change straight to the material for live feedback; the
            // second records it as a command; the last resets every property whose GroupName is
            // the given parameter's name.
            parametersEditorBuilder.BuildParameterEditor(property,
                delegate (DataParameter dataParameter)
                {
                    dataMaterial.SetMaterialProperty(dataParameter);
                },
                delegate (DataParameter dataParameter)
                {
                    ManagerCommands.AddCommand<ManagerCommands.SetMaterialProperty>(new ManagerCommands.SetMaterialProperty(dataMaterial.Id, dataParameter));
                },
                dataMaterial.Id,
                delegate (DataParameter dataParameter)
                {
                    List<DataParameter> groupProperties = dataMaterial.Properties.FindAll(property => property.GroupName == dataParameter.Name);
                    ManagerCommands.AddCommand<ManagerCommands.ResetMaterialProperties>(new ManagerCommands.ResetMaterialProperties(dataMaterial.Id, groupProperties));
                }
                );
        }

        RebuildContentLayout();
    }

    // The project's materials but the chroma keyers, which have a tab of their own
    void UpdateMaterialLists()
    {
        dataMaterials = ManagerMaterials.Materials.FindAll(dataMaterial => dataMaterial.GetType() != typeof(DataMaterialChromaKeyer));
        List<string> names = dataMaterials.ConvertAll(dataMaterial => dataMaterial.GetName());

        for (int surfaceIndex = 0; surfaceIndex < surfaceMaterialLists.Count; surfaceIndex++)
        {
            surfaceMaterialLists[surfaceIndex].Values = names;
            // FindIndex gives -1 when the surface's material is a chroma keyer or not in the
            // project's list.
            surfaceMaterialLists[surfaceIndex].Value = dataMaterials.FindIndex(dataMaterial => dataMaterial.Id == dataObjectMesh.MaterialIds[surfaceIndex]);
        }
    }

    void OnNewDataMaterial(object obj, (int surfaceIndex, Guid dataMaterialId) args)
    {
        UpdateMaterialLists();
        // Only the surface that received the new material is rebuilt; the others keep their
        // editors with refreshed lists.
        BuildSurfaceEditor(args.surfaceIndex);
    }

    // A command done or undone may have added, removed or renamed a material
    void OnHistoryIndexChanged(object obj, EventArgs args)
    {
        // Only the dropdown names and selections are refreshed here; the editors themselves are
        // not rebuilt.
        UpdateMaterialLists();
    }

    public override void Close()
    {
        // dataObjectMesh is set only in BuildPropertiesEditor, so null means the tab found no
        // material and subscribed to nothing.
        if (dataObjectMesh != null)
        {
            dataObjectMesh.NewDataMaterial -= OnNewDataMaterial;
            ManagerCommands.HistoryIndexChanged -= OnHistoryIndexChanged;

            foreach (ParameterEditorHeader surfaceHeader in surfaceHeaders)
            {
                surfaceHeader.ParametersEditorBuilder.CloseEditors();
            }
        }

        base.Close();
    }
}
