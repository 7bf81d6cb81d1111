/*
 * Shows a mixer's output texture as the thumbnail of a mixer source button. UpdateSource looks the
 * mixer up by SourceId and redraws once, reading the texture straight from ManagerTextures with no
 * change subscription.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ControlPanelSourceMixer : ControlPanelSource
{
    [SerializeField] RawImage rawImageThumbnail;
    TalteTix.DataMixer dataMixer;

    public override void Initialize(ControlPanelWindow controlPanelWindow, Guid itemId)
    {
        base.Initialize(controlPanelWindow, itemId);
    }

    public override void UpdateSource()
    {
        base.UpdateSource();

        dataMixer = ManagerMixers.GetDataMixer(SourceId);
       
        UpdateThumbnail();
    }

    void OnThumnbnailChanged(object obj, EventArgs args)
    {
        UpdateThumbnail();
    }

    void UpdateThumbnail()
    {
        if (dataMixer != null)
        {
            rawImageThumbnail.color = Color.white;
            // ManagerTextures must return a texture source for the mixer's id here.
            rawImageThumbnail.texture = ManagerTextures.GetDataTextureSource(dataMixer.Id).Texture;
        }
        else
        {
            rawImageThumbnail.color = Color.black;
            rawImageThumbnail.texture = new Texture2D(2, 2);
        }
    }

    public override void Close()
    {
        base.Close();
    }
}
