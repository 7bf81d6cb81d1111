/*
 * Turns mouse and scroll input over its window into motion of one virtual camera. Input actions
 * arrive through a subscription on the UI manager's player input.
 * OnApplicationPlayerInputActionTriggered records modifier and drag state and stores raw per-event
 * deltas. Each LateUpdate then folds those deltas into the Target values with UpdateValues,
 * refreshes the overlay icons, and eases a single camera property toward its target through the
 * virtual-camera manager. Whenever a mode starts or ends, GetCurrentValues resynchronises the
 * targets with the camera and zeroes the deltas, so motion continues from the camera's actual
 * state. Initialize must run first, because LateUpdate does nothing until it has.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TalteTix;

public class CameraRemoteControl : MonoBehaviour
{
    /// <summary>
    /// Overlay icons. UpdateUi shows each one only while its control mode is active, so the user
    /// can see what a drag or scroll will change.
    /// </summary>
    [SerializeField]
    Image imageOverlayPanTilt;

    [SerializeField]
    Image imageOverlayRoll;

    [SerializeField]
    Image imageOverlayMove;

    [SerializeField]
    Image imageOverlayMoveForward;

    [SerializeField]
    Image imageOverlayZoom;

    [SerializeField]
    Image imageOverlayFocus;

    [SerializeField]
    Image imageOverlayAperture;

    /// <summary>
    /// When this toggle is off, LateUpdate skips all work, so the camera is not driven even though
    /// input events are still recorded.
    /// </summary>
    public Toggle Interactiveview;

    private ManagerObjectsVirtualCameras ManagerObjectsVirtualCameras;
    private DataObjectVirtualCamera dataObjectVirtualCamera;
    private ManagerUI managerUI;
    private ManagerObjects managerObjects;
    /// <summary>
    /// Window that contains this control. Comparing it with the UI manager's MouseOverWindow
    /// decides whether an input event belongs to this control.
    /// </summary>
    private Window parentWindow;

    /// <summary>
    /// Values the camera is eased toward. Pan, tilt, roll, zoom, focus and aperture hold absolute
    /// values. The position values are offsets from the camera's current transform and are reset to
    /// zero by GetCurrentValues.
    /// </summary>
    public float TargetPan { get; set; }
    public float TargetTilt { get; set; }
    public float TargetRoll { get; set; }
    public float TargetPositionX { get; set; }
    public float TargetPositionY { get; set; }
    public float TargetZMove { get; set; }
    public float TargetZoom { get; set; }
    public float TargetFocus { get; set; }
    public float TargetAperture { get; set; }
    public float TargetDeltaX { get; set; }
    public float TargetDeltaY { get; set; }


    /// <summary>
    /// Last per-event input amounts. UpdateValues adds them to the targets on every LateUpdate
    /// until ResetDeltaValues clears them.
    /// </summary>
    public float DeltaPan { get; set; }
    public float DeltaTilt { get; set; }
    public float DeltaRoll { get; set; }
    public float DeltaPositionX { get; set; }
    public float DeltaPositionY { get; set; }
    public float DeltaPositionZ { get; set; }
    public float DeltaZoom { get; set; }
    public float DeltaFocus { get; set; }
    public float DeltaAperture { get; set; }

    /// <summary>
    /// Speeds scale the interpolation factor in LateUpdate; larger values close the gap to the
    /// target faster.
    /// </summary>
    public float SpeedOrientation { get; set; }
    public float SpeedMove { get; set; }
    public float SpeedZoom { get; set; }
    public float SpeedFocus { get; set; }
    public float SpeedAperture { get; set; }

    /// <summary>
    /// Each reverse flag negates the matching delta in UpdateValues before it is applied.
    /// </summary>
    public bool ReversePan { get; set; }
    public bool ReverseTilt { get; set; }
    public bool ReverseRoll { get; set; }
    public bool ReversePositionX { get; set; }
    public bool ReversePositionY { get; set; }
    public bool ReversePositionZ { get; set; }
    public bool ReverseZoom { get; set; }
    public bool ReverseFocus { get; set; }
    public bool ReverseAperture { get; set; }
    /// <summary>
    /// Set while the matching input is held. Together they pick what a drag or scroll controls and
    /// which branch runs in LateUpdate.
    /// </summary>
    bool modifierPanTilt = false;
    bool modifierRollMoveZ = false;
    bool modifierFocus = false;
    bool modifierAperture = false;

    /// <summary>
    /// Clamp ranges for zoom, focus and aperture, filled from the camera's properties by
    /// GetCameraLimits.
    /// </summary>
    float targetZoomMinValue = 0;
    float targetZoomMaxValue = 0;
    float targetFocusMinValue = 0;
    float targetFocusMaxValue = 0;

    float targetApertureMinValue = 0;
    float targetApertureMaxValue = 0;

    /// <summary>
    /// Copied from the camera. When set, pan/tilt is not applied, and drag moves are corrected to
    /// keep the distance to the target object.
    /// </summary>
    bool lockedToTarget = false;
    bool initialized = false;
    bool dragging = false;
    bool mouseOver = false;

    /// <summary>
    /// Binds this control to a camera and the scene managers; the optional arguments set speeds and
    /// reversal flags. Limits are read before the targets are seeded, and initialized is set last,
    /// so LateUpdate never runs on a half-configured control.
    /// </summary>
    public void Initialize(DataObjectVirtualCamera dataObjectVirtualCamera, float speedOrientation = 0.5f, float speedMove = 0.5f, float speedAperture = 0.5f, float speedFocus = 0.5f, float speedZoom = 5, bool reversePan = false, bool reverseTilt = false, bool reverseZoom = false, bool reverseFocus = false, bool reverseAperture = false, bool reversePositionX = false, bool reversePositionY = false, bool reversePositionZ = false)
    {
        this.dataObjectVirtualCamera = dataObjectVirtualCamera;

        SpeedOrientation = speedOrientation;
        SpeedZoom = speedZoom;
        SpeedFocus = speedFocus;
        SpeedAperture = speedAperture;
        SpeedMove = speedMove;

        ReversePan = reversePan;
        ReverseTilt = reverseTilt;

        ReverseZoom = reverseZoom;
        ReverseFocus = reverseFocus;
        ReverseAperture = reverseAperture;

        ReversePositionX = reversePositionX;
        ReversePositionY = reversePositionY;
        ReversePositionZ = reversePositionZ;

        // Managers are looked up by type. managerUI is dereferenced a few lines later, so a scene
        // without one throws there.
        ManagerObjectsVirtualCameras = FindObjectOfType<ManagerObjectsVirtualCameras>();

        managerUI = FindObjectOfType<ManagerUI>();
        managerObjects = FindObjectOfType<ManagerObjects>();

        GetCameraLimits();

        // From here on, this control receives every action of the application's player input and
        // filters them itself by action name and window.
        managerUI.ApplicationPlayerInput.onActionTriggered += OnApplicationPlayerInputActionTriggered;

        GetCurrentValues();

        parentWindow = GetComponentInParent<Window>();

        initialized = true;
    }

    /// <summary>
    /// Switches to another camera without resubscribing. Limits and targets are reread so the old
    /// camera's values are not carried over.
    /// </summary>
    public void SetVirtualCamera(DataObjectVirtualCamera dataObjectVirtualCamera)
    {
        this.dataObjectVirtualCamera = dataObjectVirtualCamera;

        GetCameraLimits();

        GetCurrentValues();
    }

    /// <summary>
    /// Reads the focal length, focus distance and aperture ranges that UpdateValues clamps to, plus
    /// the camera's lock-to-target setting.
    /// </summary>
    private void GetCameraLimits()
    {
        targetZoomMinValue = dataObjectVirtualCamera.GetPropertyFocalLength().MinValue;
        targetZoomMaxValue = dataObjectVirtualCamera.GetPropertyFocalLength().MaxValue;
        targetFocusMinValue = dataObjectVirtualCamera.GetPropertyFocusDistance().MinValue;
        targetFocusMaxValue = dataObjectVirtualCamera.GetPropertyFocusDistance().MaxValue;
        targetApertureMinValue = dataObjectVirtualCamera.GetPropertyAperture().MinValue;
        targetApertureMaxValue = dataObjectVirtualCamera.GetPropertyAperture().MaxValue;
        lockedToTarget = dataObjectVirtualCamera.GetLockedToTarget();
    }

    /// <summary>
    /// Handles every player-input action. Mode changes resync the targets through GetCurrentValues,
    /// while PointDelta and ScrollWheel only write delta values that LateUpdate consumes.
    /// </summary>
    private void OnApplicationPlayerInputActionTriggered(InputAction.CallbackContext context)
    {
        // Refreshed on each action, so mouseOver reflects the pointer only as of the last input
        // event.
        mouseOver = managerUI.MouseOverWindow == parentWindow;

        switch (context.action.name)
        {
            case "RemoteCameraDragButton":
                // A drag can only start over this window but ends on release wherever the pointer
                // is, so dragging keeps control even after the pointer leaves.
                if (context.action.phase == InputActionPhase.Started && mouseOver)
                {
                    dragging = true;
                    GetCurrentValues();
                }
                else if (context.action.phase == InputActionPhase.Canceled)
                {
                    dragging = false;
                    GetCurrentValues();
                }
                break;
            case "RemoteCameraPanTiltModifier":
                // Modifiers engage only over the window or during a drag. Their release is always
                // honoured, so a flag does not stay set after the pointer has left.
                if (mouseOver || dragging)
                {
                    if (context.action.phase == InputActionPhase.Started)
                    {
                        modifierPanTilt = true;
                        GetCurrentValues();
                    }
                }
                if (context.action.phase == InputActionPhase.Canceled)
                {
                    modifierPanTilt = false;
                    GetCurrentValues();
                }
                break;
            case "RemoteCameraRollMoveZModifier":
                if (mouseOver || dragging)
                {
                    if (context.action.phase == InputActionPhase.Started)
                    {
                        modifierRollMoveZ = true;
                        GetCurrentValues();
                    }
                }
                if (context.action.phase == InputActionPhase.Canceled)
                {
                    modifierRollMoveZ = false;
                    GetCurrentValues();
                    // Clearing deltas on release stops the last roll or Z amount from still being
                    // applied after the mode ends.
                    ResetDeltaValues();
                }
                break;
            case "RemoteCameraFocusModifier":
                if (mouseOver || dragging)
                {
                    if (context.action.phase == InputActionPhase.Started)
                    {
                        modifierFocus = true;
                        GetCurrentValues();
                    }
                }
                if (context.action.phase == InputActionPhase.Canceled)
                {
                    modifierFocus = false;
                    GetCurrentValues();
                    ResetDeltaValues();
                }
                break;
            case "RemoteCameraApertureModifier":
                if (mouseOver || dragging)
                {
                    if (context.action.phase == InputActionPhase.Started)
                    {
                        modifierAperture = true;
                        GetCurrentValues();
                    }
                }
                if (context.action.phase == InputActionPhase.Canceled)
                {
                    modifierAperture = false;
                    GetCurrentValues();
                    ResetDeltaValues();
                }
                break;
            case "PointDelta":
                if (dragging)
                {
                    var deltaValue = context.action.ReadValue<Vector2>();
                    // The pan/tilt modifier wins; with no modifier, the drag moves the camera
                    // sideways and up; the roll modifier alone rolls it. Position is scaled by
                    // 1/50, so a horizontal delta of 100 gives DeltaPositionX of -2.
                    if (modifierPanTilt)
                    {
                        DeltaPan = -deltaValue.x;
                        DeltaTilt = (deltaValue.y);
                    }
                    else if (!modifierPanTilt && !modifierRollMoveZ)
                    {
                        DeltaPositionX = -deltaValue.x / 50;
                        DeltaPositionY = -deltaValue.y / 50;
                    }
                    else if (modifierRollMoveZ)
                    {
                        DeltaRoll = deltaValue.x;
                    }
                }
                break;
            case "ScrollWheel":

                {
                    if (mouseOver || dragging)
                    {
                        // Only the vertical scroll component is used. The first held modifier, in
                        // the order roll/Z, aperture, focus, picks the property; with none held,
                        // the scroll zooms. A scroll of 120 gives a Z delta of 240 (divided by
                        // 0.5) and a focus delta of 24 (divided by 5).
                        var scrollWheelValue = context.action.ReadValue<Vector2>().y;

                        if (modifierRollMoveZ)
                        {
                            DeltaPositionZ = scrollWheelValue / 0.5f;
                        }
                        else if (modifierAperture)
                        {
                            DeltaAperture = scrollWheelValue / 1;
                        }
                        else if (modifierFocus)
                        {
                            DeltaFocus = scrollWheelValue / 5;
                        }
                        else
                        {
                            DeltaZoom = scrollWheelValue / 1f;
                        }

                        if (context.action.phase == InputActionPhase.Canceled)
                        {
                            GetCurrentValues();
                            ResetDeltaValues();
                        }
                    }
                }
                break;
            default:
                break;

        }
    }
    /// <summary>
    /// Called every frame from LateUpdate. Rotation, lens and XY values accumulate, so one delta
    /// keeps adding each frame until it is reset. TargetZMove is assigned instead of added, making
    /// it a per-frame push rather than a running total.
    /// </summary>
    private void UpdateValues()
    {

        TargetPositionX += ReversePositionX ? -DeltaPositionX : DeltaPositionX;
        TargetPositionY += ReversePositionY ? -DeltaPositionY : DeltaPositionY;
        TargetZMove = ReversePositionZ ? -DeltaPositionZ : DeltaPositionZ;

        TargetPan += ReversePan ? -DeltaPan : DeltaPan;
        TargetTilt += ReverseTilt ? -DeltaTilt : DeltaTilt;
        TargetRoll += ReverseRoll ? -DeltaRoll : DeltaRoll;
        TargetZoom += ReverseZoom ? -DeltaZoom : DeltaZoom;

        // Only zoom, focus and aperture are clamped; pan, tilt, roll and position are unbounded.
        TargetZoom = Mathf.Clamp(TargetZoom, targetZoomMinValue, targetZoomMaxValue);
        TargetFocus += ReverseFocus ? -DeltaFocus : DeltaFocus;

        TargetFocus = Mathf.Clamp(TargetFocus, targetFocusMinValue, targetFocusMaxValue);

        TargetAperture += ReverseAperture ? -DeltaAperture : DeltaAperture;
        TargetAperture = Mathf.Clamp(TargetAperture, targetApertureMinValue, targetApertureMaxValue);

        TargetDeltaX = DeltaPositionX;
        TargetDeltaY = DeltaPositionY;
    }

    /// <summary>
    /// Resynchronises the targets with the camera's current state. Position targets are zeroed
    /// because they are offsets from the camera's transform, which has already moved by the time
    /// this runs.
    /// </summary>
    private void GetCurrentValues()
    {
        TargetPan = dataObjectVirtualCamera.CameraPan;
        TargetTilt = dataObjectVirtualCamera.CameraTilt;
        TargetRoll = dataObjectVirtualCamera.CameraRoll;
        TargetPositionX = 0;
        TargetPositionY = 0;
        TargetZMove = 0;
        TargetZoom = dataObjectVirtualCamera.CameraZoom;
        TargetFocus = dataObjectVirtualCamera.CameraFocus;
        TargetAperture = dataObjectVirtualCamera.CameraAperture;

        TargetDeltaX = 0;
        TargetDeltaY = 0;

        ResetDeltaValues();
    }

    private void ResetDeltaValues()
    {
        DeltaPan = 0;
        DeltaTilt = 0;
        DeltaRoll = 0;
        DeltaPositionX = 0;
        DeltaPositionY = 0;
        DeltaPositionZ = 0;
        DeltaZoom = 0;
        DeltaFocus = 0;
        DeltaAperture = 0;
    }

    /// <summary>
    /// The move overlay shows when neither the pan/tilt nor the roll modifier is held. The zoom
    /// overlay shows when none of aperture, roll and focus is held. While the camera is locked to
    /// its target, the pan/tilt and focus icons are tinted red.
    /// </summary>
    private void UpdateUi()
    {
        imageOverlayMove.gameObject.SetActive(modifierPanTilt == false && modifierRollMoveZ == false);
        imageOverlayPanTilt.gameObject.SetActive(modifierPanTilt == true);
        imageOverlayRoll.gameObject.SetActive(modifierRollMoveZ == true);
        imageOverlayZoom.gameObject.SetActive(modifierAperture == false && modifierRollMoveZ == false && modifierFocus == false);
        imageOverlayAperture.gameObject.SetActive(modifierAperture == true);
        imageOverlayMoveForward.gameObject.SetActive(modifierRollMoveZ == true);
        imageOverlayFocus.gameObject.SetActive(modifierFocus == true);

        if (lockedToTarget)
        {
            imageOverlayPanTilt.color = Color.red;
            imageOverlayFocus.color = Color.red;
        }
        else
        {
            imageOverlayPanTilt.color = Color.white;
            imageOverlayFocus.color = Color.white;
        }

    }

    /// <summary>
    /// Applies at most one adjustment per frame, chosen by priority: pan/tilt, roll with forward
    /// move, focus, aperture, drag move, then zoom. When the camera is locked to its target,
    /// holding pan/tilt falls through to the later branches.
    /// </summary>
    void LateUpdate()
    {
        if(Interactiveview.isOn)
        {
        if (initialized)
        {
            UpdateValues();
            UpdateUi();

            if (modifierPanTilt && !lockedToTarget)
            {

                // Lerping with deltaTime times speed closes a fraction of the gap each frame. At
                // speed 0.5 and a 0.016 s frame, the camera covers 0.8% of the remaining angle.
                var NewCameraPan = Mathf.Lerp(dataObjectVirtualCamera.CameraPan, TargetPan, Time.deltaTime * SpeedOrientation);
                ManagerObjectsVirtualCameras.SetCameraPan(dataObjectVirtualCamera.Id, NewCameraPan);

                var NewCameraTilt = Mathf.Lerp(dataObjectVirtualCamera.CameraTilt, TargetTilt, Time.deltaTime * SpeedOrientation);
                ManagerObjectsVirtualCameras.SetCameraTilt(dataObjectVirtualCamera.Id, NewCameraTilt);
            }
            else if (modifierRollMoveZ)
            {

                var NewCameraRoll = Mathf.Lerp(dataObjectVirtualCamera.CameraRoll, TargetRoll, Time.deltaTime * SpeedOrientation);
                ManagerObjectsVirtualCameras.SetCameraRoll(dataObjectVirtualCamera.Id, NewCameraRoll);


                var OriginalPosition = dataObjectVirtualCamera.GameObject.transform.position;
                var Direction = dataObjectVirtualCamera.GameObject.transform.forward;
                // The target is rebuilt from the current position every frame. A held scroll
                // amount therefore pushes the camera along its forward axis continuously rather
                // than toward a fixed point.
                var TargetPosition = OriginalPosition + Direction * TargetZMove;

                var NewPosition = Vector3.Lerp(dataObjectVirtualCamera.CameraPosition, TargetPosition, Time.deltaTime * SpeedMove);
                ManagerObjectsVirtualCameras.SetCameraPosition(dataObjectVirtualCamera.Id, NewPosition);
            }
            else if (modifierFocus && Mathf.Abs(TargetFocus - dataObjectVirtualCamera.CameraFocus) > 0.1f)
            {
                // Focus and aperture use a fixed per-frame factor without deltaTime: the default
                // speed of 0.5 gives 0.05, so the step size depends on frame rate. The 0.1
                // threshold stops writes once the value is close.
                var NewCameraFocus = Mathf.Lerp(dataObjectVirtualCamera.CameraFocus, TargetFocus, SpeedFocus * 0.1f);
                ManagerObjectsVirtualCameras.SetCameraFocus(dataObjectVirtualCamera.Id, NewCameraFocus);
            }
            else if (modifierAperture && Mathf.Abs(TargetAperture - dataObjectVirtualCamera.CameraAperture) > 0.1f)
            {
                var NewCameraAperture = Mathf.Lerp(dataObjectVirtualCamera.CameraAperture, TargetAperture, SpeedAperture * 0.1f);
                ManagerObjectsVirtualCameras.SetCameraAperture(dataObjectVirtualCamera.Id, NewCameraAperture);
            }
            else if (dragging && dataObjectVirtualCamera.GameObject != null)
            {
                var GameObject = dataObjectVirtualCamera.GameObject;

                // Offsets accumulated since the last resync are applied along the camera's own
                // right and up axes, so a drag moves the camera relative to its view, not along
                // world axes.
                var right = GameObject.transform.right * TargetPositionX;
                var up = GameObject.transform.up * TargetPositionY;
                var target = GameObject.transform.position + right + up;

                var NewPosition = Vector3.Lerp(dataObjectVirtualCamera.CameraPosition, target, Time.deltaTime * SpeedMove);

                if (lockedToTarget)
                {
                    //Lock the camera to its target object

                    var dataObjectTargetObject = managerObjects.GetDataObject(dataObjectVirtualCamera.DataObjectTargetId) as DataObjectTarget;

                    if(dataObjectTargetObject != null && dataObjectTargetObject.GameObject != null)
                    {

                        // Compares the target object's distance before and after the move. If the
                        // move takes it from 10 to 10.2 units, DistanceToTravel is -0.2, and
                        // subtracting forward times that value moves the camera 0.2 along its
                        // forward axis.
                        var CurrentDistance = Vector3.Distance(dataObjectTargetObject.GameObject.transform.position, dataObjectVirtualCamera.GameObject.transform.position);                        
                        var TargetDistance = Vector3.Distance(dataObjectTargetObject.GameObject.transform.position, NewPosition);
                        var DistanceToTravel = CurrentDistance - TargetDistance;

                        // Move it along its forward vector
                        NewPosition -= dataObjectVirtualCamera.GameObject.transform.forward * DistanceToTravel;
                    }
                }

                ManagerObjectsVirtualCameras.SetCameraPosition(dataObjectVirtualCamera.Id, NewPosition);
            }
            else if (mouseOver && Mathf.Abs(TargetZoom - dataObjectVirtualCamera.CameraZoom) > 0.01f)
            {
                // With the default SpeedZoom of 5 the factor is 50. Mathf.Lerp clamps it to 1, so
                // the zoom jumps straight to the target instead of easing. The 0.01 threshold
                // stops writes once the values match.
                var NewCameraZoom = Mathf.Lerp(dataObjectVirtualCamera.CameraZoom, TargetZoom, SpeedZoom * 10);
                ManagerObjectsVirtualCameras.SetCameraZoom(dataObjectVirtualCamera.Id, NewCameraZoom);

            }
        }
}
    }

    /// <summary>
    /// managerUI is null if Initialize never ran, so the unsubscribe is guarded. Without the
    /// unsubscribe, the destroyed control would stay attached to the input event.
    /// </summary>
    void OnDestroy()
    {
        if (managerUI != null)
        {
            managerUI.ApplicationPlayerInput.onActionTriggered -= OnApplicationPlayerInputActionTriggered;
        }
    }
}
