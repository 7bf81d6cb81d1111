/*
 * A texture picker menu that lists the entries of ManagerTextures.Textures as toggles under one
 * ToggleGroup, narrowed by five filter toggles that each match one texture type. Initialize wires
 * the filter toggles, selects the All filter and builds the first list. Each filter change, and
 * each call to UpdateBrowser or GiveGuiID, closes the current items through CloseItems and
 * rebuilds them. Turning an item on sets TextureSelectedId, which raises TextureSelectedChanged.
 * Initialize must run first, since it creates the item list that the other methods use.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextureSelector : ContextualMenu
{
    
    [SerializeField] private Toggle toggleButtonFilterAll = null;
    [SerializeField] private Toggle toggleButtonFilterImage = null;
    [SerializeField] private Toggle toggleButtonFilterMediaPlayer = null;
    [SerializeField] private Toggle toggleButtonFilterInput = null;
    [SerializeField] private Toggle toggleButtonFilterOutput = null;
    /// <summary>
    /// Serves both as the parent transform for spawned items and as the group that links their
    /// toggles.
    /// </summary>
    [SerializeField] public ToggleGroup toggleGroupItems = null;

    /// <summary>
    /// Raised with null event args each time the TextureSelectedId setter runs, even if the value
    /// is unchanged; writing the backing field directly skips it.
    /// </summary>
    public event System.EventHandler TextureSelectedChanged;

    /// <summary>
    /// Filter to type: Image matches DataTextureBitmap, Input matches DataTextureInput, MediaPlayer
    /// matches DataTextureMediaPlayer, Output matches DataTextureMixer, and All falls through to
    /// the default branch.
    /// </summary>
    private enum TextureFilters { All, Image, MediaPlayer, Input, Output };

    private TextureFilters textureFilter;
    /// <summary>
    /// Written only by GiveGuiID, and only when a name matches; otherwise it keeps its previous
    /// value.
    /// </summary>
    public System.Guid AitextureID;

    private System.Guid textureSelectedId;
    public System.Guid TextureSelectedId
    {
        get
        {
            return textureSelectedId;
        }
        set
        {
            textureSelectedId = value;
            TextureSelectedChanged?.Invoke(this, null);
        }
    }

    /// <summary>
    /// Items currently shown; CloseItems closes each one and then empties the list.
    /// </summary>
    private System.Collections.Generic.List<TextureSelectorListItem> textureSelectorListItems;

    public override void Initialize()
    {
        base.Initialize();

        // Assigned to the field rather than the property, so no TextureSelectedChanged fires
        // during setup.
        textureSelectedId = System.Guid.Empty;
        textureSelectorListItems = new System.Collections.Generic.List<TextureSelectorListItem>();

        // Each listener acts only when its toggle turns on; a toggle turning off passes false and
        // is ignored.
        toggleButtonFilterAll.onValueChanged.AddListener((bool value) => {
            if (value) { textureFilter = TextureFilters.All; UpdateBrowser(); }
        });
        toggleButtonFilterImage.onValueChanged.AddListener((bool value) => {
            if (value) { textureFilter = TextureFilters.Image; UpdateBrowser(); }
        });
        toggleButtonFilterInput.onValueChanged.AddListener((bool value) => {
            if (value) { textureFilter = TextureFilters.Input; UpdateBrowser(); }
        });
        toggleButtonFilterMediaPlayer.onValueChanged.AddListener((bool value) => {
            if (value) { textureFilter = TextureFilters.MediaPlayer; UpdateBrowser(); }
        });
        toggleButtonFilterOutput.onValueChanged.AddListener((bool value) => {
            if (value) { textureFilter = TextureFilters.Output; UpdateBrowser(); }
        });
        textureFilter = TextureFilters.All;
        // Without notify, so the All listener does not rebuild the list before the explicit
        // UpdateBrowser call below.
        toggleButtonFilterAll.SetIsOnWithoutNotify(true);

        // Lets the list have no active toggle, for example when the selected id is Empty or its
        // item is filtered out.
        toggleGroupItems.allowSwitchOff = true;
        UpdateBrowser();
    }
    /// <summary>
    /// Rebuilds the list for the current filter, creating one item from the TextureSelectorListItem
    /// resource for each texture that passes the filter.
    /// </summary>
    public void UpdateBrowser()
    {
        CloseItems();

        foreach (TalteTix.DataTexture textureData in ManagerTextures.Textures)
        {
            GameObject listItemObject = null;

            switch (textureFilter)
            {
                case TextureFilters.Image:
                    // Exact GetType comparison, so a subclass of DataTextureBitmap does not match
                    // here and appears only under All.
                    if (textureData.GetType() == typeof(TalteTix.DataTextureBitmap))
                        listItemObject = Instantiate(Resources.Load("UI/Common/TextureSelector/TextureSelectorListItem"), toggleGroupItems.transform) as GameObject;
                    break;

                case TextureFilters.Input:
                     if (textureData.GetType() == typeof(TalteTix.DataTextureInput))
                        listItemObject = Instantiate(Resources.Load("UI/Common/TextureSelector/TextureSelectorListItem"), toggleGroupItems.transform) as GameObject;
                    break;

                case TextureFilters.MediaPlayer:
                    if (textureData.GetType() == typeof(TalteTix.DataTextureMediaPlayer))
                        listItemObject = Instantiate(Resources.Load("UI/Common/TextureSelector/TextureSelectorListItem"), toggleGroupItems.transform) as GameObject;
                    break;

                case TextureFilters.Output:
                    if (textureData.GetType() == typeof(TalteTix.DataTextureMixer))
                        listItemObject = Instantiate(Resources.Load("UI/Common/TextureSelector/TextureSelectorListItem"), toggleGroupItems.transform) as GameObject;
                    break;

                default:
                    listItemObject = Instantiate(Resources.Load("UI/Common/TextureSelector/TextureSelectorListItem"), toggleGroupItems.transform) as GameObject;
                    break;
            }

            // Null when the texture did not pass the filter, so no item is added.
            if (listItemObject != null)
            {
                listItemObject.name = textureData.GetName();
                TextureSelectorListItem listItem = listItemObject.GetComponent<TextureSelectorListItem>();
                listItem.Initialize(textureData);

                Toggle toggle = listItem.GetComponent<Toggle>();
                toggle.group = toggleGroupItems;

                // Restores the current selection without firing the toggle listener, so a rebuild
                // does not raise TextureSelectedChanged again.
                if (listItem.DataTexture.Id == textureSelectedId)
                    toggle.SetIsOnWithoutNotify(true);

                // Reads the group's first active toggle instead of capturing listItem.
                toggle.onValueChanged.AddListener((bool value) => {
                    if (value)
                    {
                        Toggle activeToggle = toggleGroupItems.GetFirstActiveToggle();
                        TextureSelectedId = activeToggle.GetComponent<TextureSelectorListItem>().DataTexture.Id;
                    }
                });
                textureSelectorListItems.Add(listItem);
            }
        }
    }

    /// <summary>
    /// Rebuilds the list exactly as UpdateBrowser does, and also records in AitextureID the id of
    /// the texture whose name equals TextureName.
    /// </summary>
    public void GiveGuiID(string TextureName)
    {
        
        CloseItems();

        foreach (TalteTix.DataTexture textureData in ManagerTextures.Textures)
        {
            GameObject listItemObject = null;

            switch (textureFilter)
            {
                case TextureFilters.Image:
                    if (textureData.GetType() == typeof(TalteTix.DataTextureBitmap))
                        listItemObject = Instantiate(Resources.Load("UI/Common/TextureSelector/TextureSelectorListItem"), toggleGroupItems.transform) as GameObject;
                    break;

                case TextureFilters.Input:
                    if (textureData.GetType() == typeof(TalteTix.DataTextureInput))
                        listItemObject = Instantiate(Resources.Load("UI/Common/TextureSelector/TextureSelectorListItem"), toggleGroupItems.transform) as GameObject;
                    break;

                case TextureFilters.MediaPlayer:
                    if (textureData.GetType() == typeof(TalteTix.DataTextureMediaPlayer))
                        listItemObject = Instantiate(Resources.Load("UI/Common/TextureSelector/TextureSelectorListItem"), toggleGroupItems.transform) as GameObject;
                    break;

                case TextureFilters.Output:
                    if (textureData.GetType() == typeof(TalteTix.DataTextureMixer))
                        listItemObject = Instantiate(Resources.Load("UI/Common/TextureSelector/TextureSelectorListItem"), toggleGroupItems.transform) as GameObject;
                    break;

                default:
                    listItemObject = Instantiate(Resources.Load("UI/Common/TextureSelector/TextureSelectorListItem"), toggleGroupItems.transform) as GameObject;
                    break;
            }

            if (listItemObject != null)
            {
                listItemObject.name = textureData.GetName();
                TextureSelectorListItem listItem = listItemObject.GetComponent<TextureSelectorListItem>();
                listItem.Initialize(textureData);

                Toggle toggle = listItem.GetComponent<Toggle>();
                toggle.group = toggleGroupItems;

                // Exact string comparison, and only among textures that pass the current filter;
                // if several names match, the last one in list order wins.
                if (textureData.GetName() == TextureName)
                    AitextureID = listItem.DataTexture.Id;

                if (listItem.DataTexture.Id == textureSelectedId)
                    toggle.SetIsOnWithoutNotify(true);

                toggle.onValueChanged.AddListener((bool value) => {
                    if (value)
                    {
                        Toggle activeToggle = toggleGroupItems.GetFirstActiveToggle();
                        TextureSelectedId = activeToggle.GetComponent<TextureSelectorListItem>().DataTexture.Id;
                    }
                });
                textureSelectorListItems.Add(listItem);
            }
        }
        
    }

    /// <summary>
    /// Closes every shown item before the list is cleared, so a rebuild starts from an empty list.
    /// </summary>
    private void CloseItems()
    {
        foreach (TextureSelectorListItem item in textureSelectorListItems)
        { 
            item.Close();
        }
        textureSelectorListItems.Clear();
    }

    /// <summary>
    /// Closes the items before the base menu closes.
    /// </summary>
    public override void Close()
    {
        CloseItems();

        base.Close();
    }
}
