/*
 * Shows a virtual camera's thumbnail on a source button. UpdateSource moves its ThumbnailChanged
 * subscription from the previous camera to the object found by SourceId, keeping it only when that
 * object is a DataObjectVirtualCamera, and then redraws. Close drops the subscription.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ControlPanelSourceVirtualCamera : ControlPanelSource
{
    [SerializeField] RawImage rawImageThumbnail;
    TalteTix.DataObjectVirtualCamera dataObjectVirtualCamera;

    public override void Initialize(ControlPanelWindow controlPanelWindow, Guid itemId)
    {
        base.Initialize(controlPanelWindow, itemId);
    }

    public override void UpdateSource()
    {
        base.UpdateSource();

        if (dataObjectVirtualCamera != null)
        {
            dataObjectVirtualCamera.ThumbnailChanged -= OnThumbnailChanged;
        }

        // The as cast gives null for an object of another type as well as for a missing id, so
        // both count as no camera.
        dataObjectVirtualCamera = ManagerObjects.GetDataObject(SourceId) as TalteTix.DataObjectVirtualCamera;
        if (dataObjectVirtualCamera != null)
        {
            dataObjectVirtualCamera.ThumbnailChanged += OnThumbnailChanged;
        }

        UpdateThumbnail();
    }

    void OnThumbnailChanged(object obj, EventArgs args)
    {
        UpdateThumbnail();
    }

    void UpdateThumbnail()
    {
        // With no camera the image is left as it was; a camera without a thumbnail gets the black
        // 2×2 placeholder.
        if(dataObjectVirtualCamera != null)
        {
            if (dataObjectVirtualCamera.Thumbnail != null)
            {
                rawImageThumbnail.color = Color.white;
                rawImageThumbnail.texture = dataObjectVirtualCamera.Thumbnail;
            }
            else
            {
                rawImageThumbnail.color = Color.black;
                rawImageThumbnail.texture = new Texture2D(2, 2);
            }
        }
    }

    public override void Close()
    {
        if(dataObjectVirtualCamera != null)
        {
            dataObjectVirtualCamera.ThumbnailChanged -= OnThumbnailChanged;
        }

        base.Close();
    }
}
