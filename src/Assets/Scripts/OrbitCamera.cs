using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Orbits orbitCamera around targetPosition. Left drag rotates, middle drag pans and the wheel
/// zooms, each starting only over rawImage.
/// </summary>
public class OrbitCamera : MonoBehaviour
{
    public Camera orbitCamera;      // Camera assignée via l'Inspector
    public Image rawImage;         // L'image UI qui affiche le rendu
    public float orbitDistance = 3.3f; // Distance de la caméra au centre
    public float rotationSpeed = 2.0f; // Sensibilité de la rotation
    public float zoomSpeed = 5.0f;    // Sensibilité du zoom
    public float panSpeed = 0.1f;     // Sensibilité du panning
    public float minDistance = 1.0f;  // Distance minimale pour le zoom
    public float maxDistance = 10.0f; // Distance maximale pour le zoom
    public float minPitch = -90.0f;  // Limite verticale basse (regarder vers le bas)
    public float maxPitch = 90.0f;   // Limite verticale haute (regarder vers le haut)

    /// <summary>
    /// Vector3.zero means "unset", so the origin itself cannot be chosen as a start position.
    /// </summary>
    [SerializeField] private Vector3 initialCameraPosition = Vector3.zero;

    private Vector3 targetPosition = Vector3.zero; // Point autour duquel la caméra orbite
    private Vector2 previousMousePosition = Vector2.zero;
    private bool isDragging = false;
    private bool isPanning = false;
    private float currentPitch = 0.0f; // angle vertical actuel
    private float currentYaw = 0.0f;   // angle horizontal actuel

    // Start is called before the first frame update
    void Start()
    {
        if (orbitCamera == null || rawImage == null)
        {
            Debug.LogError("OrbitCamera: Camera or RawImage not assigned!");
            // Disabling the component stops Update from running with missing references.
            enabled = false;
            return;
        }

        // Initialiser la caméra avec initialCameraPosition si elle est définie (non nulle)
        if (initialCameraPosition != Vector3.zero)
        {
            orbitCamera.transform.position = initialCameraPosition;
            // The target starts at the origin, so (0, 0, -5) gives a distance of 5. It is not
            // clamped to min/max until the next zoom.
            orbitDistance = Vector3.Distance(initialCameraPosition, targetPosition);
            UpdateRotationFromPosition();
        }
        else
        {
            // Sinon, orbite par défaut
            orbitCamera.transform.position = targetPosition + new Vector3(0, 0, -orbitDistance);
        }
        // With yaw and pitch left at 0 this matches UpdateCameraPosition: the camera sits on -Z
        // looking toward +Z.
        orbitCamera.transform.LookAt(targetPosition);
        Debug.Log("Camera initialized at: " + orbitCamera.transform.position);
    }

    // Update is called once per frame
    void Update()
    {
        // Détecte début du drag (rotation)
        if (Input.GetMouseButtonDown(0) && IsMouseOverRawImage())
        {
            isDragging = true;
            // Resetting the last position stops the first drag frame from jumping by the pointer's
            // move since the previous drag.
            previousMousePosition = Input.mousePosition;
        }

        // Détecte fin du drag
        if (Input.GetMouseButtonUp(0))
        {
            // Release is handled anywhere, so a drag that leaves the image still ends.
            isDragging = false;
        }

        // Détecte début du panning (bouton du milieu)
        if (Input.GetMouseButtonDown(2) && IsMouseOverRawImage())
        {
            isPanning = true;
            previousMousePosition = Input.mousePosition;
        }

        // Détecte fin du panning
        if (Input.GetMouseButtonUp(2))
        {
            isPanning = false;
        }

        // Gère la rotation
        if (isDragging)
        {
            OrbitCameraAroundTarget();
        }

        // Gère le panning
        if (isPanning)
        {
            PanCamera();
        }

        // Gère le zoom avec la molette (seulement si sur RawImage)
        float scrollDelta = Input.GetAxis("Mouse ScrollWheel");
        if (scrollDelta != 0 && IsMouseOverRawImage())
        {
            // Scrolling up moves closer. For example, a delta of 0.1 at zoomSpeed 5 brings the
            // camera 0.5 units in.
            orbitDistance -= scrollDelta * zoomSpeed;
            orbitDistance = Mathf.Clamp(orbitDistance, minDistance, maxDistance);
            UpdateCameraPosition();
        }
    }

    // Vérifie si la souris est sur la RawImage
    bool IsMouseOverRawImage()
    {
        RectTransform rect = rawImage.rectTransform;
        Vector2 localMousePosition;
        // A null camera treats the canvas as Screen Space Overlay. The returned flag only says the
        // point reached the rect's plane; Contains below does the bounds test.
        bool isInside = RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rect, Input.mousePosition, null, out localMousePosition);

        if (EventSystem.current && EventSystem.current.IsPointerOverGameObject() && !isInside)
        {
            return false;
        }

        return isInside && rect.rect.Contains(localMousePosition);
    }

    // Rotation autour du point cible avec angles cumulés
    void OrbitCameraAroundTarget()
    {
        Vector2 currentMousePosition = Input.mousePosition;
        Vector2 deltaMouse = currentMousePosition - previousMousePosition;
        previousMousePosition = currentMousePosition;

        // Mise à jour des angles
        currentYaw += deltaMouse.x * rotationSpeed;
        // Clamping keeps the camera from passing straight over or under the target.
        currentPitch -= deltaMouse.y * rotationSpeed;
        currentPitch = Mathf.Clamp(currentPitch, minPitch, maxPitch);

        UpdateCameraPosition();
    }

    // Panning de la caméra et de sa cible
    void PanCamera()
    {
        Vector2 currentMousePosition = Input.mousePosition;
        Vector2 deltaMouse = currentMousePosition - previousMousePosition;
        previousMousePosition = currentMousePosition;

        // Calcule le déplacement dans le plan de vue de la caméra
        Vector3 cameraRight = orbitCamera.transform.right;
        Vector3 cameraUp = orbitCamera.transform.up;
        // Normalizing makes pan speed independent of how fast the mouse moves; only the direction
        // is used.
        Vector3 pan = (cameraRight * -deltaMouse.x + cameraUp * -deltaMouse.y).normalized;

        // Applique le panning proportionnellement à la distance
        float panAmount = panSpeed * orbitDistance * Time.deltaTime;
        targetPosition += pan * panAmount;

        UpdateCameraPosition();
    }

    // Met à jour la position et l'orientation de la caméra basées sur les angles accumulés
    void UpdateCameraPosition()
    {
        // Crée une rotation vers les angles accumulés
        Quaternion rotation = Quaternion.Euler(currentPitch, currentYaw, 0);
        Vector3 direction = rotation * Vector3.forward;

        // Positionne la caméra à orbitDistance de la cible dans cette direction
        orbitCamera.transform.position = targetPosition - direction * orbitDistance;
        orbitCamera.transform.LookAt(targetPosition);
    }

    // Initialise les angles depuis la position initiale
    void UpdateRotationFromPosition()
    {
        // This is the unit vector from the camera to the target, the direction
        // UpdateCameraPosition builds. Its y is −sin(pitch) and x/z give yaw, so the start
        // position is reproduced unless pitch is clamped.
        Vector3 toCamera = (targetPosition - orbitCamera.transform.position).normalized;
        currentPitch = -Mathf.Asin(toCamera.y) * Mathf.Rad2Deg; // Angle vertical
        currentYaw = Mathf.Atan2(toCamera.x, toCamera.z) * Mathf.Rad2Deg; // Angle horizontal
        currentPitch = Mathf.Clamp(currentPitch, minPitch, maxPitch);
    }

    // Méthode pour mettre à jour targetPosition dynamiquement si tu veux panner
    public void SetTargetPosition(Vector3 newTarget)
    {
        targetPosition = newTarget;
        // The camera moves at once, keeping its current angles and distance.
        UpdateCameraPosition();
    }
}
