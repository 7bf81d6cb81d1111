/*
 * Edits the animations of the currently selected data object. The window keeps only that object's
 * id and looks the object up again whenever it needs it. It follows selection changes and the
 * object's AnimationListChanged event, tearing down and rebuilding its editors each time. A main
 * header offers adding an animation, and below it one nested AnimationEditor per animation id
 * builds headers, settings editors, a playback controller and key frame editors from Resources
 * prefabs. Edits are queued as ManagerCommands commands rather than applied directly, and Close
 * must run so the managers' events stop referencing this window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimationWindow : Window
{
    [SerializeField] private Transform contentMainHeader;
    [SerializeField] private Transform contentEditor;
    /// <summary>
    /// Id of the object being edited. It is set from the selection in Initialize and
    /// OnDataObjectSelectedChanged, and cleared to Guid.Empty when nothing is selected.
    /// </summary>
    private Guid dataObjectId;
    private ParameterEditorHeader mainHeader;
    /// <summary>
    /// Holds one entry per animation id of the object and is rebuilt from scratch by
    /// BuildAnimationEditors.
    /// </summary>
    private List<AnimationEditor> animationEditors;

    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback callback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, callback, fullScreenTargetNumber);

        // Created before anything else, so CloseAnimationEditors and the input handler have a list
        // to walk even when no object is selected.
        animationEditors = new List<AnimationEditor>();

        TalteTix.DataObject dataObject = ManagerObjects.GetDataObjectSelected();
        if (dataObject != null)
        {
            dataObjectId = dataObject.Id;

            // The matching unsubscribe, in OnDataObjectSelectedChanged and in Close, finds the
            // object through dataObjectId, so the id must keep pointing at the object subscribed
            // here.
            dataObject.AnimationListChanged += OnAnimationListChanged;

            BuildEditor();
        }

        // The selection and input subscriptions are made even without a selected object, so the
        // window can open empty and fill in once something is picked.
        ManagerObjects.ObjectSelectedChanged += OnDataObjectSelectedChanged;

        ManagerUI.ApplicationPlayerInput.onActionTriggered += OnApplicationPlayerInputActionTriggered;

        Initialized = true;
    }

    /// <summary>
    /// Builds the header for the object in dataObjectId and then its animation editors, so callers
    /// set dataObjectId first. The label is the object's name setting plus " animations": a name of
    /// "Cube" gives "Cube animations".
    /// </summary>
    private void BuildEditor()
    {
        TalteTix.DataObject dataObject = ManagerObjects.GetDataObject(dataObjectId);

        mainHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), contentMainHeader) as GameObject).GetComponent<ParameterEditorHeader>();
        mainHeader.Initialize(dataObject.GetSettingName().Value + " animations", false, false, false, false, true, false, true, true);
        // The callback reads the field when pressed, not a copy taken now, so after a selection
        // change it targets the newly selected object.
        mainHeader.AddPressedCallBack = () =>
        {
            ManagerCommands.AddCommand<ManagerCommands.AddAnimation>(new ManagerCommands.AddAnimation(dataObjectId));
        };

        BuildAnimationEditors();
    }

    /// <summary>
    /// Rebuilds only the per-animation editors and leaves the main header alone, which is why it
    /// can also serve as the AnimationListChanged handler's body.
    /// </summary>
    private void BuildAnimationEditors()
    {
        // Existing editors are closed first; without this, each list change would stack another
        // copy of every editor into contentEditor.
        CloseAnimationEditors();

        TalteTix.DataObject dataObject = ManagerObjects.GetDataObject(dataObjectId);

        if (dataObject != null && dataObject.AnimationIds.Count > 0)
        {
            // Editors are created in the order of AnimationIds, so their order in the content
            // follows the object's list. An empty list builds no animation editors.
            foreach (Guid dataAnimationId in dataObject.AnimationIds)
            {
                AnimationEditor animationEditor = new AnimationEditor(this, dataAnimationId, contentEditor);
                animationEditors.Add(animationEditor);
            }
        }

        // Runs even when nothing was built, so the layout also shrinks after the last animation is
        // removed.
        RebuildContentLayout();
    }

    /// <summary>
    /// The old object is found through the stored id and unsubscribed before dataObjectId is
    /// overwritten. Reversing these steps would leave the handler on the previous object, and that
    /// object would keep rebuilding this window's editors.
    /// </summary>
    private void OnDataObjectSelectedChanged(object obj, EventArgs args)
    {
        TalteTix.DataObject dataObject = ManagerObjects.GetDataObject(dataObjectId);

        if (dataObject != null)
        {
            dataObject.AnimationListChanged -= OnAnimationListChanged;
        }

        // Removes both the header and all animation editors, since BuildEditor below instantiates
        // a fresh header.
        CloseEditors();

        dataObject = ManagerObjects.GetDataObjectSelected();
        if (dataObject != null)
        {
            dataObjectId = dataObject.Id;

            BuildEditor();

            dataObject.AnimationListChanged += OnAnimationListChanged;
        }
        else
        {
            dataObjectId = Guid.Empty;
        }
    }

    private void OnAnimationListChanged(object obj, EventArgs args)
    {
        BuildAnimationEditors();
    }

    /// <summary>
    /// Plays every listed animation at once. This happens only when the pointer is over this
    /// window, the action is named "AnimationPlay" and it has reached the Performed phase, so the
    /// other phase callbacks of the same press are ignored.
    /// </summary>
    private void OnApplicationPlayerInputActionTriggered(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (ManagerUI.ManagerUI.MouseOverWindow == this && context.action.name == "AnimationPlay" && context.action.phase == UnityEngine.InputSystem.InputActionPhase.Performed)
        {
            foreach (AnimationEditor animationEditor in animationEditors)
            {
                animationEditor.Play();
            }
        }
    }

    /// <summary>
    /// Each editor's Close releases its own subscriptions and UI objects before the list is
    /// emptied; clearing the list alone would leave them in the scene.
    /// </summary>
    private void CloseAnimationEditors()
    {
        for (int i = 0; i < animationEditors.Count; i++)
        {
            animationEditors[i].Close();
        }

        animationEditors.Clear();
    }

    /// <summary>
    /// Closes the animation editors and then the main header. The mainHeader field itself stays
    /// set.
    /// </summary>
    private void CloseEditors()
    {
        CloseAnimationEditors();

        if (mainHeader != null)
        {
            mainHeader.Close();
        }
    }

    /// <summary>
    /// Removes the input, list-changed and selection handlers before tearing down the UI, so none
    /// of them runs against half-closed editors.
    /// </summary>
    public override void Close()
    {
        ManagerUI.ApplicationPlayerInput.onActionTriggered -= OnApplicationPlayerInputActionTriggered;

        TalteTix.DataObject dataObject = ManagerObjects.GetDataObject(dataObjectId);
        if (dataObject != null)
        {
            dataObject.AnimationListChanged -= OnAnimationListChanged;
        }

        ManagerObjects.ObjectSelectedChanged -= OnDataObjectSelectedChanged;

        CloseEditors();

        if (mainHeader != null)
        {
            mainHeader.Close();
        }

        base.Close();
    }

    /// <summary>
    /// Editor for one animation of the window's object. It holds only the animation id and fetches
    /// the animation again through the window's ManagerAnimations. As a nested class, it reads the
    /// window's private dataObjectId directly.
    /// </summary>
    private class AnimationEditor
    {
        private AnimationWindow animationWindow;
        private Guid dataAnimationId;
        /// <summary>
        /// This is the window's shared contentEditor, so every animation editor of the window is
        /// parented into this one container.
        /// </summary>
        private Transform contentAnimationEditor;
        private ParameterEditorHeader animationEditorHeader;
        private ParameterEditorHeader animationPropertiesEditorHeader;
        private AnimationController animationController;
        private ParameterEditorHeader animatedPropertyEditorHeader;
        /// <summary>
        /// Holds one editor per property of the object, and is filled only for animations that are
        /// not imported.
        /// </summary>
        private List<AnimatedPropertyKeyFrameEditor> animatedPropertyKeyFrameEditors;

        public AnimationEditor(AnimationWindow animationWindow, Guid dataAnimationId, Transform contentAnimationEditor)
        {
            this.animationWindow = animationWindow;
            this.dataAnimationId = dataAnimationId;
            this.contentAnimationEditor = contentAnimationEditor;

            animatedPropertyKeyFrameEditors = new List<AnimatedPropertyKeyFrameEditor>();

            // The layout is rebuilt right after building, so the content is measured with this
            // editor included.
            BuildAnimationEditor();

            RebuildContentLayout();
        }

        /// <summary>
        /// Returns early when the animation id no longer resolves, leaving every header and the
        /// controller null. Close handles that with null-conditional calls, and the key frame list
        /// already exists because the constructor creates it before this runs.
        /// </summary>
        private void BuildAnimationEditor()
        {
            TalteTix.DataAnimation dataAnimation = animationWindow.ManagerAnimations.GetDataAnimation(dataAnimationId);

            if (dataAnimation == null)
            {
                return;
            }

            animationEditorHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), contentAnimationEditor) as GameObject).GetComponent<ParameterEditorHeader>();
            // The header's initial expanded state comes from dataAnimation.ShowContent, and the
            // toggle callback writes it back, so the state survives rebuilds. Several flags follow
            // !dataAnimation.Imported, so imported and non-imported animations get different
            // header options.
            animationEditorHeader.Initialize(dataAnimation.GetName(), true, false, !dataAnimation.Imported, false, false, !dataAnimation.Imported, dataAnimation.ShowContent, true);
            animationEditorHeader.ToggleShowContentChangedCallBack = (value) =>
            {
                dataAnimation.ShowContent = value;
            };
            animationEditorHeader.ResetPressedCallBack = () =>
            {
                animationWindow.ManagerCommands.AddCommand<ManagerCommands.ResetAnimation>(new ManagerCommands.ResetAnimation(dataAnimationId));
            };
            animationEditorHeader.RemovePressedCallBack = () =>
            {
                // Removal sends the window's object id as it is at the moment of the press,
                // together with this animation's id.
                animationWindow.ManagerCommands.AddCommand<ManagerCommands.RemoveAnimation>(new ManagerCommands.RemoveAnimation(animationWindow.dataObjectId, dataAnimationId));
            };

            // The settings header is nested inside the animation header's parameter builder
            // transform, not placed directly in the window content.
            animationPropertiesEditorHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), animationEditorHeader.ParametersEditorBuilder.transform) as GameObject).GetComponent<ParameterEditorHeader>();
            animationPropertiesEditorHeader.Initialize("Animation settings", true, false, true, false, false, false, dataAnimation.ShowSettings, true);
            animationPropertiesEditorHeader.ToggleShowContentChangedCallBack = (value) =>
            {
                dataAnimation.ShowSettings = value;
            };
            animationPropertiesEditorHeader.ResetPressedCallBack = () =>
            {
                animationWindow.ManagerCommands.AddCommand<ManagerCommands.ResetAnimationSettings>(new ManagerCommands.ResetAnimationSettings(dataAnimationId));
            };

            // Each setting gets a parameter editor whose second callback queues
            // SetAnimationSetting. The first callback is left empty, so only the second one
            // changes data.
            foreach (TalteTix.DataParameter dataParameter in dataAnimation.Settings)
            {
                animationPropertiesEditorHeader.ParametersEditorBuilder.BuildParameterEditor(dataParameter,
                    (dataParameterResult) =>
                    {
                    }, (dataParameterResult) =>
                    {
                        animationWindow.ManagerCommands.AddCommand<ManagerCommands.SetAnimationSetting>(new ManagerCommands.SetAnimationSetting(dataAnimation.Id, dataParameterResult));
                    }
                , dataAnimation.Id);
            }
            // Keeps the header label in step with the "name" setting; Close removes this handler
            // from the same setting.
            dataAnimation.GetSetting("name").ValueChanged += OnAnimationNameChanged;

            if (!dataAnimation.Imported)
            {
                animatedPropertyEditorHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), animationEditorHeader.ParametersEditorBuilder.transform) as GameObject).GetComponent<ParameterEditorHeader>();
                animatedPropertyEditorHeader.Initialize("Key frames", true, false, true, false, false, false, dataAnimation.ShowKeyFrames, true);
                animatedPropertyEditorHeader.ToggleShowContentChangedCallBack = (value) =>
                {
                    dataAnimation.ShowKeyFrames = value;
                };
            }

            // The controller goes under the key frames header when one exists, which is only for
            // non-imported animations, and otherwise directly under the animation header.
            Transform contentAnimationPropertiesEditor = animationEditorHeader.ParametersEditorBuilder.transform;
            if (animatedPropertyEditorHeader != null)
            {
                contentAnimationPropertiesEditor = animatedPropertyEditorHeader.ParametersEditorBuilder.transform;
            }

            // The prefab path includes the application language: "UI/" + language +
            // "/AnimationWindow/AnimationController".
            animationController = (Instantiate(Resources.Load("UI/" + animationWindow.ManagerApplication.DataApplication.GetLanguage() + "/AnimationWindow/AnimationController"), contentAnimationPropertiesEditor) as GameObject).GetComponent<AnimationController>();
            animationController.Initialize(animationWindow.dataObjectId, dataAnimationId);

            // Imported animations get no key frame editors. For all others, one editor per
            // property of the window's object is placed inside the controller's property area.
            if (!dataAnimation.Imported)
            {
                foreach (TalteTix.DataParameter dataParameter in animationWindow.ManagerObjects.GetDataObject(animationWindow.dataObjectId).Properties)
                {
                    AnimatedPropertyKeyFrameEditor animatedPropertyKeyFrameEditor = (Instantiate(Resources.Load("UI/" + animationWindow.ManagerApplication.DataApplication.GetLanguage() + "/AnimationWindow/AnimatedPropertyKeyFrameEditor"), animationController.ContentAnimationPropertiesEditor) as GameObject).GetComponent<AnimatedPropertyKeyFrameEditor>();
                    animatedPropertyKeyFrameEditor.Initialize(animationWindow.dataObjectId, dataAnimationId, dataParameter);

                    animatedPropertyKeyFrameEditors.Add(animatedPropertyKeyFrameEditor);
                }
            }
        }

        /// <summary>
        /// GetComponentsInChildren includes the root. Each RectTransform is rebuilt before the root
        /// is rebuilt again, so nested layouts are recalculated immediately. Because the container
        /// is shared, this rebuilds every animation editor, not only this one.
        /// </summary>
        private void RebuildContentLayout()
        {
            foreach (RectTransform rect in contentAnimationEditor.GetComponentsInChildren<RectTransform>())
            {
                UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            }

            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(contentAnimationEditor.GetComponent<RectTransform>());
        }

        /// <summary>
        /// Treats the sender as the string setting that changed and uses its new value as the
        /// header label.
        /// </summary>
        private void OnAnimationNameChanged(object obj, EventArgs args)
        {
            string name = (obj as TalteTix.DataParameterString).Value;
            animationEditorHeader.SetLabel(name);
        }

        public void Play()
        {
            animationWindow.ManagerAnimations.AnimationPlay(dataAnimationId);
        }

        /// <summary>
        /// Removes the name handler, then closes the key frame editors and the inner headers and
        /// controller before the animation header that contains them.
        /// </summary>
        public void Close()
        {
            TalteTix.DataAnimation dataAnimation = animationWindow.ManagerAnimations.GetDataAnimation(dataAnimationId);

            if (dataAnimation != null)
            {
                dataAnimation.GetSetting("name").ValueChanged -= OnAnimationNameChanged;
            }

            for (int i = 0; i < animatedPropertyKeyFrameEditors.Count; i++)
            {
                animatedPropertyKeyFrameEditors[i].Close();
            }
            animatedPropertyKeyFrameEditors.Clear();

            animatedPropertyEditorHeader?.Close();
            animationPropertiesEditorHeader?.Close();
            animationController?.Close();
            animationEditorHeader?.Close();
        }
    }
}
