/*
 * Shows an input source's texture as the thumbnail of a control panel button. Each UpdateSource
 * unsubscribes from the previous texture, looks the input up by SourceId, fetches its texture,
 * subscribes to TextureChanged and redraws, so the image follows texture replacements. Close
 * removes the last subscription.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ControlPanelSourceInput : ControlPanelSource
{
    [SerializeField] RawImage rawImageThumbnail;
    TalteTix.DataTexture textureInput;

    public override void Initialize(ControlPanelWindow controlPanelWindow, Guid itemId)
    {
        base.Initialize(controlPanelWindow, itemId);
    }

    public override void UpdateSource()
    {
        base.UpdateSource();

        // Unsubscribing first means switching sources leaves no handler on the old texture.
        if (textureInput != null)
        {
            textureInput.TextureChanged -= OnTextureChanged;
        }

        var input = ManagerInputs.GetDataInput(SourceId);
        if(input != null)
        {
            textureInput = ManagerTextures.GetDataTextureSource(input.Id);
            if(textureInput != null)
            {
                textureInput.TextureChanged += OnTextureChanged;
            }
        }

        UpdateThumbnail();
    }

    void UpdateThumbnail()
    {
        if (textureInput != null && textureInput.Texture != null)
        {
            rawImageThumbnail.color = Color.white;
            rawImageThumbnail.texture = textureInput.Texture;
        }
        else
        {
            // The black 2×2 placeholder is used whenever there is no texture object or it has no
            // texture yet.
            rawImageThumbnail.color = Color.black;
            rawImageThumbnail.texture = new Texture2D(2, 2);
        }
    }

    void OnTextureChanged(object obj, EventArgs args)
    {
        UpdateThumbnail();
    }

    public override void Close()
    {
        if (textureInput != null)
        {
            textureInput.TextureChanged -= OnTextureChanged;
        }

        base.Close();
    }
}
