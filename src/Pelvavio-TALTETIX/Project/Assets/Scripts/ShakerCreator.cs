/*
 * Saves the camera sway settings of a ShoulderCameraMovement as XML and lets two text fields edit
 * them. Start builds the data folder path from ManagerApplication's project directory, loads the
 * saved file one second later, and wires up the fields and the Save button. The file is written
 * again when Save is clicked and when the application quits.
 */
using TalteTix;
using System.Collections;
using System.IO;
using System.Xml;
using UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using TMPro;

/// <summary>
/// Serialized to XML as it stands, with Amount and Speed holding the sway amount and sway speed.
/// </summary>
[System.Serializable]
public class ShakerData
{
    public float Amount;
    public float Speed;
}
public class ShakerCreator : MonoBehaviour
{
    public uDialog actorDialog;
    public GameObject Shaker;
    public ShoulderCameraMovement _shoulderCameraMovement;
    public string FloderPath;
    public string fileName;
    public Button Save;
    public TMP_InputField amount;
    public TMP_InputField speed;
    // Start is called before the first frame update
    void Start()
    {
        GameObject _systemObject = GameObject.Find("System");
        FloderPath = _systemObject.GetComponent<ManagerApplication>().DataApplication.ProjectDirectory + "/Data";
        StartCoroutine(loadsettings());

        Save.onClick.AddListener(() => { SaveData(); });
        amount.onEndEdit.AddListener((string Text) => { SetAmount(amount.text); });
        speed.onEndEdit.AddListener((string Text) => { SetSpeed(speed.text); });
    }
    /// <summary>
    /// Because loading waits one second, any value typed into the fields in that first second is
    /// overwritten by the saved values.
    /// </summary>
    IEnumerator loadsettings()
    {
        yield return new WaitForSeconds(1);
        LoadData();
    }

    /// <summary>
    /// float.Parse uses the current culture and throws on text that is not a number, in which case
    /// the sway value is left unchanged.
    /// </summary>
    private void SetSpeed(string value)
    {

        _shoulderCameraMovement.swaySpeed = float.Parse(value);
    }

    private void SetAmount(string value)
    {
        _shoulderCameraMovement.swayAmount = float.Parse(value);
    }


    /// <summary>
    /// A missing file leaves the component's own defaults. The reader prohibits DTDs and has no
    /// resolver, so no external entities are loaded.
    /// </summary>
    private void LoadData()
    {
        //read 
        string filePath = Path.Combine(FloderPath, fileName);
        if (System.IO.File.Exists(filePath))
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ShakerData));
            using (FileStream stream = new FileStream(filePath, FileMode.Open))
            using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                ShakerData data = serializer.Deserialize(reader) as ShakerData;
                _shoulderCameraMovement.swayAmount = data.Amount;
                _shoulderCameraMovement.swaySpeed = data.Speed;

                speed.text = data.Speed.ToString();
                amount.text = data.Amount.ToString();
            }
        }
    }


    /// <summary>
    /// Builds the folder path again instead of relying on Start, and FileMode.Create overwrites any
    /// earlier file.
    /// </summary>
    private void SaveData()
    {
        GameObject _systemObject = GameObject.Find("System");
        FloderPath = _systemObject.GetComponent<ManagerApplication>().DataApplication.ProjectDirectory + "/Data";
        ShakerData data = new ShakerData();
        data.Amount = _shoulderCameraMovement.swayAmount;
        data.Speed = _shoulderCameraMovement.swaySpeed;
        string filePath = Path.Combine(FloderPath, fileName);
        //write
        XmlSerializer serializer = new XmlSerializer(typeof(ShakerData));
        using (FileStream stream = new FileStream(filePath, FileMode.Create))
        {
            serializer.Serialize(stream, data);
        }
    }


    // Update is called once per frame
    void Update()
    {

    }
    private void OnApplicationQuit()
    {
        SaveData();
    }


}
