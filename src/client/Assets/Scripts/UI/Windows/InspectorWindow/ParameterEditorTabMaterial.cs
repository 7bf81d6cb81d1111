/*
 * Base of the inspector tabs that edit a material. Initialize finds the material by the item id
 * or, failing that, the selected one, and adds a header named after it. It then calls the
 * subclass's BuildPropertiesEditor only when a material was found, and Close closes the header's
 * editors before the base tab closes.
 */
using System;
using UnityEngine;

using TalteTix;

public abstract class ParameterEditorTabMaterial : ParameterEditorTab
{
    public DataMaterial DataMaterial { get; private set; }
    public ParameterEditorHeader ParameterEditorHeader { get; private set; }

    public override void Initialize(Guid dataItemId)
    {
        base.Initialize(dataItemId);

        // The tab is given the material itself, or the object whose selected surface holds it
        DataMaterial = ManagerMaterials.GetDataMaterial(dataItemId) ?? ManagerMaterials.GetDataMaterialSelected();

        ParameterEditorHeader = ((GameObject)Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), Content)).GetComponent<ParameterEditorHeader>();
        // Without a material the header reads "Material" and the tab holds only the header.
        ParameterEditorHeader.Initialize(DataMaterial != null ? DataMaterial.GetName() : "Material",
                                            false,
                                            false,
                                            false,
                                            false,
                                            false,
                                            false,
                                            true,
                                            true,
                                            null,
                                            dataItemId);

        if (DataMaterial != null)
        {
            BuildPropertiesEditor();
        }

        RebuildContentLayout();
    }

    public abstract void BuildPropertiesEditor();

    public override void Close()
    {
        // ParameterEditorHeader is set only in Initialize, so Close expects Initialize to have
        // run.
        ParameterEditorHeader.ParametersEditorBuilder.CloseEditors();

        base.Close();
    }
}
