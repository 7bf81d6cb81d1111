/*
 * Shows a live preview of a virtual camera and offers buttons that place it. On each selection
 * change, UpdateSource picks the camera: either the selected virtual camera itself or the one
 * found for a selected target. It routes a monitor camera, instantiated from a prefab, into a
 * RenderTexture sized to the application's video standard and points the remote control widget at
 * the same camera. Update copies the virtual camera's parameters onto the monitor camera every
 * frame. Any other selection blanks the monitor and releases the texture.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CameraRemoteWindow : Window
{
    [SerializeField] private Button buttonAlignToView;
    [SerializeField] private Button buttonResetTransform;
    [SerializeField] private RawImage rawImageMonitor;
    [SerializeField] private CameraRemoteControl cameraRemoteControl;
    /// <summary>
    /// Camera currently shown. It is null when the selection has no camera, which also stops Update
    /// from driving the monitor camera.
    /// </summary>
    private TalteTix.DataObjectVirtualCamera dataObjectVirtualCamera;
    public Camera cameraMonitor;
    public RenderTexture renderTextureMonitor;
    /// <summary>
    /// Small placeholder assigned to the RawImage whenever the render texture is released, so the
    /// image stops referencing the released texture.
    /// </summary>
    Texture2D blanckScreen;

    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback callback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, callback, fullScreenTargetNumber);

        buttonAlignToView.onClick.AddListener(AlignToView);
        buttonResetTransform.onClick.AddListener(ResetTransform);

        // Subscribed once here and removed in Close.
        ManagerObjects.ObjectSelectedChanged += OnObjectSelectedChanged;

        blanckScreen = new Texture2D(0, 0);

        UpdateSource();
    }

    private void OnObjectSelectedChanged(object obj, System.EventArgs args)
    {
        UpdateSource();
    }

    private void AlignToView()
    {
        if (dataObjectVirtualCamera != null)
        {
            // Copies the editor camera's current position, and its rotation as Euler angles, onto
            // the virtual camera.
            ManagerObjectsVirtualCameras.SetCameraPosition(dataObjectVirtualCamera.Id, ManagerUI.EditorCamera.transform.position);
            ManagerObjectsVirtualCameras.SetCameraOrientation(dataObjectVirtualCamera.Id, ManagerUI.EditorCamera.transform.rotation.eulerAngles);
        }
    }

    private void ResetTransform()
    {
        if (dataObjectVirtualCamera != null)
        {
            ManagerObjectsVirtualCameras.SetCameraPosition(dataObjectVirtualCamera.Id, new Vector3(0, 1.6f, -2));
            ManagerObjectsVirtualCameras.SetCameraOrientation(dataObjectVirtualCamera.Id, Vector3.zero);
        }
    }

    private void UpdateSource()
    {
        TalteTix.DataObject dataObject = ManagerObjects.GetDataObjectSelected();

        // These are exact type comparisons, so a subclass of either type falls into the blanking
        // branch.
        if (dataObject != null && dataObject.GetType() == typeof(TalteTix.DataObjectVirtualCamera))
        {
            dataObjectVirtualCamera = dataObject as TalteTix.DataObjectVirtualCamera;
        }
        else if (dataObject != null && dataObject.GetType() == typeof(TalteTix.DataObjectTarget))
        {
            // A selected target shows its associated camera. This lookup can return null, and that
            // case is handled below.
            dataObjectVirtualCamera = ManagerObjectsVirtualCameras.GetDataVirtualCameraOfTarget(dataObject.Id);
        }
        else
        {
            ReleaseRenderTexture();
            dataObjectVirtualCamera = null;
            rawImageMonitor.color = Color.clear;

            return;
        }
       
        if (dataObjectVirtualCamera != null)
        {
            // The monitor camera is created once and reused across selections. It is instantiated
            // under the editor camera's parent and then moved under ManagerObjects.
            if (cameraMonitor == null)
            {
                cameraMonitor = (Instantiate(Resources.Load("System/CameraMixer"), ManagerUI.EditorCamera.transform.parent) as GameObject).GetComponent<Camera>();
                cameraMonitor.name = "Virtual Camera " + dataObjectVirtualCamera.GetSettingName().Value;
                cameraMonitor.transform.parent = ManagerObjects.transform;
            }

            if (renderTextureMonitor != null)
            {
                ReleaseRenderTexture();
            }

            // A fresh texture is created on every source update, at the width and height of the
            // current video standard, in ARGB32 with no depth buffer.
            renderTextureMonitor = new RenderTexture(ManagerApplication.DataApplication.GetVideoStandard().Width, ManagerApplication.DataApplication.GetVideoStandard().Height, 0, RenderTextureFormat.ARGB32);
            cameraMonitor.targetTexture = renderTextureMonitor;
            rawImageMonitor.color = Color.white;
            rawImageMonitor.texture = renderTextureMonitor;

            cameraRemoteControl.Initialize(dataObjectVirtualCamera, 0.5f, 0.5f, 0.5f, 0.5f, 5, false, false, false, false, false, false, false, false);
        }
        else
        {
            ReleaseRenderTexture();
            rawImageMonitor.color = Color.clear;
        }
    }

    /// <summary>
    /// Detaches the texture from the image, the camera and RenderTexture.active before releasing
    /// it, so nothing still renders into it when its memory is freed.
    /// </summary>
    private void ReleaseRenderTexture()
    {
        rawImageMonitor.texture = blanckScreen;

        if (cameraMonitor != null)
        {
            cameraMonitor.targetTexture = null;
        }
        RenderTexture.active = null;

        if (renderTextureMonitor != null)
        {
            renderTextureMonitor.Release();
        }
    }

    /// <summary>
    /// Only swaps the camera that Update drives; the texture and the remote control are left as
    /// they are.
    /// </summary>
    public void ChangeVirtualCamera(TalteTix.DataObjectVirtualCamera dataObjectVirtualCamera)
    {
        this.dataObjectVirtualCamera = dataObjectVirtualCamera;
    }

    /// <summary>
    /// Runs each frame so the preview follows changes to the virtual camera's settings.
    /// </summary>
    void Update()
    {
        if (dataObjectVirtualCamera != null && cameraMonitor != null)
        {
            dataObjectVirtualCamera.UpdateCameraParameters(cameraMonitor);
        }
    }

    /// <summary>
    /// Destroys the monitor camera, which is parented under ManagerObjects rather than this window
    /// and would otherwise outlive it.
    /// </summary>
    public override void Close()
    {
        ManagerObjects.ObjectSelectedChanged -= OnObjectSelectedChanged;

        if (cameraMonitor != null)
        {
            Destroy(cameraMonitor.gameObject);
        }

        base.Close();
    }
}
