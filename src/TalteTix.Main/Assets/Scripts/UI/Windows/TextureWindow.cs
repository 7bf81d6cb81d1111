/*
 * Lists the bitmap textures as toggles in one toggle group, rebuilt from ManagerTextures each time
 * the texture list changes. The add button opens a multi-select image file browser and queues one
 * AddTexture command per chosen file. The delete button queues DeleteTexture for the texture whose
 * toggle is on. This window only queues commands; the list itself changes when TexturesListChanged
 * arrives.
 */
using System;
using System.Collections.Generic;
using TriLibCore.SFB;
using UnityEngine;
using UnityEngine.UI;

public class TextureWindow : Window
{
    [SerializeField]
    private Button buttonAddTexture;
    [SerializeField]
    private Button buttonDeleteTexture;
    [SerializeField]
    private ToggleGroup toggleGroupTextures;

    private List<TextureSelectorListItem> textureListItems;

    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback closeCallback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, closeCallback, fullScreenTargetNumber);

        textureListItems = new List<TextureSelectorListItem>();

        buttonAddTexture.onClick.AddListener(OpenAddTextureDialog);
        buttonDeleteTexture.onClick.AddListener(() =>
        {
            // GetFirstActiveToggle returns null when no toggle is on, and then nothing is deleted.
            Toggle activeToggle = toggleGroupTextures.GetFirstActiveToggle();

            if (activeToggle != null)
                ManagerCommands.AddCommand(new ManagerCommands.DeleteTexture(activeToggle.GetComponent<TextureSelectorListItem>().DataTexture.Id));
        });

        // Allowing switch-off lets the selection be empty, so a texture need not always be
        // selected.
        toggleGroupTextures.allowSwitchOff = true;

        ManagerTextures.TexturesListChanged += OnTexturesListChanged;

        BuildItems();

        Initialized = true;
    }

    private void BuildItems()
    {
        CloseItems();

        foreach (TalteTix.DataTexture dataTexture in ManagerTextures.GetBitmapTextures())
        {
            // Items are parented under the toggle group's transform, which serves as the list
            // content.
            GameObject listItemObject = Instantiate(Resources.Load("UI/Common/TextureSelector/TextureSelectorListItem"), toggleGroupTextures.transform) as GameObject;
            listItemObject.name = dataTexture.GetName();

            TextureSelectorListItem listItem = listItemObject.GetComponent<TextureSelectorListItem>();
            listItem.Initialize(dataTexture);
            // Joining the group keeps at most one texture selected at a time.
            listItem.GetComponent<Toggle>().group = toggleGroupTextures;

            textureListItems.Add(listItem);
        }

        RebuildContentLayout();
    }

    private void CloseItems()
    {
        foreach (TextureSelectorListItem item in textureListItems)
            item.Close();

        // Clearing after closing lets the next BuildItems start from an empty list.
        textureListItems.Clear();
    }

    private void OpenAddTextureDialog()
    {
        string title;
        // The language code "FR" selects the French title; any other language uses the English
        // one.
        if (ManagerApplication.DataApplication.GetLanguage() == "FR")
        {
            title = "Sélectionner une image";
        }
        else
        {
            title = "Select a picture";
        }

        var extensions = new[]
        {
            new ExtensionFilter("Image Files", "png", "jpg", "jpeg"),
        };
        // Only png, jpg and jpeg files are offered, several can be chosen, and
        // OnTextureFilesSelected runs when the panel closes.
        StandaloneFileBrowser.OpenFilePanelAsync(title, null, extensions, true, OnTextureFilesSelected);
    }

    private void OnTextureFilesSelected(IList<ItemWithStream> files)
    {
        // Only the first entry's HasData is checked. A cancelled or empty selection queues
        // nothing.
        if (files != null && files.Count > 0 && files[0].HasData)
        {
            foreach (ItemWithStream file in files)
            {
                ManagerCommands.AddCommand(new ManagerCommands.AddTexture(file.Name));
            }
        }
    }

    private void OnTexturesListChanged(System.Object obj, EventArgs args)
    {
        BuildItems();
    }

    public override void Close()
    {
        // The handler is removed before the items close, so a late list change cannot rebuild
        // during Close.
        ManagerTextures.TexturesListChanged -= OnTexturesListChanged;

        CloseItems();

        base.Close();
    }
}
