/*
 * Draws one key frame as a draggable marker on an animation timeline. The marker's x position is
 * the key frame's time as a fraction of the animation's duration, scaled to the parent's width,
 * and is recomputed every frame except while dragging. Releasing a drag turns the position back
 * into a time and queues a SetKeyFrameTime command. A left click seeks the animation player to the
 * key frame, a right click opens the context menu, and the marker takes the highlight color when
 * the player's time equals the key frame's. Initialize must run before Update does anything, and
 * Close detaches the handlers and destroys the marker.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TalteTix;

public class KeyFrameSprite : Manager
{
    private Guid dataAnimationId;
    private AnimationPlayer animationPlayer;
    private string animatedName;
    private TalteTix.DataKeyFrame keyframe;
    private Guid keyframeId;
    private Color normalColor;
    [SerializeField] private Color hightLightColor = Color.blue;
    private KeyFrameContextualMenu keyFrameContextualMenu;
    private DraggableUI draggableUI;
    /// <summary>
    /// Current horizontal offset in the parent's local units. It is kept separately so a drag can
    /// start from it and OnEndDrag can convert it back to a time.
    /// </summary>
    private float positionX;
    private bool dragging;
    private float startDragPositionX;

    public void Initialize(Guid dataObjectId, Guid dataAnimationId, string animatedName, Guid keyframeId)
    {
        this.dataAnimationId = dataAnimationId;
        this.animatedName = animatedName;
        this.keyframeId = keyframeId;

        FindManagers();

        // The animation, this object's player and the key frame are looked up once here and kept
        // for the marker's lifetime.
        TalteTix.DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);
        animationPlayer = dataAnimation.GetAnimationPlayer(dataObjectId);

        TalteTix.DataAnimation.AnimatedProperty animatedProperty = dataAnimation.GetAnimatedProperty(animatedName);
        keyframe = animatedProperty.GetKeyFrame(keyframeId);

        draggableUI = GetComponent<DraggableUI>();
        // The image's starting color is kept as the normal color that Update restores.
        normalColor = GetComponent<Image>().color;

        ManagerUI.ApplicationPlayerInput.onActionTriggered += OnApplicationPlayerInputActionTriggered;

        draggableUI.BeginDrag += OnBeginDrag;
        draggableUI.Dragging += OnDragging;
        draggableUI.EndDrag += OnEndDrag;

        Initialized = true;
    }

    /// <summary>
    /// Maps time to position: with a parent 400 wide, a key frame at 2 and a duration of 8, the
    /// ratio is 0.25 and the marker sits at 100. A time of zero, a missing animation or a
    /// non-positive duration puts the marker at 0, which also avoids dividing by zero.
    /// </summary>
    private void SetPositionFromTime()
    {
        if (transform.parent != null)
        {
            RectTransform rectTransformRange = transform.parent.gameObject.GetComponent<RectTransform>();
            TalteTix.DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

            float parentWidth = rectTransformRange.rect.width;

            float keyframeTime = keyframe.GetTime();
            float ratioTime = 0.0f;
            if (keyframeTime > 0.0 && dataAnimation != null && dataAnimation.GetDuration() > 0.0)
            {
                ratioTime = keyframeTime / dataAnimation.GetDuration();
            }

            positionX = parentWidth * ratioTime;

            GetComponent<RectTransform>().anchoredPosition = new Vector2(positionX, 0);
        }
    }

    private void OnApplicationPlayerInputActionTriggered(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        switch (context.action.name)
        {
            case "LeftButton":
                // A left click seeks on the Canceled phase, which a button action reaches on
                // release, and only while the pointer is over this marker.
                if (context.action.phase == UnityEngine.InputSystem.InputActionPhase.Canceled && draggableUI.MouseOver)
                {
                    animationPlayer.Seek(keyframe.GetTime());
                }
                break;
            case "RightButton":
                // The right button opens the menu as soon as the press starts.
                if (context.action.phase == UnityEngine.InputSystem.InputActionPhase.Started && draggableUI.MouseOver)
                {
                    OpenKeyFrameContextualMenu();
                }
                break;
        }
    }

    private void OnBeginDrag(object obj, EventArgs eventArgs)
    {
        dragging = true;
        startDragPositionX = positionX;
    }

    private void OnDragging(object obj, EventArgs eventArgs)
    {
        RectTransform rectTransformRange = transform.parent.gameObject.GetComponent<RectTransform>();
        // The drag offset is added to where the marker stood when the drag began. A result outside
        // 0 to the parent's width is ignored rather than clamped: with a start of 100, a width of
        // 400 and a delta of 350, the marker stays at its last accepted position.
        float newPositionX = startDragPositionX + draggableUI.DeltaStartPositionScaled.x;
        if (newPositionX >= 0 && newPositionX <= rectTransformRange.rect.width)
        {
            positionX = newPositionX;
        }

        GetComponent<RectTransform>().anchoredPosition = new Vector2(positionX, 0);
    }

    private void OnEndDrag(object obj, EventArgs eventArgs)
    {
        // Clearing the flag lets Update resume placing the marker from the key frame's time.
        dragging = false;

        RectTransform rectTransformRange = transform.parent.gameObject.GetComponent<RectTransform>();
        TalteTix.DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

        // Reverses SetPositionFromTime: a marker at 100 in a parent 400 wide, on an animation 8
        // long, gives a time of 2. A marker at 0 gives 0 without dividing. The new time is sent as
        // a command rather than written to the key frame.
        float ratioX = 0f;
        if (positionX > 0)
        {
            ratioX = positionX / rectTransformRange.rect.width;
        }
        float newTime = ratioX * dataAnimation.GetDuration();

        ManagerCommands.AddCommand<ManagerCommands.SetKeyFrameTime>(new ManagerCommands.SetKeyFrameTime(dataAnimationId, animatedName, keyframeId, newTime));
    }

    private void OpenKeyFrameContextualMenu()
    {
        // A menu is built only while the field is null, so a second right-click while one is open
        // does nothing. Once the menu's object is destroyed, Unity makes the field compare equal
        // to null and the next right-click builds a new menu.
        if (keyFrameContextualMenu == null)
        {
            keyFrameContextualMenu = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/AnimationWindow/KeyFrameContextualMenu"), transform) as GameObject).GetComponent<KeyFrameContextualMenu>();
            keyFrameContextualMenu.Initialize(dataAnimationId, animatedName, keyframeId);
        }
    }

    /// <summary>
    /// Unsubscribes from the drag and input events before destroying the object, so these handlers
    /// do not run for a destroyed marker.
    /// </summary>
    public void Close()
    {
        if (gameObject != null)
        {
            draggableUI.BeginDrag -= OnBeginDrag;
            draggableUI.Dragging -= OnDragging;
            draggableUI.EndDrag -= OnEndDrag;
            ManagerUI.ApplicationPlayerInput.onActionTriggered -= OnApplicationPlayerInputActionTriggered;

            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Initialized)
        {
            if (!dragging)
            {
                SetPositionFromTime();
            }

            // Highlighting compares the player's current time with the key frame time exactly,
            // with no tolerance.
            if (animationPlayer != null && animationPlayer.CurrentTime == keyframe.GetTime())
            {
                GetComponent<Image>().color = hightLightColor;
            }
            else
            {
                GetComponent<Image>().color = normalColor;
            }
        }
    }
}
