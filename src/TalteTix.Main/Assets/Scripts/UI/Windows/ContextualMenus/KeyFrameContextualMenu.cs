/*
 * Context menu for one key frame of one animated property. Its copy and paste buttons call
 * ManagerAnimations with the animation id, the property name and the key frame id. Below them it
 * builds a collapsible header holding an editor for each key frame setting and one for the key
 * frame's value. Every edit is queued as a ManagerCommands command rather than written to the data
 * directly.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class KeyFrameContextualMenu : ContextualMenu
{
    [SerializeField] private Button buttonCopyKeyframe;
    [SerializeField] private Button buttonPasteKeyframe;
    private Guid dataAnimationId;
    private string animatedName;
    private Guid keyframeId;

    /// <summary>
    /// The ids must be stored before BuildKeyFramePropertiesEditor runs, since it looks everything
    /// up from them.
    /// </summary>
    public void Initialize(Guid dataAnimationId, string animatedName, Guid keyframeId)
    {
        base.Initialize();

        this.dataAnimationId = dataAnimationId;
        this.animatedName = animatedName;
        this.keyframeId = keyframeId;

        // The listeners capture the method parameters, which hold the same values as the fields.
        buttonCopyKeyframe.onClick.AddListener(() =>
        {
            ManagerAnimations.CopyKeyframe(dataAnimationId, animatedName, keyframeId);
        });

        buttonPasteKeyframe.onClick.AddListener(() =>
        {
            ManagerAnimations.PaseKeyframe(dataAnimationId, animatedName, keyframeId);
        });

        BuildKeyFramePropertiesEditor();
    }

    /// <summary>
    /// Looks up the animation, the property and the key frame in turn, and builds nothing if any of
    /// them is missing or the property has no key frames. The layout is rebuilt in every case.
    /// </summary>
    private void BuildKeyFramePropertiesEditor()
    {
        TalteTix.DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);
        if (dataAnimation != null)
        {
            TalteTix.DataAnimation.AnimatedProperty animatedProperty = dataAnimation.GetAnimatedProperty(animatedName);
            if (animatedProperty != null && animatedProperty.KeyFrames.Count > 0)
            {
                TalteTix.DataKeyFrame dataKeyFrame = animatedProperty.GetKeyFrame(keyframeId);
                if (dataKeyFrame != null)
                {
                    ParameterEditorHeader parameterEditorHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), Content) as GameObject).GetComponent<ParameterEditorHeader>();
                    // The label uses the key frame's index plus one, so the key frame at index 0
                    // reads "Key frame 1".
                    parameterEditorHeader.Initialize("Key frame " + (animatedProperty.GetKeyFrameIndex(keyframeId) + 1).ToString(), false, false, false, false, false, false, true, true);
                    parameterEditorHeader.ToggleShowContentChangedCallBack = (value) =>
                    {
                        // The expanded state is stored on the animated property, not on the key
                        // frame, so all key frames of that property share it.
                        animatedProperty.ShowSettings = value;
                    };
                    parameterEditorHeader.ResetPressedCallBack = () =>
                    {
                        ManagerCommands.AddCommand<ManagerCommands.ResetKeyFrame>(new ManagerCommands.ResetKeyFrame(dataAnimationId, animatedName, dataKeyFrame.Id));
                    };

                    foreach (TalteTix.DataParameter dataParameter in dataKeyFrame.Settings)
                    {
                        // Only the second callback queues a command; the first is left empty. The
                        // key frame id is passed along as the last argument.
                        parameterEditorHeader.ParametersEditorBuilder.BuildParameterEditor(dataParameter,
                            (dataParameterResult) =>
                            {
                            }, (dataParameterResult) =>
                            {
                                ManagerCommands.AddCommand<ManagerCommands.SetKeyFrameSetting>(new ManagerCommands.SetKeyFrameSetting(dataAnimationId, animatedName, dataKeyFrame.Id, dataParameterResult));
                            }
                        , keyframeId);
                    }

                    // The value gets its own editor after the settings and is skipped when the key
                    // frame holds none. Its edits go through SetKeyFrameValue instead of
                    // SetKeyFrameSetting.
                    TalteTix.DataParameter dataParameterValue = dataKeyFrame.Value;
                    if (dataParameterValue != null)
                    {
                        parameterEditorHeader.ParametersEditorBuilder.BuildParameterEditor(dataParameterValue,
                            (dataParameterResult) =>
                            {
                            }, (dataParameterResult) =>
                            {
                                ManagerCommands.AddCommand<ManagerCommands.SetKeyFrameValue>(new ManagerCommands.SetKeyFrameValue(dataAnimationId, animatedName, dataKeyFrame.Id, dataParameterResult));
                            }
                        , keyframeId);
                    }
                }
            }
        }

        RebuildContentLayout();
    }
}
