using UnityEngine;

public class ShoulderCameraMovement : MonoBehaviour
{
    public float swayAmount = 0.1f; // Amount of sway
    public float swaySpeed = 1f; // Speed of sway

    private Vector3 originalPosition; // Original position of the camera
    void Start()
    {
        originalPosition = transform.localPosition;
    }

    void Update()
    {
        // Calculate the sway offset based on Perlin noise
        float swayOffsetX = Mathf.PerlinNoise(Time.time * swaySpeed, 0f) * 2f - 1f;
        float swayOffsetY = Mathf.PerlinNoise(0f, Time.time * swaySpeed) * 2f - 1f;

        // Apply the sway offset to the camera position
        Vector3 swayOffset = new Vector3(swayOffsetX, swayOffsetY, 0f) * swayAmount;
        transform.localPosition = originalPosition + swayOffset;
    }
}
