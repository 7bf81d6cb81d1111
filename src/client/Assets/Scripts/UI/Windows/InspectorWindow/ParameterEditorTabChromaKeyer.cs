/*
 * Builds the inspector tab for a chroma-keyer material. It adds a button that opens a monitor
 * window, one editor per material property, and a "Capture" button. The monitor also opens on its
 * own when the material already reports that it should be shown. The window reference is kept so
 * that Close can shut the monitor together with the tab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using TalteTix;

public class ParameterEditorTabChromaKeyer : ParameterEditorTabMaterial
{
    Window chromaKeyerMonitorWindow;

    public override void BuildPropertiesEditor()
    {      
        // Sets the material's show-monitor setting to true and then opens the window.
        ParameterEditorHeader.ParametersEditorBuilder.AddButton("Open monitor", delegate ()
        {
            (DataMaterial as DataMaterialChromaKeyer).GetSettingShowMonitor().Value = true;
            OpenMonitorWindow(); 
        });
        // For each property, the first callback writes the value straight into the material. The
        // second callback queues a SetMaterialProperty command instead.
        foreach (DataParameter property in (DataMaterial as DataMaterialChromaKeyer).Properties)
        {
            ParameterEditorHeader.ParametersEditorBuilder.BuildParameterEditor(property,
                delegate (DataParameter dataParameter)
                {
                    (DataMaterial as DataMaterialChromaKeyer).SetMaterialProperty(dataParameter);
                },
                delegate (DataParameter dataParameter)
                {
                    ManagerCommands.AddCommand<ManagerCommands.SetMaterialProperty>(new ManagerCommands.SetMaterialProperty(DataMaterial.Id, dataParameter));
                },
                DataMaterial.Id,
                delegate (DataParameter dataParameter) 
                {
                    // A reset collects every property whose GroupName equals the name of the
                    // parameter passed in, so a group header resets all its members in one
                    // command. If nothing matches, an empty list is sent.
                    List<DataParameter> groupProperties = (DataMaterial as DataMaterialChromaKeyer).Properties.FindAll(property => property.GroupName == dataParameter.Name);
                    ManagerCommands.AddCommand<ManagerCommands.ResetMaterialProperties>(new ManagerCommands.ResetMaterialProperties(DataMaterial.Id, groupProperties));
                }
                );
        }
        ParameterEditorHeader.ParametersEditorBuilder.AddButton("Capture", delegate () { (DataMaterial as DataMaterialChromaKeyer).Capture = true; }, "mattekey");

        // Runs while the tab is being built, so the monitor comes back whenever GetShowMonitor is
        // true.
        if((DataMaterial as DataMaterialChromaKeyer).GetShowMonitor())
        {
            OpenMonitorWindow(); 
        }
    }

    void OpenMonitorWindow()
    {
        // The window is cast with `as`, so a window of another type gives null and Initialize
        // throws a NullReferenceException.
        chromaKeyerMonitorWindow = ManagerUI.OpenWindow("ChromaKeyerMonitorWindow");
        (chromaKeyerMonitorWindow as ChromaKeyerMonitorWindow).Initialize(DataMaterial as DataMaterialChromaKeyer);     
    }

    public override void Close()
    {
        // The monitor exists only if it was opened, so the reference may still be null.
        if (chromaKeyerMonitorWindow != null)
        {
            chromaKeyerMonitorWindow.Close();
        }

        base.Close();
    }
}
