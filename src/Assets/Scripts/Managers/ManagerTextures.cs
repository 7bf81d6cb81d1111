using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using TalteTix;

/// <summary>
/// Manages the textures
/// </summary>
public class ManagerTextures : Manager
{
    /// <summary>
    /// The loading textures counter
    /// </summary>
    private int textureCounter = 0;


    /// <summary>
    /// The list of textures
    /// </summary>
    public List<DataTexture> Textures { get; set; }

    /// <summary>
    /// A callback that is called when all textures are loaded
    /// </summary>
    public delegate void AllTexturesLoadedCallBack();

    /// <summary>
    /// A callback that is called when a texture is loaded
    /// </summary>
    public delegate void TextureLoadedCallBack();


    /// <summary>
    /// Event that is triggered when the textures list is changed
    /// </summary>
    public event EventHandler TexturesListChanged;

    /// <summary>
    /// Sets when the textures list is changed
    /// </summary>
    public bool ListChanged { set { TexturesListChanged?.Invoke(this, null); } }


    /// <summary>
    /// Initializes the specifics of the manager
    /// </summary>
    public override void Initialize()
    {
        // Searches the other managers
        FindManagers();

        // Textures data
        Textures = new List<DataTexture>();

        // Done
        Initialized = true;
    }


    /// <summary>
    /// Add a new datamodel texture 2D
    /// </summary>
    public DataTextureBitmap AddTextureBitmap(string sourceFilePath)
    {
        // Temporary bitmap texture just to set the file name
        DataTextureBitmap dataTextureBitmap = new DataTextureBitmap();
        dataTextureBitmap.Initialize();

        // Fills the details in the texture 
        dataTextureBitmap.GetSettingSourceFilePath().Value = sourceFilePath;
        dataTextureBitmap.GetSettingFileName().Value = Path.GetFileName(sourceFilePath);
        dataTextureBitmap.GetSettingName().Value = Path.GetFileNameWithoutExtension(sourceFilePath);

        // Copies the file to the project directory
        string destFilePath = Path.Combine(ManagerProject.ProjectDirectory, ManagerProject.ImportedTexturesSubfolderName);
        destFilePath = Path.Combine(destFilePath, dataTextureBitmap.GetFileName());

        // Checks if file already exists
        int loopCounter = 0;
        while (File.Exists(destFilePath))
        {
            loopCounter++;
            destFilePath = Path.Combine(
                ManagerProject.ProjectDirectory, ManagerProject.ImportedTexturesSubfolderName,
                Path.GetFileNameWithoutExtension(dataTextureBitmap.GetFileName()) + "-" + loopCounter.ToString("000") + Path.GetExtension(dataTextureBitmap.GetFileName())
                );
        }
        // The file name is the one it is copied under
        dataTextureBitmap.GetSettingFileName().Value = Path.GetFileName(destFilePath);

        // Tries to copy the file
        try
        {
            File.Copy(dataTextureBitmap.GetSourceFilePath(), destFilePath);
        }
        catch (Exception e)
        {
            ManagerUI.ModalBox("File error", "Failed to copy texture file\n" + e.ToString(), true);
            return null;
        }

        // Adds to the textures list
        Textures.Add(dataTextureBitmap);

        // Done
        return dataTextureBitmap;
    }

    /// <summary>
    /// Add a (texture created from an external source) data texture to the model
    /// </summary>
    /// <param name="dataTexture"></param>
    public void AddDataTexture(DataTexture dataTexture)
    {
        // Adds to textures list
        Textures.Add(dataTexture);
    }


    /// <summary>
    /// Add a new datamodel movie player
    /// </summary>
    public DataTextureMediaPlayer AddDataTextureMediaPlayer(Guid mediaPlayerId)
    {
        // Creates the new named texture
        DataTextureMediaPlayer newDataTextureMediaPlayer = new DataTextureMediaPlayer(mediaPlayerId);
        newDataTextureMediaPlayer.Initialize();

        // Fills the details 
        newDataTextureMediaPlayer.GetSettingName().Value = ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId).GetSettingName().Value;

        // Adds to the textures list
        Textures.Add(newDataTextureMediaPlayer);

        // Done
        return newDataTextureMediaPlayer;
    }


    /// <summary>
    /// Add a new datamodel input
    /// </summary>
    public DataTextureInput AddDataTextureInput(Guid inputId)
    {
        // Creates the new named texture
        DataTextureInput newDataTextureInput = new DataTextureInput(inputId);
        newDataTextureInput.Initialize();

        // Fills the details 
        newDataTextureInput.GetSettingName().Value = ManagerInputs.GetDataInput(inputId).GetSettingName().Value;

        // Adds to the textures list
        Textures.Add(newDataTextureInput);

        // Done
        return newDataTextureInput;
    }


    /// <summary>
    /// Add a new datamodel mixer out texture
    /// </summary>
    public DataTextureMixer AddDataTextureMixer(Guid mixerId)
    {
        // Creates the new named texture
        DataTextureMixer newDataTextureMixer = new DataTextureMixer(mixerId);
        newDataTextureMixer.Initialize();

        // Fills the details 
        newDataTextureMixer.GetSettingName().Value = ManagerMixers.GetDataMixer(mixerId).GetSettingName().Value;

        // Adds to the textures list
        Textures.Add(newDataTextureMixer);

        // Done
        return newDataTextureMixer;
    }


    /// <summary>
    /// Tries to add a new bitmap texture from the actual texture used 
    /// (a texture is already created from a bitmap texture)
    /// Returns null if failed
    /// </summary>
    public DataTextureBitmap CreateDataTextureBitmapFromTexture(Texture texture)
    {
        DataTextureBitmap dataTextureBitmap;
        // Checks if not null
        if (texture != null)
        {
            // Tries to find an already loaded texture
            dataTextureBitmap = Textures.Find(dataTexture => dataTexture.GetName() == texture.name) as DataTextureBitmap;

            // If not found already, creates it an adds it to the list
            if (dataTextureBitmap == null)
            {
                // Temporary bitmap texture just to set the file name
                dataTextureBitmap = new DataTextureBitmap();
                dataTextureBitmap.Initialize();

                // Fills the details 
                dataTextureBitmap.GetSettingName().Value = texture.name;

                // Generates a file name from the id
                dataTextureBitmap.GetSettingFileName().Value = dataTextureBitmap.Id.ToString() + ".png";

                // Finally sets the texture
                dataTextureBitmap.Texture = texture;

                // Saves the texture as a file in the project

                // Creates a file name for it
                string destFilePath = Path.Combine(Path.Combine(ManagerProject.ProjectDirectory, ManagerProject.ImportedTexturesSubfolderName), dataTextureBitmap.GetFileName());

                // Creates the texture 2D
                Texture2D texture2D = new Texture2D(texture.width, texture.height);

                // Copies the renderTexture to the texture2D using the GPU
                RenderTexture intermediateTex = new RenderTexture(texture.width, texture.height, 32);
                Graphics.Blit(texture, intermediateTex);
                RenderTexture.active = intermediateTex;
                texture2D.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
                texture2D.Apply();

                // Encodes it into a PNG
                byte[] pngData = ImageConversion.EncodeToPNG(texture2D);

                // and saves it
                File.WriteAllBytes(destFilePath, pngData);

                // Adds it to the drive textures list
                Textures.Add(dataTextureBitmap);
            }
        }
        else
        {
            dataTextureBitmap = new DataTextureBitmap();
            dataTextureBitmap.Id = Guid.Empty;
        }

        // Done
        return dataTextureBitmap;
    }


    /// <summary>
    /// Load all textures that are not loaded
    /// </summary>
    public void LoadTextures(AllTexturesLoadedCallBack allTexturesLoadedCallBack)
    {
        // Filters the textures that are not loaded yet only
        List<DataTexture> texturesNotLoaded = Textures.FindAll(dataItem => !dataItem.Loaded);

        // Sets each asset name in the progression
        List<string> assetNames = new List<string>();
        foreach (DataTexture dataTexture in texturesNotLoaded)
        {
            assetNames.Add(dataTexture.GetName());
        }
        ManagerUI.ProgressionBox.SetSubSteps("Textures", assetNames);

        // Laods each texture and updates the progression
        textureCounter = 0;
        foreach (DataTexture dataTexture in texturesNotLoaded)
        {
            textureCounter++;
            LoadTexture(dataTexture, delegate { textureCounter--; ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Textures", dataTexture.GetName(), 1f); });
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Textures", dataTexture.GetName());
        }

        // Waits for all textures to be loaded
        StartCoroutine(WaitAllTexturesLoaded(allTexturesLoadedCallBack));
    }


    /// <summary>
    /// Load the specified texture
    /// </summary>
    public void LoadTexture(DataTexture dataTexture, TextureLoadedCallBack textureLoadedCallBack)
    {
        // Avoids doing it twice
        if (dataTexture != null && !dataTexture.Loaded)
        {
            // Case of a file
            if (dataTexture.GetType() == typeof(DataTextureBitmap))
            {
                // Tries to load it from its file
                StartCoroutine(LoadTextureFromFile(dataTexture as DataTextureBitmap, textureLoadedCallBack));
            }
            // Other textures (from media players and inputs)
            else
            {
                // Creates a null texture for now
                dataTexture.Texture = new RenderTexture(
                    ManagerApplication.DataApplication.GetVideoStandard().Width,
                    ManagerApplication.DataApplication.GetVideoStandard().Height,
                    0,
                    RenderTextureFormat.ARGB32
                    );

                dataTexture.Loaded = true;

                // Callbacl
                textureLoadedCallBack();
            }

            // Alerts 
            TexturesListChanged?.Invoke(null, null);
        }
        else
        {
            textureLoadedCallBack(); // To assure callback is called
        }
    }

    /// <summary>
    /// Waits all the textures to be loaded
    /// </summary>
    IEnumerator WaitAllTexturesLoaded(AllTexturesLoadedCallBack allTexturesLoadedCallBack)
    {
        yield return new WaitUntil(() => textureCounter == 0);

        // Frees the UI locker
        allTexturesLoadedCallBack();
    }

    /// <summary>
    /// Loads a texture from a file
    /// </summary>
    IEnumerator LoadTextureFromFile(DataTextureBitmap dataTextureBitmap, TextureLoadedCallBack textureLoadedCallBack)
    {
        // Tries in the project first (case of already added texture)
        string fileFullPath = Path.Combine(ManagerProject.ProjectDirectory, ManagerProject.ImportedTexturesSubfolderName);
        fileFullPath = Path.Combine(fileFullPath, dataTextureBitmap.GetFileName());
        // Otherwise, searches in the workflow folder (case of loading the example startup)
        if (!File.Exists(fileFullPath))
        {
            fileFullPath = Path.Combine(ManagerApplication.ProjectTemplateCommonPicturesLocation, Path.GetFileName(dataTextureBitmap.GetFileName()));
        }

        if (File.Exists(fileFullPath))
        {
            // Creates a new texture from the media file
            UnityWebRequest unityWebRequest = UnityWebRequestTexture.GetTexture(fileFullPath);
            yield return unityWebRequest.SendWebRequest();

            if (unityWebRequest.result != UnityWebRequest.Result.Success)
            {
                ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Error while loading texture: " + unityWebRequest.error, true);
            }
            else
            {
                dataTextureBitmap.Texture = DownloadHandlerTexture.GetContent(unityWebRequest);
            }
        }
        else
        {
            ManagerUI.ModalBox("Texture error", "File not found", true);
        }

        // Callback
        textureLoadedCallBack();
    }

    /// <summary>
    /// Delete the specified texture
    /// </summary>
    public void DeleteTexture(Guid dataTextureId)
    {
        // Searches the texture
        DataTexture dataTexture = GetDataTexture(dataTextureId);
        if (dataTexture != null)
        {
            // And deletes it
            Textures.Remove(dataTexture);

            // Sends message
            TexturesListChanged?.Invoke(null, null);

            // And releases the memory
            Destroy(dataTexture.Texture);
        }
    }

    /// <summary>
    /// Delete all the textures
    /// </summary>
    public void DeleteTextures()
    {
        foreach (DataTexture dataTexture in Textures)
        {
            DestroyImmediate(dataTexture.Texture, true);
        }
        Textures.Clear();
    }

    /// <summary>
    /// Restore a texture (on undo/redo)
    /// </summary>
    public void RestoreTextureBitmap(DataTextureBitmap dataTextureBitmap)
    {
        // Adds to the model
        Textures.Add(dataTextureBitmap);

        // Loads from file
        LoadTexture(dataTextureBitmap,
            delegate
            {
                TexturesListChanged?.Invoke(dataTextureBitmap, null);
            }
            );
    }


    /// <summary>
    /// Returns the DataTexture from the specified Id
    /// Null if not found
    /// </summary>
    public DataTexture GetDataTexture(Guid dataTextureId)
    {
        return Textures.Find(dataTexture => dataTexture.Id == dataTextureId);
    }

    /// <summary>
    /// Returns the DataTexture from the specified source Id
    /// Null if not found
    /// </summary>
    public DataTexture GetDataTextureSource(Guid sourceId)
    {
        return Textures.Find(dataTexture => dataTexture.SourceId == sourceId);
    }


    /// <summary>
    /// Returns the DataTexture Id for the specified 
    /// Guid.empty if not found
    /// </summary>
    public Guid GetDataTextureId(Texture texture)
    {
        Guid dataTextureId = Guid.Empty;
        if (texture != null)
        {
            if (Textures?.Count > 0)
            {
                dataTextureId = Textures.Find(dataTexture => dataTexture.Texture == texture)?.Id ?? Guid.Empty;
            }
        }

        // Done
        return dataTextureId;
    }


    /// <summary>
    /// Returns a bitmap texture list
    /// </summary>
    public List<DataTexture> GetBitmapTextures()
    {
        if (Textures.Count > 0)
        {
            return Textures.FindAll(texture => texture.GetType() == typeof(DataTextureBitmap));
        }
        else
        {
            return new List<DataTexture>();
        }

    }


    /// <summary>
    /// Returns a file bitmap texture from the specified file name
    /// </summary>
    public DataTextureBitmap GetBitmapTexture(string filename)
    {
        if (Textures.Count > 0)
        {
            return GetBitmapTextures().Find(dataTexture => (dataTexture as DataTextureBitmap).GetFileName() == filename) as DataTextureBitmap;
        }
        else
        {
            return null;
        }
    }
}
