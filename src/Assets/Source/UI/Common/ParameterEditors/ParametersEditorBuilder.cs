/*
 * Turns DataParameter objects into editor widgets by loading a prefab for each parameter type from
 * Resources and instantiating it under a list or grid container. It then relays each widget's
 * change events back to callbacks supplied by the caller. Initialize must run first, because every
 * build method searches and appends to the editors list it creates. Group headers in that list are
 * found by name, so later parameters naming that group are parented under the header's nested
 * builder. A handler keeps each widget's visibility in step with its parameter's ShowOnEditor
 * flag, and CloseEditors detaches those handlers, closes every widget and empties the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TalteTix;

public class ParametersEditorBuilder : MonoBehaviour
{
    public delegate void Rebuild();
    /// <summary>
    /// Receives a result object that carries only the Id, Label and Name of the edited parameter
    /// plus the widget's current value. That same instance is reused and overwritten on every later
    /// change from that widget.
    /// </summary>
    public delegate void ParameterEditorValueChanged( DataParameter dataParameter);
    /// <summary>
    /// Only the editor kinds that wire ValueChanging call this, and they pass it the same reused
    /// result object as their ValueChanged callback.
    /// </summary>
    public delegate void ParameterEditorValueChanging(DataParameter dataParameter);
    public delegate void ParameterEditorButtonPressed();
    /// <summary>
    /// Receives the group parameter itself, not a copy, when that group header's reset is pressed.
    /// </summary>
    public delegate void ParameterEditorGroupReset(DataParameter dataParameter);

    /// <summary>
    /// Read as each editor is built, to choose GridContent or ListContent; changing it later does
    /// not move widgets that already exist.
    /// </summary>
    public bool GridView { get { return gridView; } set { gridView = value; } }


    bool gridView = false;

    /// <summary>
    /// These containers are used when a parameter has no matching group header; a header's nested
    /// builder supplies its own containers instead.
    /// </summary>
    public Transform ListContent;
    public Transform GridContent;

    /// <summary>
    /// Pairs each data parameter with its widget in creation order, and buttons are stored with a
    /// null parameter. The group lookups and the visibility handler both search this list and take
    /// the first match.
    /// </summary>
    List<(DataParameter, ParameterEditor)> editors;

    /// <summary>
    /// Holds the last id passed to BuildParameterEditor. AddButton reuses it, so a button added
    /// before any build gets the default Guid.
    /// </summary>
    Guid dataItemId;

    /// <summary>
    /// Must be called before any build or add method, because until then the list is null and their
    /// group lookups throw. Calling it again drops the tracked pairs, while CloseEditors is what
    /// detaches the handlers and closes the widgets.
    /// </summary>
    public void Initialize()
    {
        editors = new List<(DataParameter, ParameterEditor)>();
    }

    /// <summary>
    /// Creates the widget that matches the parameter's exact runtime type, wires its events, tracks
    /// it and returns it. Types are compared with GetType equality, so a subclass of a listed type
    /// matches no branch: nothing is instantiated, tracked or subscribed, and the method returns
    /// null. The two value callbacks are invoked without a null check, so each must be non-null for
    /// every event the chosen widget raises.
    /// </summary>
    public ParameterEditor BuildParameterEditor(DataParameter dataParameter, ParameterEditorValueChanging callBackValueChanging, ParameterEditorValueChanged callBackValueChanged, Guid dataItemId = default, ParameterEditorGroupReset groupResetCallback = null)
    {
        // Stored for later AddButton calls as well as being passed to Initialize below.
        this.dataItemId = dataItemId;

        ParameterEditor parameterEditor = null;

        // Finds the first tracked widget whose Name equals the group name. Headers get their Name
        // set below, so a group must be built before its members. A member built earlier, or one
        // naming an unknown group, lands in this builder's own container, and so does a match that
        // is not a header, since the cast then yields null.
        int editorGroup = editors.FindIndex(editor => editor.Item2 != null && editor.Item2.Name == dataParameter.GroupName);
        ParameterEditorHeader parameterHeaders = null;

        if(editorGroup != -1)
        {
            parameterHeaders = editors[editorGroup].Item2 as ParameterEditorHeader;
        }

        Transform transformParent;

        // Members of a group go into the header's nested builder, and this builder's gridView flag
        // chooses between that builder's grid and list containers.
        if (parameterHeaders != null)
        {
            if(gridView)
            {
                transformParent = parameterHeaders.ParametersEditorBuilder.GridContent;
            }
            else
            {
                transformParent = parameterHeaders.ParametersEditorBuilder.ListContent;
            }
        }
        else if(gridView)
        {
            transformParent = GridContent;
        }
        else
        {
            transformParent = ListContent;
        }

        if (dataParameter.GetType() == typeof(DataParameterGroup))
        {
            DataParameterGroup dataParameterGroup = (dataParameter as DataParameterGroup);

            parameterEditor = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), transformParent) as GameObject).GetComponent<ParameterEditorHeader>();
            (parameterEditor as ParameterEditorHeader).Initialize(dataParameterGroup.Label, true, false, dataParameterGroup.ResetEnable, false, false, false, dataParameterGroup.ShowContent, default);

            // Later parameters compare their GroupName against this Name in the group lookup.
            parameterEditor.Name = dataParameterGroup.Name;

            (parameterEditor as ParameterEditorHeader).ToggleShowContentChangedCallBack = (value) =>
            {
                // Writes the expanded or collapsed state back into the group parameter. A later
                // build then passes that state to Initialize above.
                dataParameterGroup.ShowContent = value;
            };

            (parameterEditor as ParameterEditorHeader).ResetPressedCallBack = () =>
            {
                // Forwards the group parameter itself; when no callback was given, pressing reset
                // does nothing.
                if (groupResetCallback != null)
                {
                    groupResetCallback(dataParameter);
                }
            };
        }
        else if (dataParameter.GetType() == typeof(DataParameterBoolean))
        {
            parameterEditor = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorBoolean"), transformParent) as GameObject).GetComponent<ParameterEditorBoolean>();

            // A fresh result object is sent to the callbacks instead of the source parameter. It
            // copies only Id, Label and Name, and both handlers below share and overwrite this one
            // instance.
            DataParameterBoolean dataParameterBooleanResult = new DataParameterBoolean()
            {
                Id = dataParameter.Id,
                Label = dataParameter.Label,
                Name = dataParameter.Name
            };

            // Booleans relay both ValueChanging and ValueChanged, whereas several kinds below
            // relay only ValueChanged.
            parameterEditor.ValueChanging += (obj, args) =>
            {
                dataParameterBooleanResult.Value = (obj as ParameterEditorBoolean).Value;
                callBackValueChanging(dataParameterBooleanResult);
            };

            parameterEditor.ValueChanged += (obj, args) =>
            {
                dataParameterBooleanResult.Value = (obj as ParameterEditorBoolean).Value;
                callBackValueChanged(dataParameterBooleanResult);
            };
        }
        else if (dataParameter.GetType() == typeof(DataParameterColor))
        {
            parameterEditor = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorColor"), transformParent) as GameObject).GetComponent<ParameterEditorColor>();

            DataParameterColor dataParameterColorResult = new DataParameterColor
            {
                Id = dataParameter.Id,
                Label = dataParameter.Label,
                Name = dataParameter.Name
            };

            parameterEditor.ValueChanging += (obj, args) =>
            {
                // The widget's Color property is what is copied into Value.
                dataParameterColorResult.Value = (obj as ParameterEditorColor).Color;
                callBackValueChanging(dataParameterColorResult);
            };

            parameterEditor.ValueChanged += (obj, args) =>
            {
                dataParameterColorResult.Value = (obj as ParameterEditorColor).Color;
                callBackValueChanged(dataParameterColorResult);
            };
        }
        else if (dataParameter.GetType() == typeof(DataParameterList))
        {
            // Lists use a dropdown that relays only ValueChanged, so callBackValueChanging is
            // never called for them.
            parameterEditor = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorDropdown"), transformParent) as GameObject).GetComponent<ParameterEditorDropdown>();

            DataParameterList dataParameterListResult = new DataParameterList
            {
                Id = dataParameter.Id,
                Label = dataParameter.Label,
                Name = dataParameter.Name
            };

            parameterEditor.ValueChanged += (obj, ars) =>
            {
                dataParameterListResult.Value = (obj as ParameterEditorDropdown).Value;
                callBackValueChanged(dataParameterListResult);
            };
        }
        else if (dataParameter.GetType() == typeof(DataParameterString))
        {
            // Strings use the same input field prefab as AddInputField, but no remove callback is
            // attached here.
            parameterEditor = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorInputField"), transformParent) as GameObject).GetComponent<ParameterEditorInputField>();

            DataParameterString dataParameterStringResult = new DataParameterString
            {
                Id = dataParameter.Id,
                Label = dataParameter.Label,
                Name = dataParameter.Name
            };

            parameterEditor.ValueChanged += (obj, args) =>
            {
                dataParameterStringResult.Value = (obj as ParameterEditorInputField).Value;
                callBackValueChanged(dataParameterStringResult);
            };
        }
        else if (dataParameter.GetType() == typeof(DataParameterInt))
        {
            // SliderEnable chooses between the slider and the plain field prefabs. Only the slider
            // variant relays ValueChanging.
            if ((dataParameter as DataParameterInt).SliderEnable == true)
            {
                parameterEditor = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorIntSlider"), transformParent) as GameObject).GetComponent<ParameterEditorIntSlider>();

                DataParameterInt dataParameterIntResult = new DataParameterInt
                {
                    Id = dataParameter.Id,
                    Label = dataParameter.Label,
                    Name = dataParameter.Name
                };

                parameterEditor.ValueChanging += (obj, ars) =>
                {
                    dataParameterIntResult.Value = (obj as ParameterEditorIntSlider).Value;
                    callBackValueChanging(dataParameterIntResult);
                };

                parameterEditor.ValueChanged += (obj, ars) =>
                {
                    dataParameterIntResult.Value = (obj as ParameterEditorIntSlider).Value;
                    callBackValueChanged(dataParameterIntResult);
                };
            }
            else
            {
                parameterEditor = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorInt"), transformParent) as GameObject).GetComponent<ParameterEditorInt>();

                DataParameterInt dataParameterIntResult = new DataParameterInt
                {
                    Id = dataParameter.Id,
                    Label = dataParameter.Label,
                    Name = dataParameter.Name
                };

                parameterEditor.ValueChanged += (obj, ars) =>
                {
                    dataParameterIntResult.Value = (obj as ParameterEditorInt).Value;
                    callBackValueChanged(dataParameterIntResult);
                };
            }
        }
        else if (dataParameter.GetType() == typeof(DataParameterFloat))
        {
            // Follows the same split as integers: the slider variant relays both events and the
            // plain field only ValueChanged.
            if ((dataParameter as DataParameterFloat).SliderEnable == true)
            {
                parameterEditor = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorFloatSlider"), transformParent) as GameObject).GetComponent<ParameterEditorFloatSlider>();

                DataParameterFloat dataParameterFloatResult = new DataParameterFloat
                {
                    Id = dataParameter.Id,
                    Label = dataParameter.Label,
                    Name = dataParameter.Name
                };

                parameterEditor.ValueChanging += (obj, ars) =>
                {
                    dataParameterFloatResult.Value = (obj as ParameterEditorFloatSlider).Value;
                    callBackValueChanging(dataParameterFloatResult);
                };

                parameterEditor.ValueChanged += (obj, ars) =>
                {
                    dataParameterFloatResult.Value = (obj as ParameterEditorFloatSlider).Value;
                    callBackValueChanged(dataParameterFloatResult);
                };
            }
            else
            {
                parameterEditor = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorFloat"), transformParent) as GameObject).GetComponent<ParameterEditorFloat>();

                DataParameterFloat dataParameterFloatResult = new DataParameterFloat
                {
                    Id = dataParameter.Id,
                    Label = dataParameter.Label,
                    Name = dataParameter.Name
                };

                parameterEditor.ValueChanged += (obj, ars) =>
                {
                    dataParameterFloatResult.Value = (obj as ParameterEditorFloat).Value;
                    callBackValueChanged(dataParameterFloatResult);
                };
            }
        }
        else if (dataParameter.GetType() == typeof(DataParameterMap))
        {
            parameterEditor = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorMap"), transformParent) as GameObject).GetComponent<ParameterEditorMap>();

            DataParameterMap dataParameterMapResult = new DataParameterMap
            {
                Id = dataParameter.Id,
                Label = dataParameter.Label,
                Name = dataParameter.Name
            };

            parameterEditor.ValueChanged += (obj, args) =>
            {
                // The value relayed is the widget's DataTextureId rather than any texture data.
                dataParameterMapResult.Value = (obj as ParameterEditorMap).DataTextureId;
                callBackValueChanged(dataParameterMapResult);
            };
        }
        else if (dataParameter.GetType() == typeof(DataParameterVector2))
        {
            parameterEditor = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorVector2"), transformParent) as GameObject).GetComponent<ParameterEditorVector2>();

            DataParameterVector2 dataParameterEditorVector2Result = new DataParameterVector2
            {
                Id = dataParameter.Id,
                Label = dataParameter.Label,
                Name = dataParameter.Name
            };

            parameterEditor.ValueChanging += (obj, args) =>
            {
                dataParameterEditorVector2Result.Value = (obj as ParameterEditorVector2).Value;
                callBackValueChanging(dataParameterEditorVector2Result);
            };

            parameterEditor.ValueChanged += (obj, ars) =>
            {
                dataParameterEditorVector2Result.Value = (obj as ParameterEditorVector2).Value;
                callBackValueChanged(dataParameterEditorVector2Result);
            };
        }
        else if (dataParameter.GetType() == typeof(DataParameterVector3))
        {
            parameterEditor = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorVector3"), transformParent) as GameObject).GetComponent<ParameterEditorVector3>();

            DataParameterVector3 dataParameterEditorVector3Result = new DataParameterVector3
            {
                Id = dataParameter.Id,
                Label = dataParameter.Label,
                Name = dataParameter.Name
            };

            parameterEditor.ValueChanging += (obj, args) =>
            {
                dataParameterEditorVector3Result.Value = (obj as ParameterEditorVector3).Value;
                callBackValueChanging(dataParameterEditorVector3Result);
            };

            parameterEditor.ValueChanged += (obj, ars) =>
            {
                dataParameterEditorVector3Result.Value = (obj as ParameterEditorVector3).Value;
                callBackValueChanged(dataParameterEditorVector3Result);
            };
        }
        else if (dataParameter.GetType() == typeof(DataParameterVector4))
        {
            // EditorType chooses between the slider and coordinates prefabs. Both carry a
            // ParameterEditorVector4 component, so one set of handlers below serves either of
            // them.
            switch ((dataParameter as DataParameterVector4).EditorType)
            {
                case DataParameterVector4.EditorTypes.Slider:
                    parameterEditor = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorVector4Slider"), transformParent) as GameObject).GetComponent<ParameterEditorVector4>();
                    break;
                case DataParameterVector4.EditorTypes.Coordinates:
                    parameterEditor = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorVector4Coordinates"), transformParent) as GameObject).GetComponent<ParameterEditorVector4>();
                    break;
            }

            DataParameterVector4 dataParameterEditorVector4Result = new DataParameterVector4
            {
                Id = dataParameter.Id,
                Label = dataParameter.Label,
                Name = dataParameter.Name
            };

            parameterEditor.ValueChanging += (obj, args) =>
            {
                dataParameterEditorVector4Result.Value = (obj as ParameterEditorVector4).Value;
                callBackValueChanging(dataParameterEditorVector4Result);
            };

            parameterEditor.ValueChanged += (obj, ars) =>
            {
                dataParameterEditorVector4Result.Value = (obj as ParameterEditorVector4).Value;
                callBackValueChanged(dataParameterEditorVector4Result);
            };
        }
        else if (dataParameter.GetType() == typeof(DataParameterCurve))
        {
            parameterEditor = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorCurve"), transformParent) as GameObject).GetComponent<ParameterEditorCurve>();

            DataParameterCurve dataParameterEditorCurveResult = new DataParameterCurve
            {
                Id = dataParameter.Id,
                Label = dataParameter.Label,
                Name = dataParameter.Name
            };

            parameterEditor.ValueChanging += (obj, args) =>
            {
                dataParameterEditorCurveResult.Value = (obj as ParameterEditorCurve).Value;
                callBackValueChanging(dataParameterEditorCurveResult);
            };

            parameterEditor.ValueChanged += (obj, ars) =>
            {
                dataParameterEditorCurveResult.Value = (obj as ParameterEditorCurve).Value;
                callBackValueChanged(dataParameterEditorCurveResult);
            };
        }

        // Every branch that produced a widget shares this tail.
        if (parameterEditor != null)
        {
            parameterEditor.gameObject.name = dataParameter.Label;

            // Initialize gets the original parameter, not the result copy, and runs after the
            // event handlers above are attached.
            parameterEditor.Initialize(dataParameter, dataItemId);

            // Hidden parameters still get a widget, only deactivated, so a later ShowOnEditor
            // change can switch it back on.
            parameterEditor.gameObject.SetActive(dataParameter.ShowOnEditor);

            editors.Add ((dataParameter, parameterEditor));
            // Only parameters built through this method subscribe, and CloseEditors removes the
            // handler again. Building the same parameter twice adds two entries and two
            // subscriptions.
            dataParameter.ShowOnEditorChanged += OnShowOnEditorValueChanged;
        }

        return parameterEditor;
    }

    /// <summary>
    /// Adds a clickable button that is not tied to any data parameter. groupName defaults to empty
    /// and so matches any tracked widget whose Name is empty. Inside a group the button is parented
    /// to the header builder's own transform rather than to its list or grid container.
    /// </summary>
    public ParameterEditor AddButton(string label, ParameterEditorButtonPressed parameterEditorButtonPressedCallBack, string groupName = "")
    {
        int editorGroup = editors.FindIndex(editor => editor.Item2 != null && editor.Item2.Name == groupName);
        ParameterEditorHeader parameterHeaders = null;

        if (editorGroup != -1)
        {
            parameterHeaders = editors[editorGroup].Item2 as ParameterEditorHeader;
        }

        Transform transformParent;

        if (parameterHeaders != null)
        {
            transformParent = parameterHeaders.ParametersEditorBuilder.transform;
        }
        else if (gridView)
        {
            transformParent = GridContent;
        }
        else
        {
            transformParent = ListContent;
        }

        ParameterEditorButton parameterButton = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorButton"), transformParent) as GameObject).GetComponent<ParameterEditorButton>();

        // Stored with a null parameter, so the visibility handler never matches it and
        // CloseEditors only closes it.
        editors.Add((null, parameterButton));

        // This temporary parameter only carries the label into Initialize. The dataItemId field
        // holds whatever the last BuildParameterEditor call stored.
        DataParameterString dataParameterButton = new DataParameterString();
        dataParameterButton.Label = label;
        parameterButton.Initialize(dataParameterButton, dataItemId);

        parameterButton.ValueChanged += (obj, args) =>
        {
            // Any ValueChanged from the button counts as a press, and no data is passed on; the
            // callback is called without a null check.
            parameterEditorButtonPressedCallBack();
        };

        return parameterButton;
    }

    /// <summary>
    /// Adds a display-only map viewer with the same placement rules as AddButton. No change
    /// callbacks are attached and no ShowOnEditorChanged subscription is made, so ShowOnEditor does
    /// not set its visibility here.
    /// </summary>
    public ParameterEditor AddMapViewer(DataParameterMap dataParameterMap)
    {
        int editorGroup = editors.FindIndex(editor => editor.Item2 != null && editor.Item2.Name == dataParameterMap.GroupName);
        ParameterEditorHeader parameterHeaders = null;

        if (editorGroup != -1)
        {
            parameterHeaders = editors[editorGroup].Item2 as ParameterEditorHeader;
        }

        Transform transformParent;

        if (parameterHeaders != null)
        {
            transformParent = parameterHeaders.ParametersEditorBuilder.transform;
        }
        else if (gridView)
        {
            transformParent = GridContent;
        }
        else
        {
            transformParent = ListContent;
        }

        ParameterEditorMapViewer parameterEditorMapViewer = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorMapViewer"), transformParent) as GameObject).GetComponent<ParameterEditorMapViewer>();

        parameterEditorMapViewer.Initialize(dataParameterMap);

        // Tracked so that CloseEditors closes it with the others.
        editors.Add((dataParameterMap, parameterEditorMapViewer));
        return parameterEditorMapViewer;
    }

    /// <summary>
    /// Shows the string parameter through ParameterEditorInfos, using the same placement rules as
    /// AddMapViewer, with no callbacks and no visibility subscription.
    /// </summary>
    public ParameterEditor AddInfos(DataParameterString dataParameterString)
    {
        int editorGroup = editors.FindIndex(editor => editor.Item2 != null && editor.Item2.Name == dataParameterString.GroupName);
        ParameterEditorHeader parameterHeaders = null;

        if (editorGroup != -1)
        {
            parameterHeaders = editors[editorGroup].Item2 as ParameterEditorHeader;
        }

        Transform transformParent;

        if (parameterHeaders != null)
        {
            transformParent = parameterHeaders.ParametersEditorBuilder.transform;
        }
        else if (gridView)
        {
            transformParent = GridContent;
        }
        else
        {
            transformParent = ListContent;
        }

        ParameterEditorInfos parameterInfos = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorInfos"), transformParent) as GameObject).GetComponent<ParameterEditorInfos>();

        parameterInfos.Initialize(dataParameterString);

        editors.Add((dataParameterString, parameterInfos));
        return parameterInfos;
    }

    /// <summary>
    /// Builds an input field that has a remove action, separately from the string branch of
    /// BuildParameterEditor. It uses its own dataItemId argument, leaves the stored field untouched
    /// and does not subscribe to ShowOnEditorChanged.
    /// </summary>
    public ParameterEditor AddInputField(DataParameter dataParameter, ParameterEditorValueChanged callBackValueChanged, ParameterEditorInputField.RemovePressed removePressedCallback, Guid dataItemId, bool deleteEnable)
    {
        int editorGroup = editors.FindIndex(editor => editor.Item2 != null && editor.Item2.Name == dataParameter.GroupName);
        ParameterEditorHeader parameterHeaders = null;

        if (editorGroup != -1)
        {
            parameterHeaders = editors[editorGroup].Item2 as ParameterEditorHeader;
        }

        Transform transformParent;

        if (parameterHeaders != null)
        {
            transformParent = parameterHeaders.ParametersEditorBuilder.transform;
        }
        else if (gridView)
        {
            transformParent = GridContent;
        }
        else
        {
            transformParent = ListContent;
        }

        ParameterEditorInputField parameterInputField = (GameObject.Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorInputField"), transformParent) as GameObject).GetComponent<ParameterEditorInputField>();

        // Initialize runs before the ValueChanged handler below is attached, the opposite order
        // from BuildParameterEditor.
        parameterInputField.Initialize(dataParameter, dataItemId);
        parameterInputField.RemovePressedCallBack = removePressedCallback;
        parameterInputField.DeleteEnable = true;

        editors.Add((dataParameter, parameterInputField));

        // The result copy holds Id, Label and Name only, and it is always a DataParameterString
        // whatever the concrete type of the parameter passed in.
        DataParameterString dataParameterStringResult = new DataParameterString
        {
            Id = dataParameter.Id,
            Label = dataParameter.Label,
            Name = dataParameter.Name
        };

        parameterInputField.ValueChanged += (obj, args) =>
        {
            dataParameterStringResult.Value = (obj as ParameterEditorInputField).Value;
            callBackValueChanged(dataParameterStringResult);
        };

        return parameterInputField;
    }

    /// <summary>
    /// Handles ShowOnEditorChanged raised by a tracked parameter, which arrives as obj. When no
    /// entry has that Id, Find returns a default tuple with a null Item1, and the check below skips
    /// it. For example, a parameter whose ShowOnEditor turns false deactivates its widget, and the
    /// layout is rebuilt at once so the space it took closes up.
    /// </summary>
    void OnShowOnEditorValueChanged(object obj, EventArgs ars)
    {
        var result = editors.Find(parameterEditor => parameterEditor.Item1 != null && parameterEditor.Item1.Id == (obj as DataParameter).Id);
        if(result.Item1 != null)
        {
            result.Item2.gameObject.SetActive(result.Item1.ShowOnEditor);

            RebuildContentLayout();
        }
    }

    /// <summary>
    /// GetComponentsInChildren returns this object's RectTransform first and then its active
    /// descendants, skipping inactive ones. Each is rebuilt immediately, and the root is rebuilt
    /// once more at the end so its size reflects the children rebuilt after it.
    /// </summary>
    public void RebuildContentLayout()
    {
        var rectTransforms = GetComponentsInChildren<RectTransform>();

        foreach(var rect in rectTransforms)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }

    /// <summary>
    /// Detaches the visibility handler from each tracked parameter, closes each widget and empties
    /// the list, so new builds can follow without another Initialize. Removing a handler that was
    /// never added, as for viewers and input fields, has no effect. When Initialize was never
    /// called, the method does nothing.
    /// </summary>
    public void CloseEditors()
    {
        if(editors != null)
        {
            foreach(var editor in editors)
            {
                if(editor.Item1 != null)
                {
                    editor.Item1.ShowOnEditorChanged -= OnShowOnEditorValueChanged;
                }

                if(editor.Item2 != null)
                {
                    editor.Item2.Close();
                }
            }

            editors.Clear();
        }
    }
}
