/*
 * Edits a DataParameterMap, which refers to a texture by Guid, and shows that texture as a
 * thumbnail. SetTexture moves the subscription to the referenced DataTexture's TextureChanged
 * event and refreshes the thumbnail, so edits to the texture itself redraw it. The map button
 * opens a TextureSelector child and the trash button clears the reference; both raise
 * OnValueChanging then OnValueChanged. Changes arriving through OnDataParameterValueChanged rebind
 * without raising them. Close also closes an open selector.
 */
using UnityEngine;
using UnityEngine.UI;
using TalteTix;

public class ParameterEditorMap : ParameterEditor
{
    [SerializeField] private RawImage thumbnail;
    [SerializeField] private Button buttonMap;
    [SerializeField] private Button buttonTrashMap;
    /// <summary>
    /// Id of the texture currently shown; it is Guid.Empty until the first SetTexture.
    /// </summary>
    public System.Guid DataTextureId;

    ManagerApplication ManagerApplication;
    ManagerUI managerUI;
    ManagerTextures managerTextures;
    DataParameterMap dataParameterMap;
    TextureSelector textureSelector;
    public override void Initialize(DataParameter dataParameter, System.Guid dataItemId)
    {
        base.Initialize(dataParameter, dataItemId);

        dataParameterMap = dataParameter as DataParameterMap;

        // The managers are found among parent objects and must be resolved before SetTexture runs,
        // since it looks ids up through managerTextures.
        ManagerApplication = GetComponentInParent<ManagerApplication>();
        managerUI = GetComponentInParent<ManagerUI>();
        managerTextures = ManagerApplication.GetComponentInChildren<ManagerTextures>();

        SetTexture(dataParameterMap.Value);

        buttonMap.onClick.AddListener(OpenTextureBrowser);
        buttonTrashMap.onClick.AddListener(delegate
         {
             // Clears the reference by setting Guid.Empty, then commits it like a normal
             // selection.
             SetTexture(System.Guid.Empty);
             OnValueChanging();
             OnValueChanged();
         }
        );
    }

    public override void OnDataParameterValueChanged(object obj, System.EventArgs args)
    {
        SetTexture((obj as DataParameterMap).Value);
    }

    public void SetTexture(System.Guid dataTextureId)
    {
        // Removing the handler from the old texture first keeps this editor from reacting to a
        // texture it no longer shows.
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
            // A found texture is drawn with a white tint, which leaves it unchanged; with none,
            // the image is cleared and tinted black.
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

    void OnTextureChanged(System.Object obj, System.EventArgs args)
    {
        // Calls SetTexture with the sender's id, which resubscribes and redraws the thumbnail from
        // the updated texture.
        SetTexture((obj as DataTexture).Id);
    }

    public void OpenTextureBrowser()
    {
        // Only one selector is created per editor, and further clicks do nothing while it exists.
        // The prefab is loaded from Resources and parented under this editor.
        if (textureSelector == null)
        {
            textureSelector = (Instantiate(Resources.Load("UI/Common/TextureSelector/TextureSelector"), transform) as GameObject).GetComponent<TextureSelector>();
            textureSelector.Initialize();

            // Preselects the texture this editor currently shows.
            textureSelector.TextureSelectedId = DataTextureId;
            textureSelector.TextureSelectedChanged += delegate (System.Object obj, System.EventArgs args)
            {
                SetTexture((obj as TextureSelector).TextureSelectedId);

                OnValueChanging();
                OnValueChanged();
            };
        }
    }

    /// <summary>
    /// Binds to dataTextureId without a selector and without raising OnValueChanging or
    /// OnValueChanged, and runs only while no selector exists. It resolves the managers again and
    /// moves the TextureChanged subscription as SetTexture does. Instead of calling
    /// UpdateThumbnail, it tints the thumbnail red when the texture is found, or clears it and
    /// tints it black when not.
    /// </summary>
    public void OpenTextureBrowserFromAi(System.Guid dataTextureId)
    {
        if (textureSelector == null)
        {
            Debug.Log(" DataTextureId  " + dataTextureId);
            ManagerApplication = GetComponentInParent<ManagerApplication>();
            managerUI = GetComponentInParent<ManagerUI>();
            managerTextures = ManagerApplication.GetComponentInChildren<ManagerTextures>();



            if (managerTextures.GetDataTexture(DataTextureId) != null)
            {
                managerTextures.GetDataTexture(DataTextureId).TextureChanged -= OnTextureChanged;
                Debug.Log("-= >>  " + managerTextures.GetDataTexture(DataTextureId)?.ToString());

            }

            DataTextureId = dataTextureId;

            if (managerTextures.GetDataTexture(DataTextureId) != null)
            {
                managerTextures.GetDataTexture(DataTextureId).TextureChanged += OnTextureChanged;
                Debug.Log("+= >>  " + managerTextures.GetDataTexture(DataTextureId)?.ToString());

            }



            if (thumbnail != null)
                if (managerTextures.GetDataTexture(dataTextureId) != null)
                {
                    thumbnail.color = Color.red;
                    Debug.Log("IF " + thumbnail.color.ToString());
                }
                else
                {
                    Debug.Log("ELSE  " + dataTextureId);
                    thumbnail.texture = null;
                    thumbnail.color = Color.black;
                }
        }
    }

    public override void Close()
    {
        // Closes the selector first, if one was opened, then runs the base close.
        if (textureSelector != null) textureSelector.Close();
        base.Close();
    }
}
