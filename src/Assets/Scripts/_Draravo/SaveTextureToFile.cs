/*
 * Saves this object's material texture as a JPG in the current project's imported-textures folder
 * and applies it back to the object through editor commands. SaveTexture encodes the renderer
 * material's main texture, writes it under a timestamped name, and issues an AddTexture command.
 * It then finds the texture record whose source path equals the written file and issues a
 * SetMaterialProperty command that sets _UnlitColorMap on the owning mesh object's first material
 * to that record's id. Start restores the API key field from PlayerPrefs, and F12 shows or hides
 * the generator canvas.
 */
using System.IO;
using TMPro;
using UnityEngine;
using TalteTix;

public class SaveTextureToFile : Manager
{
    public string folderPath = "c:/TalteTix_360VR_AI";
    public string fileName = "Panoramic_";
    public Material material;
    public string filePath;
    public string fileNamePrefix = "Ai_Vr360";
    public TMP_InputField api_Key;
    public string customString;

    public TMP_InputField seedValue;
    public TMP_InputField negative;
    public GameObject aicanvas;
    public bool uiActive = false;

    public TMP_InputField PathInputField;

   

    private Transform content;
    private TextureSelector textureSelector;
    private ParameterEditorMap parameterEditorMap;
    private ManagerApplication ManagerApplication;

    void Start()
    {
        // These assignments replace any values set in the Inspector for these two fields.
        folderPath = "c:/TalteTix_360VR_AI";
        fileNamePrefix = "Ai_Vr360";

        
        // customString is the PlayerPrefs key for the stored API key.
        if (PlayerPrefs.HasKey(customString))
        {
            api_Key.text = PlayerPrefs.GetString(customString);
            // Calling ApiUpdate here writes the value just read back under the same key.
            ApiUpdate();
        }
    }

    public void ApiUpdate()
    {
        // PlayerPrefs.Save writes the stored values to disk right away instead of waiting for the
        // application to quit.
        PlayerPrefs.SetString(customString, api_Key.text);
        PlayerPrefs.Save();
    }

    public void UpdateSeed() { 
    }

    public void UpdateNegative()
    {
    }

    public void PathdUpdate()
    {
        // SaveTexture overwrites folderPath with the project's imported-textures folder, so this
        // value is replaced before any file is written.
        folderPath = PathInputField.text;
    }

    public void SaveTexture()
    {
        ManagerProject managerProject = FindObjectOfType<ManagerProject>();
        if (managerProject != null)
        {
            
            string importedTexturesFolderPath = Path.Combine(managerProject.ProjectDirectory, ManagerProject.ImportedTexturesSubfolderName);

            folderPath = importedTexturesFolderPath; 


            // Reading Renderer.material gives this renderer its own material instance.
            material = GetComponent<Renderer>().material;
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(folderPath);

            // The as cast yields null when the main texture is not a Texture2D, for example a
            // RenderTexture, which leads to the "No texture source" branch.
            Texture2D textureToSave = (material.mainTexture as Texture2D);

            if (textureToSave != null)
            {
                byte[] bytes = textureToSave.EncodeToJPG();

                // The stamp uses a 12-hour clock with an AM/PM marker and has a resolution of one
                // second; the final name has the form
                // Ai_Vr360text-<date>_<hh-mm-ss>-<AM|PM>.bin_.jpg.
                string d = string.Format("text-{0:yyyy-MM-dd_hh-mm-ss-tt}.bin_", System.DateTime.Now);
                string fileName = fileNamePrefix + d + ".jpg";
                filePath = Path.Combine(folderPath, fileName);

                File.WriteAllBytes(filePath, bytes);

                ManagerCommands managerCommands = FindObjectOfType<ManagerCommands>();
                managerCommands.AddCommand(new ManagerCommands.AddTexture(filePath));

                // The texture record is found by comparing its source path with filePath, so the
                // lookup relies on AddTexture having created that record by the time this runs.
                DataTextureBitmap datatextureAdded = FindObjectOfType<ManagerTextures>().GetBitmapTextures().Find(dataTexture => (dataTexture as DataTextureBitmap).GetSourceFilePath() == filePath) as DataTextureBitmap;
                if (datatextureAdded != null)
                {
                    TalteTixLibraryObject parent = GetComponent<TalteTixLibraryObject>();
                    if (parent != null)
                    {
                        System.Guid parentObjectId = parent.ObjectId;
                        DataObjectMesh dataObjectMesh = FindObjectOfType<ManagerObjects>().GetDataObject(parentObjectId) as DataObjectMesh;

                        if (dataObjectMesh != null)
                        {
                            if(dataObjectMesh.MaterialIds.Count > 0)
                            {
                                // Only the first material slot of the mesh object receives the new
                                // texture.
                                System.Guid materialId = dataObjectMesh.MaterialIds[0];

                                // The parameter names the shader's color-map property, and its
                                // value is the new texture record's id rather than the texture
                                // object itself.
                                DataParameterMap dataParameter = new DataParameterMap
                                {
                                    Name = "_UnlitColorMap",
                                    Value = datatextureAdded.Id
                                };
                                managerCommands.AddCommand(new ManagerCommands.SetMaterialProperty(materialId, dataParameter));
                            }
                            else
                            {
                                Debug.Log("No material on object");
                            }
                           
                        }
                        else
                        {
                            Debug.Log("DataObject not found");
                        }
                    }
                    else
                    {
                        Debug.Log("Script TalteTixLibraryObject not found");
                    }
                }
                else
                {
                    Debug.Log("Datatexture not found");
                }
            }
            else
            {
                Debug.Log("No texture source");
            }

        }
        else
        {
            Debug.Log("Manager project not found");
        }
        
    }

    
    public void Update()
    {
        // GetKeyDown is true only in the frame the key goes down, so holding F12 toggles the
        // canvas once.
        if (Input.GetKeyDown(KeyCode.F12))
        {
            Show360GenWindow();
        }
    }

    public void Show360GenWindow()
    {
        // uiActive keeps track of whether the canvas is shown, and each call flips it and applies
        // the new state.
        uiActive = !uiActive;
        aicanvas.SetActive(uiActive);
    }

    
}
