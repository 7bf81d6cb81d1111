/*
 * Drives the editor camera, which is a child of a rig standing on targetPosition. Each preset view
 * turns the rig and keeps the current camera-to-target distance. Every placement goes through
 * PlaceCamera, which also resizes the orthographic view and writes the camera and target positions
 * into the project settings. LoadCameraAndTargetFromData reads those two settings back to restore
 * the view.
 */
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using TalteTix;

public class EditorView : Window
{
    [SerializeField] private float defaultDistance = 5f;

    private Vector3 targetPosition;

    public bool EditorViewEnable
    {
        get { return ManagerUI.EditorCamera.enabled; }
        set { ManagerUI.EditorCamera.enabled = value; }
    }

    // Draft quality leaves the volumes (sky, fog, post-processing) out of the editor camera
    public void SetEditorFullQuality(bool fullQuality)
    {
        // ~0 turns on every volume layer and 0 turns on none.
        ManagerUI.EditorCamera.GetComponent<HDAdditionalCameraData>().volumeLayerMask = fullQuality ? ~0 : 0;
    }

    public void GotoToFrontView()
    {
        PlaceCamera(Quaternion.Euler(0, 0, 0), GetDistance());
    }

    public void GotoBackView()
    {
        PlaceCamera(Quaternion.Euler(0, 180, 0), GetDistance());
    }

    public void GotoLeftView()
    {
        PlaceCamera(Quaternion.Euler(0, 90, 0), GetDistance());
    }

    public void GotoRightView()
    {
        PlaceCamera(Quaternion.Euler(0, -90, 0), GetDistance());
    }

    public void GotoTopView()
    {
        PlaceCamera(Quaternion.Euler(90, 0, 0), GetDistance());
    }

    public void GotoBottomView()
    {
        PlaceCamera(Quaternion.Euler(-90, 0, 0), GetDistance());
    }

    public void IsometricView(bool isometric)
    {
        ManagerUI.EditorCamera.orthographic = isometric;
        UpdateOrthographicSize();
    }

    public void CenterToSelection()
    {
        DataObject dataObject = ManagerObjects.GetDataObjectSelected();

        if (dataObject != null && dataObject.GameObject != null)
        {
            float distance = GetDistance();
            targetPosition = dataObject.GameObject.transform.position;
            // The distance is measured before the target moves, so the camera keeps its old
            // distance and rig rotation when it jumps to the selection.
            PlaceCamera(ManagerUI.EditorCamera.transform.parent.rotation, distance);
        }
    }

    public void LoadCameraAndTargetFromData()
    {
        Vector3 cameraPosition = ManagerProject.DataProject.GetSettingEditorCameraPosition().Value;
        targetPosition = ManagerProject.DataProject.GetSettingEditorCameraTargetPosition().Value;

        if (cameraPosition == targetPosition)
        {
            // A camera sitting on the target would give LookRotation a zero vector, so the camera
            // is put defaultDistance back along -Z, as in the front view.
            cameraPosition = targetPosition - Vector3.forward * defaultDistance;
        }

        PlaceCamera(Quaternion.LookRotation(targetPosition - cameraPosition), Vector3.Distance(cameraPosition, targetPosition));
    }

    private float GetDistance()
    {
        float distance = Vector3.Distance(ManagerUI.EditorCamera.transform.position, targetPosition);

        // Below 0.01, for example when camera and target coincide, the default distance is used so
        // the views never collapse onto the target.
        return distance > 0.01f ? distance : defaultDistance;
    }

    // The camera sits on its rig at the given distance; the rig stands on the target and turns around it
    private void PlaceCamera(Quaternion rotation, float distance)
    {
        Transform cameraTransform = ManagerUI.EditorCamera.transform;

        cameraTransform.parent.position = targetPosition;
        cameraTransform.parent.rotation = rotation;
        // With the rig's rotation and an identity local rotation, a camera at -distance on the
        // rig's Z axis looks straight at the target.
        cameraTransform.localPosition = new Vector3(0, 0, -distance);
        cameraTransform.localRotation = Quaternion.identity;

        UpdateOrthographicSize();

        if (ManagerProject.DataProject != null)
        {
            ManagerProject.DataProject.GetSettingEditorCameraPosition().Value = cameraTransform.position;
            ManagerProject.DataProject.GetSettingEditorCameraTargetPosition().Value = targetPosition;
        }
    }

    private void UpdateOrthographicSize()
    {
        Camera editorCamera = ManagerUI.EditorCamera;
        // Matches the orthographic half-height to the perspective frustum at the target's
        // distance, so toggling isometric keeps the framing. For example, a distance of 10 and a
        // field of view of 60 give 10 × tan 30° ≈ 5.77.
        editorCamera.orthographicSize = GetDistance() * Mathf.Tan(editorCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
    }
}
