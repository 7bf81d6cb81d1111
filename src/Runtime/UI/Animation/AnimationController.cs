/*
 * Links a timeline panel's slider, keyframe buttons and play/pause toggles to one animation of one
 * object. Initialize must run first. It looks up the object and animation by id and wires each
 * control to a ManagerCommands call. If the animation exists, it also sizes the slider to the
 * animation's duration and follows later duration changes. After that, each LateUpdate copies
 * playback time and paused state back into the controls. Close removes the duration handler and
 * destroys the panel.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TalteTix;

public class AnimationController : Manager
{
    [SerializeField] private UiSliderWithInputField sliderTime;     
    [SerializeField] private GameObject timelineCursor;      
    [SerializeField] private Button buttonPreviousKeyFrame;
    [SerializeField] private Button buttonNextKeyFrame;
    [SerializeField] private Toggle togglePlayAnimation;
    [SerializeField] private Toggle togglePauseAnimation;
    [SerializeField] private Transform contentAnimationPropertiesEditor;
    public Transform ContentAnimationPropertiesEditor { get; private set; }
    private DataObject dataObject;
    private DataAnimation dataAnimation;
    private AnimationPlayer animationPlayer;
    bool initialized;
    Canvas rootCanvas;
    bool updateTimelineCursor;

    public void Initialize(Guid dataObjectId, Guid dataAnimationId)
    {
        ContentAnimationPropertiesEditor = contentAnimationPropertiesEditor;

        FindManagers();

        dataObject = ManagerObjects.GetDataObject(dataObjectId);           
        dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

        // Stays null when the animation is missing or has no player for this object; LateUpdate
        // retries the lookup.
        animationPlayer = dataAnimation?.AnimationPlayers.Find(animationPlayer=>animationPlayer.DataObjectId == dataObjectId);

        sliderTime.ValueChanged += delegate 
        { 
            ManagerCommands.ObjectAnimationSeek(dataObject.Id, dataAnimation.Id, sliderTime.Value); 
        };

        buttonPreviousKeyFrame.onClick.AddListener(() => 
        {
            ManagerCommands.ObjectAnimationPrevious(dataObject.Id, dataAnimation.Id);
        });

        buttonNextKeyFrame.onClick.AddListener(() => 
        {
             ManagerCommands.ObjectAnimationNext(dataObject.Id, dataAnimation.Id);
        });

        togglePlayAnimation.onValueChanged.AddListener((value) =>
        {
            // The listener runs on both on and off, but only switching on sends a command.
            if(value)
            {
                ManagerCommands.ObjectAnimationPlay(dataObject.Id, dataAnimation.Id, false);
            }
        });

        togglePauseAnimation.onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                ManagerCommands.ObjectAnimationPause(dataObject.Id, dataAnimation.Id);
            }
        });

        // Kept for its scale factor, which UpdateTimelineCursor uses.
        rootCanvas = this.GetComponentInParent<Canvas>().rootCanvas;

        // Without an animation, initialized stays false, so LateUpdate does nothing and no
        // duration handler is attached.
        if(dataAnimation != null)
        {
            UpdateSlider();
            updateTimelineCursor = true;
            dataAnimation.GetSetting("duration").ValueChanged += OnDurationValueChanged;
            initialized = true;
        }
    }

    private void OnEnable()
    {
        // Asks for the cursor to be resized on the next LateUpdate after the panel is re-enabled.
        updateTimelineCursor = true;
    }

    private void LateUpdate()
    {
        if (initialized)
        {
            // An imported Unity animation takes priority; otherwise the matched animation player
            // is read.
            if (dataAnimation.ImportedAnimation != null)
            {
                sliderTime.SetValueWithoutNotify(dataAnimation.ImportedAnimation[dataAnimation.ImportedAnimation.clip.name].time);
                // The without-notify setter keeps this per-frame sync from calling the toggle
                // listeners added in Initialize.
                togglePauseAnimation.SetIsOnWithoutNotify(!dataAnimation.ImportedAnimation.isPlaying);
            }
            else if(animationPlayer != null)
            {
                sliderTime.SetValueWithoutNotify(animationPlayer.CurrentTime);
                togglePauseAnimation.SetIsOnWithoutNotify(animationPlayer.IsPaused);
            }
            else
            {
                // Retries the lookup every frame until a matching player appears.
                animationPlayer = dataAnimation.AnimationPlayers.Find(animationPlayer => animationPlayer.DataObjectId == dataObject.Id);
            }

            if (updateTimelineCursor)
            {
                UpdateTimelineCursor();
            }
        }
    }

    private void UpdateTimelineCursor()
    {
        var rectTransform = timelineCursor.GetComponent<RectTransform>();

        float height = ContentAnimationPropertiesEditor.gameObject.GetComponent<RectTransform>().rect.height;
        // Scales the content height by the root canvas factor: a content height of 400 at scale
        // 1.5 gives a cursor height of 600.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height * rootCanvas.scaleFactor);
        // The resize runs once per request, not every frame.
        updateTimelineCursor = false;
    }


    private void UpdateSlider()
    {
        sliderTime.SetMaxValue(dataAnimation.GetDuration());
    }

    private void OnDurationValueChanged(object obj, EventArgs args)
    {
        UpdateSlider();
    }

    public void Close()
    {
        // Assumes Initialize found the animation, since dataAnimation is dereferenced here.
        dataAnimation.GetSetting("duration").ValueChanged -= OnDurationValueChanged;
        Destroy(gameObject);
    }
}
