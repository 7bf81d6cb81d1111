/*
 * Shows a media player's transport bar and a thumbnail of its texture, and binds them again
 * whenever the item's source is updated. UpdateSource looks up the media player for SourceId,
 * points the transport bar at it, draws the current thumbnail, and then subscribes to the texture
 * and playlist change events. Close unsubscribes from whichever of the two records are set.
 */
using TalteTix;

public class ControlPanelTransportBarMediaPlayer : ControlPanelItem
{
    [UnityEngine.SerializeField] private MediaPlayerTransportBar mediaPlayerTransportBar;
    [UnityEngine.SerializeField] private UnityEngine.Transform contentPlaylist;
    [UnityEngine.SerializeField] private UnityEngine.UI.RawImage rawImageThumbnail;
    /// <summary>
    /// Looked up by the media player's own Id rather than SourceId; UpdateThumbnail reads its
    /// Texture directly.
    /// </summary>
    private DataTexture textureMediaPlayer;
    private DataMediaPlayer dataMediaPlayer;

    public override void Initialize(ControlPanelWindow controlPanelWindow, System.Guid itemId)
    {
        base.Initialize(controlPanelWindow, itemId);
    }

    public override void UpdateSource()
    {
        base.UpdateSource();

        dataMediaPlayer = ManagerMediaPlayers.GetDataMediaPlayer(SourceId);
        // When no media player matches SourceId, dataMediaPlayer becomes null and nothing is bound
        // or subscribed.
        if (dataMediaPlayer != null)
        {
            textureMediaPlayer = ManagerTextures.GetDataTextureSource(dataMediaPlayer.Id);
            mediaPlayerTransportBar.Initialize(dataMediaPlayer.Id);
            UpdatePlaylist();
            UpdateThumbnail();
            // Subscribed after the first draw, so later texture swaps redraw the thumbnail through
            // OnTextureChanged.
            textureMediaPlayer.TextureChanged += OnTextureChanged;
            dataMediaPlayer.PlayListChanged += OnPlayListChanged;
        }
    }

    private void OnPlayListChanged(object obj, System.EventArgs args)
    {
        UpdatePlaylist();
    }

    private void UpdateThumbnail()
    {
        rawImageThumbnail.texture = textureMediaPlayer.Texture;
        // A white tint shows the texture unchanged; with no texture, the RawImage is tinted black
        // so an empty player shows a dark box.
        if (textureMediaPlayer.Texture != null)
        {
            rawImageThumbnail.color = UnityEngine.Color.white;
        }
        else
        {
            rawImageThumbnail.color = UnityEngine.Color.black;
        }
    }

    private void OnTextureChanged(object obj, System.EventArgs args)
    {
        UpdateThumbnail();
    }

    private void UpdatePlaylist()
    {

    }

    public override void Close()
    {
        // Each record is checked separately because either can be null when Close runs.
        if (dataMediaPlayer != null)
        {
            dataMediaPlayer.PlayListChanged -= OnPlayListChanged;
        }
        if (textureMediaPlayer != null)
        {
            textureMediaPlayer.TextureChanged -= OnTextureChanged;
        }
        base.Close();
    }
}
