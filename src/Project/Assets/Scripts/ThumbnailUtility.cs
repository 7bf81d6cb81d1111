/*
 * Renders one frame from a given camera's viewpoint into a 1920x1080 texture and saves it as a PNG
 * at the given path. Create copies the source camera's pose, field of view, culling mask and HDRP
 * volume mask onto a camera added to this object, renders once, then requests an asynchronous GPU
 * readback. OnCompleteReadback writes the file, releases the texture and destroys this object, so
 * each instance captures once.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using TalteTix;

public class ThumbnailUtility : MonoBehaviour
{
    private Camera captureCamera;
    private RenderTexture renderTexure;
    private string path;

    public void Create(Camera sourceCamera, string path)
    {
        // Setup
        this.path = path;

        // Create a duplicate camera & properties, render texture, and render to this texture
        captureCamera = gameObject.AddComponent<Camera>();
        captureCamera.gameObject.name = "Capture camera";
        captureCamera.transform.position = sourceCamera.transform.position;
        captureCamera.transform.rotation = sourceCamera.transform.rotation;
        captureCamera.fieldOfView = sourceCamera.fieldOfView;
        captureCamera.cullingMask = sourceCamera.cullingMask;
        var hdCam = gameObject.AddComponent<HDAdditionalCameraData>();
        // The source camera must carry HDAdditionalCameraData, or this line throws.
        hdCam.volumeLayerMask = sourceCamera.GetComponent<HDAdditionalCameraData>().volumeLayerMask;

        // Depth 0 requests no depth buffer.
        renderTexure = RenderTexture.GetTemporary(1920, 1080, 0, RenderTextureFormat.ARGB32);
        captureCamera.targetTexture = renderTexure;
        captureCamera.Render();

        // The texture stays allocated until the callback releases it.
        AsyncGPUReadback.Request(renderTexure, 0, OnCompleteReadback);
    }

    private void OnCompleteReadback(AsyncGPUReadbackRequest asyncGPUReadbackRequest)
    {
        // Convert render texture to PNG and save to path and release
        if (asyncGPUReadbackRequest.hasError)
        {
            Debug.Log("GPU readback error detected");
        }
        else
        {
            byte[] bytes = ImageConversion.EncodeArrayToPNG(asyncGPUReadbackRequest.GetData<byte>(0).ToArray(), renderTexure.graphicsFormat, (uint)asyncGPUReadbackRequest.width, (uint)asyncGPUReadbackRequest.height);
            System.IO.File.WriteAllBytes(path, bytes);
        }

        if (captureCamera != null)
        {
            captureCamera.targetTexture = null;
        }

        RenderTexture.ReleaseTemporary(renderTexure);

        // This also removes the added camera and HD camera data.
        Destroy(gameObject);
    }
}
