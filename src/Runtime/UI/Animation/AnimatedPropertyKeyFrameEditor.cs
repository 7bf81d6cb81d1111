/*
 * Drives the keyframe row for one animated property of one object within one animation: a label,
 * five buttons and a timeline of keyframe sprites. Initialize resolves the animation, its player
 * for the object and the property by id and name, wires the buttons either to player seeks or to
 * commands sent through ManagerCommands, builds the timeline, and subscribes to change events that
 * rebuild it. Update polls every frame to enable buttons by whether the player's current time sits
 * on a keyframe, and retries finding the player while it is missing. Close must run before
 * destruction so the data events stop calling this component.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TalteTix;
using static TalteTix.DataAnimation;

public class AnimatedPropertyKeyFrameEditor : Manager
{
    [SerializeField] private TMP_Text textLabel;
    [SerializeField] private Button buttonAddKeyFrame;
    [SerializeField] private Button buttonPreviousKeyFrame;
    [SerializeField] private Button buttonNextKeyFrame;
    [SerializeField] private Button buttonStoreKeyFrame;
    [SerializeField] private Button buttonDeleteKeyFrame;
    [SerializeField] private Transform contentTimeLine;
    /// <summary>
    /// Ids and the property name are kept rather than object references, so the handlers and Update
    /// can re-resolve live data from the managers on each call.
    /// </summary>
    private Guid dataObjectId;
    private Guid dataAnimationId;
    private string animatedPropertyName;
    /// <summary>
    /// Target of the Store and Delete commands; set by the Add, Previous and Next buttons and by
    /// Update whenever the current time lands on a keyframe. It keeps its last value when the time
    /// moves off a keyframe, and Update disables Store and Delete then.
    /// </summary>
    private Guid currentKeyFrameId;
    /// <summary>
    /// Null when the animation has no property of this name yet; OnAnimatedPropertiesChanged fills
    /// it in and subscribes once the property appears.
    /// </summary>
    AnimatedProperty animatedProperty;
    AnimationPlayer animationPlayer;
    /// <summary>
    /// Gates Update so polling does not start before Initialize has stored the ids and created the
    /// sprite list.
    /// </summary>
    bool initialized;
    /// <summary>
    /// Sprites currently instantiated under contentTimeLine; emptied and refilled on every rebuild.
    /// </summary>
    List<KeyFrameSprite> keyFrameSprites;

    public void Initialize(Guid dataObjectId, Guid dataAnimationId, DataParameter property)
    {
        this.dataObjectId = dataObjectId;
        this.dataAnimationId = dataAnimationId;
        this.animatedPropertyName = property.Name;

        FindManagers();

        var dataObject = ManagerObjects.GetDataObject(dataObjectId);
        var dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);
        // Null when no player exists yet for this object; Update keeps retrying this same lookup.
        animationPlayer = dataAnimation.AnimationPlayers.Find(animationPlayer => animationPlayer.DataObjectId == dataObjectId);

        animatedProperty = dataAnimation.GetAnimatedProperty(animatedPropertyName);

        // Subscribing only when the property exists avoids a null dereference; the later
        // subscription happens in OnAnimatedPropertiesChanged.
        if(animatedProperty != null)
        {
            animatedProperty.KeyFramesChanged += OnKeyFramesChanged;
        }
        
        textLabel.SetText(property.Label);
        // Must exist before BuildTimeLine, whose CloseTimeline iterates this list.
        keyFrameSprites = new List<KeyFrameSprite>();

        buttonAddKeyFrame.onClick.AddListener(() => 
        {
            if (animationPlayer != null)
            {
                // Pausing first keeps CurrentTime fixed between queuing the command and looking up
                // the new keyframe at that same time.
                animationPlayer.Pause();
                ManagerCommands.AddCommand(new ManagerCommands.AddKeyFrame(dataAnimationId, animatedPropertyName, dataObjectId, animationPlayer.CurrentTime));
                currentKeyFrameId = animatedProperty.GetKeyFrame(animationPlayer.CurrentTime).Id;
            }
        });

        buttonPreviousKeyFrame.onClick.AddListener(() => 
        {
            // Re-reads the property from the animation on each click instead of using the cached
            // field.
            var animatedProperty = ManagerAnimations.GetDataAnimation(dataAnimationId).GetAnimatedProperty(animatedPropertyName);

            if (animationPlayer != null)
            {
                var keyFrame = animatedProperty.GetPreviousKeyFrame(animationPlayer.CurrentTime);

                if(keyFrame != null)
                {
                    if (animationPlayer != null)
                    {
                        animationPlayer.Pause();
                        // After this seek, Update finds a keyframe at the current time and enables
                        // Store and Delete.
                        animationPlayer.Seek(keyFrame.GetTime());
                    }
                    currentKeyFrameId = keyFrame.Id;
                }
            }
        });

        buttonNextKeyFrame.onClick.AddListener(() => 
        {
            var animatedProperty = ManagerAnimations.GetDataAnimation(dataAnimationId).GetAnimatedProperty(animatedPropertyName);

            if (animationPlayer != null)
            {
                var keyFrame = animatedProperty.GetNextKeyFrame(animationPlayer.CurrentTime);

                if (keyFrame != null)
                {
                    animationPlayer.Pause();
                    animationPlayer.Seek(keyFrame.GetTime());
                    currentKeyFrameId = keyFrame.Id;
                }
            }
        });

        buttonStoreKeyFrame.onClick.AddListener(() => 
        {
            // Store is only enabled in Update while the current time is on a keyframe, so
            // currentKeyFrameId refers to that keyframe when clicked.
            ManagerCommands.AddCommand(new ManagerCommands.StoreKeyFrame(dataAnimation.Id, animatedPropertyName, currentKeyFrameId, dataObject.Id));
        });

        buttonDeleteKeyFrame.onClick.AddListener(() => 
        {
            ManagerCommands.AddCommand(new ManagerCommands.DeleteKeyFrame(dataAnimation.Id, animatedPropertyName, currentKeyFrameId));
        });

        BuildTimeLine();

        // Lets a property added later trigger the subscription and a rebuild.
        dataAnimation.AnimatedPropertiesChanged += OnAnimatedPropertiesChanged;
        initialized = true;
    }

    /// <summary>
    /// Discards the existing sprites, then instantiates one prefab per keyframe, in list order,
    /// from a language-specific Resources path. A missing animation, missing property or empty
    /// keyframe list leaves the timeline empty.
    /// </summary>
    private void BuildTimeLine()
    {
        CloseTimeline();

        var dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

        if (dataAnimation != null)
        {
            AnimatedProperty animatedProperty = dataAnimation.GetAnimatedProperty(animatedPropertyName);

            if (animatedProperty != null && animatedProperty.KeyFrames.Count > 0)
            {
                foreach (var keyFrame in animatedProperty.KeyFrames)
                {
                    // For a language value X the prefab path is
                    // "UI/X/AnimationWindow/KeyFrameSprite"; the loaded prefab is parented to
                    // contentTimeLine.
                    var keyFrameSprite = (UnityEngine.Object.Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/AnimationWindow/" + "KeyFrameSprite"), contentTimeLine) as GameObject).GetComponent<KeyFrameSprite>();
                    keyFrameSprite.Initialize(dataObjectId, dataAnimationId, animatedPropertyName, keyFrame.Id);
                    keyFrameSprites.Add(keyFrameSprite);
                }
            }
        }
    }

    /// <summary>
    /// Sets button states from player presence and keyframe position. Example: with keyframes
    /// present and GetKeyFrame returning one for the current time, Add is disabled and Store and
    /// Delete are enabled; when it returns null, Add is enabled and Store and Delete are disabled.
    /// Previous and Next are enabled whenever keyframes exist.
    /// </summary>
    private void Update()
    {
        if(initialized)
        {
            var dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

            if (dataAnimation != null)
            {
                if (animationPlayer != null)
                {
                    var animatedProperty = dataAnimation.GetAnimatedProperty(animatedPropertyName);

                    if (animatedProperty != null && animatedProperty.KeyFrames.Count > 0)
                    {
                        buttonPreviousKeyFrame.interactable = true;
                        buttonNextKeyFrame.interactable = true;

                        var keyFrame = animatedProperty.GetKeyFrame(animationPlayer.CurrentTime);

                        if (keyFrame != null)
                        {
                            currentKeyFrameId = keyFrame.Id;
                            buttonAddKeyFrame.interactable = false;
                            buttonStoreKeyFrame.interactable = true;
                            buttonDeleteKeyFrame.interactable = true;
                        }
                        else
                        {
                            buttonAddKeyFrame.interactable = true;
                            buttonStoreKeyFrame.interactable = false;
                            buttonDeleteKeyFrame.interactable = false;
                        }
                    }
                    else
                    {
                        // No property or no keyframes: only Add is usable.
                        buttonAddKeyFrame.interactable = true;
                        buttonPreviousKeyFrame.interactable = false;
                        buttonNextKeyFrame.interactable = false;
                        buttonStoreKeyFrame.interactable = false;
                        buttonDeleteKeyFrame.interactable = false;
                    }
                }
                else
                {
                    buttonAddKeyFrame.interactable = true;
                    buttonPreviousKeyFrame.interactable = false;
                    buttonNextKeyFrame.interactable = false;
                    buttonStoreKeyFrame.interactable = false;
                    buttonDeleteKeyFrame.interactable = false;

                    // Buttons stay in the no-player state until this lookup succeeds on a later
                    // frame.
                    animationPlayer = dataAnimation.AnimationPlayers.Find(animationPlayer => animationPlayer.DataObjectId == dataObjectId);
                }
            }
        }
    }

    private void OnAnimatedPropertiesChanged(object obj, EventArgs args)
    {
        if(animatedProperty == null)
        {
            var dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);
            animatedProperty = dataAnimation.GetAnimatedProperty(animatedPropertyName);

            if (animatedProperty != null)
            {
                animatedProperty.KeyFramesChanged += OnKeyFramesChanged;
            }
        }

        // Rebuilds on every property change, not only when this property first appears.
        BuildTimeLine();
    }

    private void OnKeyFramesChanged(object obj, EventArgs args)
    {
        BuildTimeLine();
    }

    /// <summary>
    /// Closes each sprite and clears the list so a rebuild does not keep stale entries alongside
    /// the new ones.
    /// </summary>
    private void CloseTimeline()
    {
        foreach (var keyFrameSprite in keyFrameSprites)
        {
            keyFrameSprite.Close();
        }

        keyFrameSprites.Clear();
    }

    /// <summary>
    /// Removes both event subscriptions before destroying, so neither the property nor the
    /// animation calls back into a destroyed component.
    /// </summary>
    public void Close()
    {
        if(animatedProperty != null)
        {
            animatedProperty.KeyFramesChanged -= OnKeyFramesChanged;
        }

        var dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

        if (dataAnimation != null)
        {
            dataAnimation.AnimatedPropertiesChanged -= OnAnimatedPropertiesChanged;
        }

        Destroy(gameObject);
    }
}
