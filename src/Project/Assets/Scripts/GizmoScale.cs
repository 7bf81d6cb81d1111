/*
 * Keeps a gizmo at a steady on-screen size by scaling it with its distance from the editor camera
 * and dividing out its parent's world scale.
 */
using UnityEngine;

public class GizmoScale : MonoBehaviour
{
    [SerializeField]
    private float size = 0.03f;

    private Camera editorCamera;

    void Awake()
    {
        ManagerUI managerUI = FindObjectOfType<ManagerUI>(true);
        editorCamera = managerUI.EditorCamera;
    }

    // Update is called once per frame
    void Update()
    {
        if (editorCamera != null && transform.parent != null)
        {
            if (transform.parent.localScale.x > 0 && transform.parent.localScale.y > 0 && transform.parent.localScale.z > 0)
            {
                Vector3 parentScaleInverse = new Vector3(
                    1 / transform.parent.lossyScale.x,
                    1 / transform.parent.lossyScale.y,
                    1 / transform.parent.lossyScale.z);

                if (editorCamera.orthographic)
                {
                    parentScaleInverse *= 1.85f;
                }

                // Example: size 0.03, 10 units from the camera and a parent lossy scale of 2 on
                // every axis give a local scale of 0.15, a world size of 0.3; an orthographic
                // camera gets 1.85 times that.
                transform.localScale = size * Vector3.Distance(transform.position, editorCamera.transform.position) * parentScaleInverse;

            }
        }
    }
}
