/*
 * Displays the texture referenced by a DataParameterMap as a thumbnail, with no editing controls.
 * SetTexture moves the TextureChanged subscription to the current texture, so changes to that
 * texture or to the parameter both redraw the thumbnail.
 */
using UnityEngine;
using UnityEngine.UI;
using TalteTix;

public class ParameterEditorMapViewer : ParameterEditor
{
    [SerializeField] private RawImage thumbnail;
    public System.Guid DataTextureId;

    ManagerTextures managerTextures;
    DataParameterMap dataParameterMap;
    public void Initialize(DataParameter dataParameter)
    {
        base.Initialize(dataParameter, System.Guid.Empty);

        dataParameterMap = dataParameter as DataParameterMap;

        // FindObjectOfType returns the first active ManagerTextures in the loaded scenes, so this
        // viewer does not need a ManagerApplication parent.
        managerTextures = FindObjectOfType<ManagerTextures>();

        SetTexture(dataParameterMap.Value);

        UpdateThumbnail();
    }

    public override void OnDataParameterValueChanged(object obj, System.EventArgs args)
    {
        SetTexture((obj as DataParameterMap).Value);
    }

    /// <summary>
    /// Removes the handler from the old id's texture before storing the new id, so only the current
    /// texture notifies this viewer.
    /// </summary>
    public void SetTexture(System.Guid dataTextureId)
    {
        if (managerTextures.GetDataTexture(DataTextureId) != null)
        {
            managerTextures.GetDataTexture(DataTextureId).TextureChanged -= OnTextureChanged;
        }

        DataTextureId = dataTextureId;

        if (managerTextures.GetDataTexture(DataTextureId) != null)
        {
            managerTextures.GetDataTexture(DataTextureId).TextureChanged += OnTextureChanged;
        }

        UpdateThumbnail();
    }

    private void UpdateThumbnail()
    {
        if (thumbnail != null)
        {
            if (managerTextures.GetDataTexture(DataTextureId) != null)
            {
                thumbnail.texture = managerTextures.GetDataTexture(DataTextureId).Texture;
                thumbnail.color = Color.white;
            }
            else
            {
                thumbnail.texture = null;
                thumbnail.color = Color.black;
            }
        }
    }

    /// <summary>
    /// Reruns SetTexture with the sender's id to redraw the thumbnail from the updated texture.
    /// </summary>
    void OnTextureChanged(System.Object obj, System.EventArgs args)
    {
        SetTexture((obj as DataTexture).Id);
    }

    public override void Close()
    {
        base.Close();
    }
}
