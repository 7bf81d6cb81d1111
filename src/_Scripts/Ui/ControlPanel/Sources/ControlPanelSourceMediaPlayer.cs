/*
 * Shows a media player's texture as the thumbnail of a control panel button. Each UpdateSource
 * unsubscribes from the previous texture, looks the media player up by SourceId, fetches its
 * texture, subscribes to TextureChanged and redraws, so the image follows texture replacements.
 * Close removes the last subscription.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ControlPanelSourceMediaPlayer : ControlPanelSource
{
    [SerializeField] RawImage rawImageThumbnail;
    TalteTix.DataTexture textureMediaPlayer;

    public override void Initialize(ControlPanelWindow controlPanelWindow, Guid itemId)
    {
        base.Initialize(controlPanelWindow, itemId);
    }

    public override void UpdateSource()
    {
        base.UpdateSource();

        // Unsubscribing first means switching sources leaves no handler on the previous texture.
        if (textureMediaPlayer != null)
        {
            textureMediaPlayer.TextureChanged -= OnTextureChanged;
        }

        var mediaPlayer = ManagerMediaPlayers.GetDataMediaPlayer(SourceId);
        if (mediaPlayer != null)
        {
            textureMediaPlayer = ManagerTextures.GetDataTextureSource(mediaPlayer.Id);
            if(textureMediaPlayer != null)
            {
                textureMediaPlayer.TextureChanged += OnTextureChanged;
            }
        }

        UpdateThumbnail();
    }

    void UpdateThumbnail()
    {
        if(textureMediaPlayer != null && textureMediaPlayer.Texture != null)
        {
            rawImageThumbnail.color = Color.white;
            rawImageThumbnail.texture = textureMediaPlayer.Texture;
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
        if (textureMediaPlayer != null)
        {
            textureMediaPlayer.TextureChanged -= OnTextureChanged;
        }

        base.Close();
    }
}
