/*
 * Shows one texture in a selector list; the name is set once, while the thumbnail tracks
 * TextureChanged until Close unsubscribes and destroys the item.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TextureSelectorListItem : MonoBehaviour
{
    [SerializeField] private RawImage thumbnail = null;
    [SerializeField] private TMP_Text textItemName = null;

    public TalteTix.DataTexture DataTexture { get; set; }

    public void Initialize(TalteTix.DataTexture textureData)
    {
        DataTexture = textureData;

        textItemName.SetText(DataTexture.GetName());

        DataTexture.TextureChanged += UpdateThumbnail;
        // Called directly so the thumbnail appears before any change event fires.
        UpdateThumbnail(null, null);
    }

    public void UpdateThumbnail(object obj, System.EventArgs args)
    {
        thumbnail.texture = DataTexture.Texture;
    }

    public void Close()
    {
        DataTexture.TextureChanged -= UpdateThumbnail;
        Destroy(gameObject);
    }
}
