/*
 * Lets the user configure a robot actor through UI buttons and stores that configuration as XML in
 * the project's Data folder. Start resolves the file path, wires each button to a method on the
 * robot's menubody or menuanimations component, and starts a coroutine that loads the saved file
 * one second later. LoadData turns the saved flags back into part visibility and copies the saved
 * indices into menubody and menuanimations. SaveData reads the same state back out and overwrites
 * the file. The joypad toggle switches the ThirdPersonController on this object, and every load
 * finishes by turning that toggle off.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using TMPro;
using UI.Dialogs;
using UnityEngine.UI;
using UnityEngine;
using StarterAssets;
using Unity.Mathematics;
using Object = UnityEngine.Object;
using TalteTix;

/// <summary>
/// Flat snapshot of one robot that XmlSerializer writes and reads as a whole; each public field
/// becomes an XML element, so a field missing from an older file loads as false or 0.
/// </summary>
[System.Serializable]
public class ActorDataR
{
	/// <summary>
	/// One visibility flag per part object of ActorCreatorR, taken from activeSelf on save and
	/// passed to SetActive on load; each suffix matches the GameObject field of the same name.
	/// </summary>
	public bool _ARMS_AActive;
	public bool _ARMS_BActive;
	public bool _ARMS_HActive;
	public bool _ARMS_LActive;
	public bool _ARMS_SActive;
	public bool _ARMS_WActive;

	public bool _BODY_AActive;
	public bool _BODY_BActive;
	public bool _BODY_HActive;
	public bool _BODY_LActive;
	public bool _BODY_SActive;
	public bool _BODY_WActive;

	public bool _FACE_AActive;
	public bool _FACE_BActive;
	public bool _FACE_HActive;
	public bool _FACE_LActive;
	public bool _FACE_SActive;
	public bool _FACE_WActive;

	public bool _HEAD_AActive;
	public bool _HEAD_BActive;
	public bool _HEAD_HActive;
	public bool _HEAD_LActive;
	public bool _HEAD_SActive;
	public bool _HEAD_WActive;

	public bool _LEGS_AActive;
	public bool _LEGS_BActive;
	public bool _LEGS_HActive;
	public bool _LEGS_LActive;
	public bool _LEGS_SActive;
	public bool _LEGS_WActive;

	/// <summary>
	/// Selection values copied to and from the robot's menubody fields, except _WaponIndex, which
	/// goes to menuanimations.
	/// </summary>
	public int _HeadIndex;
	public int _ArmsIndex;
	public int _BodyIndex;
	
	public bool _FaceIndex;
	public int _LegsIndex;

	public int _WingsIndex;
	public int _MaterialIndex;
	public int _WaponIndex;
}


/// <summary>
/// Editor panel for a single robot, whose part visibility and menubody or menuanimations values
/// round-trip through ActorDataR.
/// </summary>
public class ActorCreatorR : MonoBehaviour
{
	public uDialog actorDialog_R;

	public GameObject Robot;

	public menubody _menubody;
	public menuanimations _menuanimation;
	public Button Save_R;

	public Button RandomButton_R;
    
	public Button Head;
	public Button Arms;
	public Button Body;
	public Button Face;
	public Button Legs;
	
	public Button Wings;
	public Button Material;
	public Button Wapon;
	public Toggle Joypad_R;
	

	/// <summary>
	/// Part objects saved and restored one to one with the ActorDataR flags; all thirty must be
	/// assigned, or save and load throw at the first unassigned one.
	/// </summary>
	public GameObject ARMS_A;
	public GameObject ARMS_B;
	public GameObject ARMS_H;
	public GameObject ARMS_L;
	public GameObject ARMS_S;
	public GameObject ARMS_W;

	public GameObject BODY_A;
	public GameObject BODY_B;
	public GameObject BODY_H;
	public GameObject BODY_L;
	public GameObject BODY_S;
	public GameObject BODY_W;

	public GameObject FACE_A;
	public GameObject FACE_B;
	public GameObject FACE_H;
	public GameObject FACE_L;
	public GameObject FACE_S;
	public GameObject FACE_W;

	public GameObject HEAD_A;
	public GameObject HEAD_B;
	public GameObject HEAD_H;
	public GameObject HEAD_L;
	public GameObject HEAD_S;
	public GameObject HEAD_W;

	public GameObject LEGS_A;
	public GameObject LEGS_B;
	public GameObject LEGS_H;
	public GameObject LEGS_L;
	public GameObject LEGS_S;
	public GameObject LEGS_W;
	
	/// <summary>
	/// Rebuilt from the System object's ProjectDirectory plus /Data in both Start and SaveData.
	/// </summary>
	public string FloderPath;
	/// <summary>
	/// Set in code only when Robot is named ActorRobot; for any other name it keeps its Inspector
	/// value.
	/// </summary>
	public string fileName;

	// Start is called before the first frame update
	void Start()
	{
		// Needs a scene object named System that carries ManagerApplication; without it Find
		// returns null and the next line throws.
		GameObject myr_R = UnityEngine.GameObject.Find("System");
		FloderPath = myr_R.GetComponent<ManagerApplication>().DataApplication.ProjectDirectory + "/Data";

		if (Robot.name == "ActorRobot")
		{
			fileName = "ActorRobot.xml";
		}

		// Loading runs in a coroutine, so it happens one second later, after the listeners below
		// are registered.
		StartCoroutine(loadsettings());

		RandomButton_R.onClick.AddListener(() =>
		{
			Robot.GetComponent<menubody>().randomize();
		});
		

		Save_R.onClick.AddListener(() =>
		{
			
			SaveData();
			
		});
		
		// Each part button calls its menubody method on Robot at click time, fetching the
		// component again on every click.
		Head.onClick.AddListener(() =>
		{
			Robot.GetComponent<menubody>().increasehead();			
		});
		
		Arms.onClick.AddListener(() => {
			Robot.GetComponent<menubody>().increasearms();
		});
		
		Body.onClick.AddListener(() =>
		{
			Robot.GetComponent<menubody>().increasebody();			
		});
		
		Face.onClick.AddListener(() =>
		{
			Robot.GetComponent<menubody>().headmaterial();			
		});
		
		Legs.onClick.AddListener(() =>
		{
			Robot.GetComponent<menubody>().increaselegs();			
		});
		Wings.onClick.AddListener(() =>
		{
			Robot.GetComponent<menubody>().wingsonoff();
			
		});
		
		Material.onClick.AddListener(() =>
		{
			Robot.GetComponent<menubody>().basetexture();
			
		});
		
		Wapon.onClick.AddListener(() =>
		{
			Robot.GetComponent<menuanimations>().increaseweapon();
			
		});
		
		// LoadData sets isOn to false, which fires this listener when the value actually changes.
		Joypad_R.onValueChanged.AddListener((value) =>
		{
			_joypad(value);
		});
	}


	IEnumerator loadsettings()
	{
		// WaitForSeconds counts scaled time, so while Time.timeScale is 0 the load does not run.
		yield return new WaitForSeconds(1f);
		LoadData();
	}
	void _joypad(bool value)
	{
		// Affects the ThirdPersonController on this panel's own GameObject, not on Robot.
		GetComponent<ThirdPersonController>().enabled=value;
	}
	
	private void LoadData()
    {
        string filePath = Path.Combine(FloderPath, fileName);
        
        // With no saved file the robot keeps its scene state, and only the toggle reset at the end
        // runs.
        if (File.Exists(filePath))
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ActorDataR));
            // DTD processing is prohibited and no resolver is set, so a file containing a DTD
            // makes the reader throw and no external resources are fetched.
            XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
            using (XmlReader xmlReader = XmlReader.Create(fileStream, readerSettings))
            {
                ActorDataR data = (ActorDataR)serializer.Deserialize(xmlReader);
                // Flags are applied group by group in the same order SaveData captures them.
                ARMS_A.SetActive(data._ARMS_AActive);
                ARMS_B.SetActive(data._ARMS_BActive);
                ARMS_H.SetActive(data._ARMS_HActive);
                ARMS_L.SetActive(data._ARMS_LActive);
                ARMS_S.SetActive(data._ARMS_SActive);
                ARMS_W.SetActive(data._ARMS_WActive);
                
                BODY_A.SetActive(data._BODY_AActive);
                BODY_B.SetActive(data._BODY_BActive);
                BODY_H.SetActive(data._BODY_HActive);
                BODY_L.SetActive(data._BODY_LActive);
                BODY_S.SetActive(data._BODY_SActive);
                BODY_W.SetActive(data._BODY_WActive);

                FACE_A.SetActive(data._FACE_AActive);
                FACE_B.SetActive(data._FACE_BActive);
                FACE_H.SetActive(data._FACE_HActive);
                FACE_L.SetActive(data._FACE_LActive);
                FACE_S.SetActive(data._FACE_SActive);
                FACE_W.SetActive(data._FACE_WActive);

                HEAD_A.SetActive(data._HEAD_AActive);
                HEAD_B.SetActive(data._HEAD_BActive);
                HEAD_H.SetActive(data._HEAD_HActive);
                HEAD_L.SetActive(data._HEAD_LActive);
                HEAD_S.SetActive(data._HEAD_SActive);
                HEAD_W.SetActive(data._HEAD_WActive);

                LEGS_A.SetActive(data._LEGS_AActive);
                LEGS_B.SetActive(data._LEGS_BActive);
                LEGS_H.SetActive(data._LEGS_HActive);
                LEGS_L.SetActive(data._LEGS_LActive);
                LEGS_S.SetActive(data._LEGS_SActive);
                LEGS_W.SetActive(data._LEGS_WActive);
                // Indices go straight into menubody fields without range checks.
                Robot.GetComponent<menubody>().head = data._HeadIndex;
                Robot.GetComponent<menubody>().arms = data._ArmsIndex;
                Robot.GetComponent<menubody>().body = data._BodyIndex;
                Robot.GetComponent<menubody>().face = data._FaceIndex;
                Robot.GetComponent<menubody>().legs = data._LegsIndex;
                Robot.GetComponent<menubody>().wings = data._WingsIndex;
                Robot.GetComponent<menubody>().basematindx = data._MaterialIndex;
                // The saved arms index selects a Garms entry, so it must be within Garms' range;
                // for example, a saved 3 needs at least four entries or this line throws.
                Robot.GetComponent<menubody>().Garms[data._ArmsIndex].SetActive(true);
                
				// wingsonoff is called only for a saved value above zero, so a saved 0 skips the
				// call.
				if (data._WingsIndex>0) {
					Robot.GetComponent<menubody>().wingsonoff();	
				}
				
				// The weapon value is stored on the field and then passed to setweapon with the
				// same number.
				Robot.GetComponent<menuanimations>().weapon = data._WaponIndex;
				Robot.GetComponent<menuanimations>().setweapon(data._WaponIndex);
            }
        }
        // Runs whether or not a file was loaded, so the toggle is off after every delayed load.
        Joypad_R.isOn = false;
	}

	private void SaveData()
	{
		// Same path resolution as Start, repeated so each save uses the current project directory.
		GameObject myr_R = UnityEngine.GameObject.Find("System");
		FloderPath = myr_R.GetComponent<ManagerApplication>().DataApplication.ProjectDirectory + "/Data";

		if (Robot.name == "ActorRobot")
		{
			fileName = "ActorRobot.xml";
		}

		// A fresh object filled entirely from live state, so nothing from the loaded file carries
		// over.
		ActorDataR data = new ActorDataR();
		
		data._ARMS_AActive = ARMS_A.activeSelf;
		data._ARMS_BActive = ARMS_B.activeSelf;
		data._ARMS_HActive = ARMS_H.activeSelf;
		data._ARMS_LActive = ARMS_L.activeSelf;
		data._ARMS_SActive = ARMS_S.activeSelf;
		data._ARMS_WActive = ARMS_W.activeSelf;
		
		data._BODY_AActive = BODY_A.activeSelf;
		data._BODY_BActive = BODY_B.activeSelf;
		data._BODY_HActive = BODY_H.activeSelf;
		data._BODY_LActive = BODY_L.activeSelf;
		data._BODY_SActive = BODY_S.activeSelf;
		data._BODY_WActive = BODY_W.activeSelf;
		
		data._FACE_AActive = FACE_A.activeSelf;
		data._FACE_BActive = FACE_B.activeSelf;
		data._FACE_HActive = FACE_H.activeSelf;
		data._FACE_LActive = FACE_L.activeSelf;
		data._FACE_SActive = FACE_S.activeSelf;
		data._FACE_WActive = FACE_W.activeSelf;
		
		data._HEAD_AActive = HEAD_A.activeSelf;
		data._HEAD_BActive = HEAD_B.activeSelf;
		data._HEAD_HActive = HEAD_H.activeSelf;
		data._HEAD_LActive = HEAD_L.activeSelf;
		data._HEAD_SActive = HEAD_S.activeSelf;
		data._HEAD_WActive = HEAD_W.activeSelf;

		data._LEGS_AActive = LEGS_A.activeSelf;
		data._LEGS_BActive = LEGS_B.activeSelf;
		data._LEGS_HActive = LEGS_H.activeSelf;
		data._LEGS_LActive = LEGS_L.activeSelf;
		data._LEGS_SActive = LEGS_S.activeSelf;
		data._LEGS_WActive = LEGS_W.activeSelf;
		
		// Mirrors the assignments in LoadData; the Garms entries are not saved directly.
		data._HeadIndex = Robot.GetComponent<menubody>().head;
		data._ArmsIndex = Robot.GetComponent<menubody>().arms;
		data._BodyIndex = Robot.GetComponent<menubody>().body;
		data._FaceIndex = Robot.GetComponent<menubody>().face;
		data._LegsIndex = Robot.GetComponent<menubody>().legs;
		data._WingsIndex = Robot.GetComponent<menubody>().wings;
		data._MaterialIndex = Robot.GetComponent<menubody>().basematindx;
		data._WaponIndex = Robot.GetComponent<menuanimations>().weapon;

        string filePath = Path.Combine(FloderPath, fileName);
        XmlSerializer serializer = new XmlSerializer(typeof(ActorDataR));
        // FileMode.Create truncates an existing file, and the Data folder must already exist or
        // the stream throws.
        using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
        {
            serializer.Serialize(fileStream, data);
        }
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	void OnApplicationQuit()
	{
	}
}
