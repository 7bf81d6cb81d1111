/*
 * Edits, saves and restores the look of one character in a Unity scene. Start builds a Data folder
 * path from the System object's project directory and picks an XML file name from the character's
 * name. It then wires every button and toggle to a TPFemalePrefabMaker and starts a coroutine that
 * resets the character and, two seconds later, applies the saved XML. SaveData records each part
 * GameObject's active flag, plus material indices found by matching renderer material names
 * against the prefab maker's material arrays, and serializes an ActorData to that file; it runs
 * from the Save button and on application quit. LoadData reverses this: it restores the active
 * flags first, then uses those flags to decide which parts get their saved mesh and color indices
 * pushed back through the prefab maker.
 */
using System.Collections;
using UnityEngine;
using ToonPeople;
using UnityEngine.UI;
using System.Xml.Serialization;
using System.IO;
using UI.Dialogs;

/// <summary>
/// Needs a TPFemalePrefabMaker on this same GameObject, because LoadData and SaveData call
/// GetComponent on this object. The joypad toggle also needs a StarterAssets.ThirdPersonController
/// here. Button handlers instead use the prefab maker on TPFemaleA, so clicks and load/save reach
/// the same state only when both lookups return the same component.
/// </summary>
public class ActorCreator : MonoBehaviour
{
    public uDialog actorDialog;
    /// <summary>
    /// Character root. Its name chooses which XML file is read and written, and its
    /// TPFemalePrefabMaker receives every button click wired in Start.
    /// </summary>
    public GameObject TPFemaleA;
    /// <summary>
    /// Wired in Start to SaveData, which overwrites the XML file with the current look.
    /// </summary>
    public Button Save;
    /// <summary>
    /// Calls Randomize on TPFemaleA's prefab maker. Nothing is written until Save is pressed or the
    /// application quits.
    /// </summary>
    public Button RandomButton;
    /// <summary>
    /// The mesh buttons (hat, hair, jacket, chest, tie, legs, feet) call the prefab maker's
    /// parameterless Next method for their category. The matching mat buttons, plus skin, eyes and
    /// glassMat, call the color variant with argument 1.
    /// </summary>
    public Button hat;
    public Button hatmat;
    public Button hair;
    public Button hairmat;
    public Button skin;
    public Button eyes;
    public Button glassMat;
    public Button jacket;
    public Button jacketmat;
    public Button chest;
    public Button chestmat;
    public Button tie;
    public Button tiemat;
    public Button legs;
    public Button legsmat;
    public Button feet;
    public Button feetmat;
    /// <summary>
    /// Routed through _glasses to GlassesOn or GlassesOff. LoadData sets isOn from the file, which
    /// fires this handler when the value changes.
    /// </summary>
    public Toggle glasses;
    /// <summary>
    /// Calls Nude on TPFemaleA's prefab maker. loadsettings also calls it before the saved state is
    /// applied.
    /// </summary>
    public Button nude;
    /// <summary>
    /// Routed through _elder to ElderOn or ElderOff. It is restored from _ElderActive in LoadData.
    /// </summary>
    public Toggle elder;
    /// <summary>
    /// Enables or disables the ThirdPersonController on this object. LoadData always sets it to off
    /// at the end.
    /// </summary>
    public Toggle joypad;
    /// <summary>
    /// From here down to TPFTshirtS, each part GameObject is saved as its activeSelf flag and
    /// restored with SetActive. An unassigned inspector slot makes SaveData or LoadData throw at
    /// the line that touches it, which aborts the rest of that save or load.
    /// </summary>
    public GameObject CHEST;
    public GameObject FEET;
    public GameObject HEAD;
    /// <summary>
    /// Saved and restored only as an active flag; no material index is read from it.
    /// </summary>
    public GameObject HEADsimple;
    public GameObject LEGS;
    /// <summary>
    /// Its first material decides _glasseIndex on save. Its own active flag is saved but then
    /// replaced by the prefab maker's glassesactive value.
    /// </summary>
    public GameObject Glasses;
    public GameObject TPFBowtie;
    /// <summary>
    /// DressL and DressS are not in LoadData's unconditional SetActive list. They are only switched
    /// on inside their branch when the saved flag is true, and are never switched off by a load.
    /// </summary>
    public GameObject TPFDressL;
    public GameObject TPFDressS;
    public GameObject TPFFeetA;
    public GameObject TPFFeetB;
    public GameObject TPFFeetC;
    public GameObject TPFHairA;
    public GameObject TPFHairB;
    public GameObject TPFHairC;
    public GameObject TPFHairD;
    public GameObject TPFHairE;
    public GameObject TPFHairF;
    public GameObject TPFHairG;
    public GameObject TPFHatA;
    public GameObject TPFHatB;
    public GameObject TPFHatC;
    public GameObject TPFLeggins;
    public GameObject TPFLegsL;
    public GameObject TPFLegsS;
    public GameObject TPFShirtAL;
    public GameObject TPFShirtBL;
    public GameObject TPFShirtAS;
    public GameObject TPFShirtBS;
    public GameObject TPFSkirt;
    /// <summary>
    /// Suit and Sweater, like the dresses, are only ever switched on by LoadData, inside the jacket
    /// branches, and are never switched off there.
    /// </summary>
    public GameObject TPFSuit;
    public GameObject TPFSweater;
    /// <summary>
    /// TieL and TieS are switched on only inside the tie section of LoadData, which is skipped
    /// entirely when _tieactivecolor is false.
    /// </summary>
    public GameObject TPFTieL;
    public GameObject TPFTieS;
    /// <summary>
    /// TshirtB is saved but, unlike TshirtL and TshirtS, is restored only inside its chest branch.
    /// </summary>
    public GameObject TPFTshirtB;
    public GameObject TPFTshirtL;
    public GameObject TPFTshirtS;
    /// <summary>
    /// These index fields are written by LoadData as it copies values out of the file. SaveData
    /// does not read them; it takes indices from the prefab maker and from renderer material names.
    /// </summary>
    public int hatcolorIndex;
    public int hatIndex;
    public int skincolorIndex;
    public int haircolorIndex;
    public int hairIndex;
    public int glasseIndex;
    public int eyescolorIndex;
    public int chestcolorIndex;
    public int chestIndex;
    public int jacketcolorIndex;
    public int legscolorIndex;
    public int legsindex;
    public int feetcolorIndex;
    public int feetIndex;
    public int tiecolorIndex;
    public int tieIndex;
    /// <summary>
    /// Recomputed in both Start and SaveData as ProjectDirectory + "/Data". For example, a
    /// ProjectDirectory of P gives P/Data.
    /// </summary>
    public string FloderPath;
    /// <summary>
    /// Set only for the four known actor names. Any other character name leaves whatever value the
    /// inspector gave this field.
    /// </summary>
    public string fileName;

    void Start()
    {
        // Requires a scene object named System that carries TalteTix.ManagerApplication. If there
        // is none, Find returns null and the next line throws before any listeners are wired.
        GameObject myObject = GameObject.Find("System");
        // Same path rule as SaveData, so load and save target the same folder unless the project
        // directory changes in between.
        FloderPath = myObject.GetComponent<TalteTix.ManagerApplication>().DataApplication.ProjectDirectory + "/" + "Data";
        // The name checks are independent ifs, not else-ifs. Only one can match, because the name
        // is a single string.
        if (TPFemaleA.name == "Actor2")
        {
            fileName = "Actor2.xml";
        }
        if (TPFemaleA.name == "Actor3")
        {
            fileName = "Actor3.xml";
        }
        if (TPFemaleA.name == "Actor12")
        {
            fileName = "Actor12.xml";
        }
        if (TPFemaleA.name == "Actor13")
        {
            fileName = "Actor13.xml";
        }
        // Caricamento dati
        StartCoroutine(loadsettings());
        // Togle MatPrefabMaker con Button Random in ANTEPRIMA
        RandomButton.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Randomize(); });
        // SalvataggioXML Save
        Save.onClick.AddListener(() => { SaveData();});

        //Cambio Mesh + Mat
        hat.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nexthat(); });
        // Passes 1 to the color step, whereas the load path first sets IndexValue and passes 6.
        hatmat.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nexthatcolor(1); });
        // Steps the hair mesh on TPFemaleA's prefab maker. Hair color is a separate button.
        hair.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nexthair(); });
        hairmat.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nexthaircolor(1); });
        // Skin has only a color control; SaveData recovers its index from HEAD's first material.
        skin.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nextskincolor(1); });
        // Eye color is saved from HEAD's second material slot.
        eyes.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nexteyescolor(1); });
        // The lambda ignores its bool argument and rereads glasses.isOn, which holds the same
        // value when the event fires.
        glasses.onValueChanged.AddListener((value) =>
        {
            _glasses(glasses.isOn);
        });

        // Cycles the glasses material with step argument 1. The glasses on/off state is handled by
        // the toggle above.
        glassMat.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nextglasses(1); });
        // One button covers both jacket meshes; on load, the jacket field is set to 0 for Suit and
        // 1 for Sweater.
        jacket.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nextjacket(); });
        jacketmat.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nextjacketcolor(1); });
        // Chest covers dresses, shirts, t-shirts and the base CHEST mesh; all of them share
        // chestIndex and chestcolorIndex in the file.
        chest.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nextchest(); });
        chestmat.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nextchestcolor(1); });
        // Tie covers TieL, TieS and Bowtie, which share one tie index and one tie color index.
        tie.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nexttie(); });
        tiemat.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nexttiecolor(1); });
        // Legs covers LEGS, leggins, LegsL, LegsS and skirt in the saved data.
        legs.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nextlegs(); });
        legsmat.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nextlegscolor(1); });
        // Feet covers FeetA, FeetB and FeetC, which share feetIndex and feetcolorIndex.
        feet.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nextfeet(); });
        feetmat.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nextfeetcolor(1); });
        // Strips clothing through the prefab maker; loadsettings makes the same call before
        // loading.
        nude.onClick.AddListener(() => { TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nude(); });
        // Like the glasses toggle, this rereads isOn and hands it to _elder.
        elder.onValueChanged.AddListener((value) =>
        {
            _elder(elder.isOn);
        });

        // Setting joypad.isOn to false at the end of LoadData reaches _joypad through this
        // listener, but only if the toggle was on.
        joypad.onValueChanged.AddListener((value) =>
        {
            _joypad(joypad.isOn);
        });

    }
    /// <summary>
    /// Caricamento Dati
    /// </summary>
    private IEnumerator loadsettings()
    {
        // StartCoroutine runs the coroutine body up to its first yield immediately. So Getready,
        // ResetSkin and Nude execute inside Start, before the button and toggle listeners below it
        // are added.
        TPFemaleA.GetComponent<TPFemalePrefabMaker>().Getready();
        TPFemaleA.GetComponent<TPFemalePrefabMaker>().ResetSkin();
        TPFemaleA.GetComponent<TPFemalePrefabMaker>().Nude();
        // WaitForSeconds uses scaled time, so a Time.timeScale of 0 holds off LoadData
        // indefinitely. By the time LoadData runs, the listeners exist, so setting toggle values
        // during the load fires their handlers.
        yield return new WaitForSeconds(2);
        // Applies the XML on top of the reset, nude character set up by the three calls above.
        LoadData();
    }
    void _joypad(bool value)
    {
        // Looked up on this GameObject, not on TPFemaleA. If no ThirdPersonController is present,
        // GetComponent returns null and the enabled assignment throws.
        MonoBehaviour starterAsset = GetComponent<StarterAssets.ThirdPersonController>();
        starterAsset.enabled = value;
    }
    void _glasses(bool value)
    {
        // Glasses visibility goes through the prefab maker. The Glasses object itself is also set
        // directly in LoadData.
        if (value)
        {
            // Runs both for user clicks and when LoadData sets glasses.isOn to true while it was
            // off.
            TPFemaleA.GetComponent<TPFemalePrefabMaker>().GlassesOn();

        }
        else
        {
            // Runs when the toggle goes from on to off, including a load with _GlassesActive false
            // after it was on.
            TPFemaleA.GetComponent<TPFemalePrefabMaker>().GlassesOff();
        }
    }
    void _elder(bool value)
    {
        if (value)
        {

            // Runs for user clicks and for LoadData when _ElderActive flips the toggle on.
            TPFemaleA.GetComponent<TPFemalePrefabMaker>().ElderOn();


        }
        else
        {
            // Runs when the toggle turns off, whether by the user or by a load.
            TPFemaleA.GetComponent<TPFemalePrefabMaker>().ElderOff();
        }
    }
    /// <summary>
    /// Carica i file Xml
    /// </summary>
    private void LoadData()
    {

        // Path.Combine joins the folder and file name. For example, P/Data and Actor3.xml give
        // P/Data plus a separator plus Actor3.xml.
        string xmlPath = Path.Combine(FloderPath, fileName);
        // When no file exists yet, nothing is restored. The character stays as loadsettings left
        // it, and only the joypad toggle is turned off.
        if (File.Exists(xmlPath))
        {
            // The serializer maps the XML onto ActorData, the same type SaveData writes, so a
            // field added to one path must be handled in the other.
            XmlSerializer serializer = new XmlSerializer(typeof(ActorData));
            // FileMode.Open only reads an existing file. A malformed file makes Deserialize throw,
            // which escapes LoadData and also skips the joypad reset below.
            using (FileStream fs = new FileStream(xmlPath, FileMode.Open))
            {
                // Everything after this line reads from dataLoad. The writes below go either to
                // scene objects or to this object's prefab maker.
                ActorData dataLoad = (ActorData)serializer.Deserialize(fs);
                //Attribuisco Dati Load a Toggle
                elder.isOn = dataLoad._ElderActive;
                // Copied after the toggle assignment above, so the ElderOn or ElderOff triggered
                // by that assignment has already run when this flag is set.
                GetComponent<TPFemalePrefabMaker>().elder = dataLoad._ElderActive;

                // Setting isOn fires _glasses only if the value actually changes.
                glasses.isOn = dataLoad._GlassesActive;
                // Kept in step with the toggle so that the next SaveData, which saves
                // glassesactive, writes the same value back.
                GetComponent<TPFemalePrefabMaker>().glassesactive = dataLoad._GlassesActive;

                // Attiva il corretto oggetto
                TPFemaleA.SetActive(dataLoad._TPFemaleAActive);
                // These SetActive calls must come before the category branches below, because many
                // of those branches test activeSelf. They therefore depend on the flags restored
                // here rather than on the file directly.
                CHEST.SetActive(dataLoad._CHESTActive);
                FEET.SetActive(dataLoad._FEETActive);
                HEAD.SetActive(dataLoad._HEADActive);
                HEADsimple.SetActive(dataLoad._HEADsimpleActive);
                LEGS.SetActive(dataLoad._LEGSActive);
                // Driven by _GlassesActive, which SaveData took from the prefab maker's
                // glassesactive flag rather than from this object's own state.
                Glasses.SetActive(dataLoad._GlassesActive);
                TPFBowtie.SetActive(dataLoad._TPFBowtieActive);
                // The feet flags are applied here and again inside the feet branches below; the
                // second SetActive(true) changes nothing.
                TPFFeetA.SetActive(dataLoad._TPFFeetAActive);
                TPFFeetB.SetActive(dataLoad._TPFFeetBActive);
                TPFFeetC.SetActive(dataLoad._TPFFeetCActive);
                // Only the hair objects whose saved flag is true end up active, and those are the
                // ones the hair branches below react to.
                TPFHairA.SetActive(dataLoad._TPFHairAActive);
                TPFHairB.SetActive(dataLoad._TPFHairBActive);
                TPFHairC.SetActive(dataLoad._TPFHairCActive);
                TPFHairD.SetActive(dataLoad._TPFHairDActive);
                TPFHairE.SetActive(dataLoad._TPFHairEActive);
                TPFHairF.SetActive(dataLoad._TPFHairFActive);
                TPFHairG.SetActive(dataLoad._TPFHairGActive);
                // Hat objects restored here are what the hat branches further down test with
                // activeSelf.
                TPFHatA.SetActive(dataLoad._TPFHatAActive);
                TPFHatB.SetActive(dataLoad._TPFHatBActive);
                TPFHatC.SetActive(dataLoad._TPFHatCActive);
                TPFLeggins.SetActive(dataLoad._TPFLegginsActive);
                // These leg-piece flags decide which legs branches run. Those branches can then
                // switch LEGS off again.
                TPFLegsL.SetActive(dataLoad._TPFLegsLActive);
                TPFLegsS.SetActive(dataLoad._TPFLegsSActive);
                TPFShirtAL.SetActive(dataLoad._TPFShirtALActive);
                TPFShirtBL.SetActive(dataLoad._TPFShirtBLActive);
                TPFShirtAS.SetActive(dataLoad._TPFShirtASActive);
                TPFShirtBS.SetActive(dataLoad._TPFShirtBSActive);
                TPFSkirt.SetActive(dataLoad._TPFSkirtActive);
                TPFTshirtL.SetActive(dataLoad._TPFTshirtLActive);
                TPFTshirtS.SetActive(dataLoad._TPFTshirtSActive);


                // Restored before the jacket branches so the prefab maker knows the jacket state
                // when the color step runs.
                GetComponent<TPFemalePrefabMaker>().jacketactive = dataLoad._jacketactive;
                // If both Suit and Sweater were saved as active, both branches run and the Sweater
                // branch, with jacket set to 1, is applied last.
                if (dataLoad._TPFSuitActive == true)
                {
                    // Sezione Giacca

                    TPFSuit.SetActive(dataLoad._TPFSuitActive);

                    // The same saved color index is used for either jacket; SaveData fills it from
                    // MATJacket for Suit or MATSweater for Sweater.
                    jacketcolorIndex = dataLoad._jacketcolorIndex;

                    // Selects the first jacket slot before the color call, so the color step
                    // applies to the suit rather than whichever jacket was current.
                    GetComponent<TPFemalePrefabMaker>().jacket = 0;
                    // IndexValue is one shared field on the prefab maker. It is overwritten before
                    // each color call in this method, so each assignment has to stay directly in
                    // front of its call.
                    GetComponent<TPFemalePrefabMaker>().IndexValue = jacketcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nextjacketcolor(6);

                }
                if (dataLoad._TPFSweaterActive == true)
                {
                    TPFSweater.SetActive(dataLoad._TPFSweaterActive);
                    jacketcolorIndex = dataLoad._jacketcolorIndex;
                    // Second jacket slot, paired with TPFSweater; the Suit branch uses 0.
                    GetComponent<TPFemalePrefabMaker>().jacket = 1;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = jacketcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nextjacketcolor(6);

                }
                //Sezione Piedi
                if (dataLoad._TPFFeetAActive == true)
                {

                    // Each of the three feet branches applies the same saved feetIndex and
                    // feetcolorIndex; only the object switched on differs.
                    TPFFeetA.SetActive(dataLoad._TPFFeetAActive);
                    feetcolorIndex = dataLoad._feetcolorIndex;
                    feetIndex = dataLoad._feetIndex;
                    // The feet mesh index is set before the color step, so the color applies to
                    // that mesh.
                    GetComponent<TPFemalePrefabMaker>().feet = feetIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = feetcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nextfeetcolor(6);

                }
                // Same as the FeetA branch; if several feet flags were saved true, the last branch
                // to run sets the state last.
                if (dataLoad._TPFFeetBActive == true)
                {
                    TPFFeetB.SetActive(dataLoad._TPFFeetBActive);
                    feetcolorIndex = dataLoad._feetcolorIndex;
                    feetIndex = dataLoad._feetIndex;
                    GetComponent<TPFemalePrefabMaker>().feet = feetIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = feetcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nextfeetcolor(6);

                }

                // Last feet branch; its color call is followed by one more Nextfeetcolor in the
                // final block.
                if (dataLoad._TPFFeetCActive == true)
                {
                    TPFFeetC.SetActive(dataLoad._TPFFeetCActive);
                    feetcolorIndex = dataLoad._feetcolorIndex;
                    feetIndex = dataLoad._feetIndex;
                    GetComponent<TPFemalePrefabMaker>().feet = feetIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = feetcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nextfeetcolor(6);

                }
                //Sezione CraVatte

                if (dataLoad._tieactivecolor == true)
                {
                    // Runs only when _tieactivecolor was saved true; with it false, no tie object
                    // is activated and no tie mesh index is set in this section.
                    if (dataLoad._TPFTieLActive == true)
                    {
                        TPFTieL.SetActive(dataLoad._TPFTieLActive);
                        tieIndex = dataLoad._tieIndex;
                        tiecolorIndex = dataLoad._tiecolorIndex;
                        GetComponent<TPFemalePrefabMaker>().tie = tieIndex;
                        // Copied before the color call so the prefab maker has the tie-color flag
                        // set when Nexttiecolor runs.
                        GetComponent<TPFemalePrefabMaker>().tieactivecolor = dataLoad._tieactivecolor;
                        GetComponent<TPFemalePrefabMaker>().IndexValue = tiecolorIndex;
                        GetComponent<TPFemalePrefabMaker>().Nexttiecolor(6);

                    }
                    // Same steps for the short tie; it shares tieIndex and tiecolorIndex with the
                    // other tie shapes.
                    if (dataLoad._TPFTieSActive == true)
                    {
                        TPFTieS.SetActive(dataLoad._TPFTieSActive);
                        tieIndex = dataLoad._tieIndex;
                        tiecolorIndex = dataLoad._tiecolorIndex;

                        GetComponent<TPFemalePrefabMaker>().tie = tieIndex;
                        GetComponent<TPFemalePrefabMaker>().tieactivecolor = dataLoad._tieactivecolor;
                        GetComponent<TPFemalePrefabMaker>().IndexValue = tiecolorIndex;
                        GetComponent<TPFemalePrefabMaker>().Nexttiecolor(6);

                    }
                    // Bowtie is also set by the unconditional SetActive list above, so it can be
                    // active even when this section is skipped.
                    if (dataLoad._TPFBowtieActive == true)
                    {
                        TPFBowtie.SetActive(dataLoad._TPFBowtieActive);
                        tieIndex = dataLoad._tieIndex;
                        tiecolorIndex = dataLoad._tiecolorIndex;
                        GetComponent<TPFemalePrefabMaker>().tie = tieIndex;
                        GetComponent<TPFemalePrefabMaker>().tieactivecolor = dataLoad._tieactivecolor;
                        GetComponent<TPFemalePrefabMaker>().IndexValue = tiecolorIndex;
                        GetComponent<TPFemalePrefabMaker>().Nexttiecolor(6);

                    }
                }
                // Sezione pantanlone
                GetComponent<TPFemalePrefabMaker>().legsactive = dataLoad._legsactive;
                // When _legsactive is false, no legs mesh index is restored, though the legs color
                // is still reapplied in the final block.
                if (dataLoad._legsactive == true)
                {
                    // LEGS keeps its saved state here. It is the only legs branch that does not
                    // switch LEGS off afterwards.
                    if (LEGS.activeSelf)
                    {
                        legsindex = dataLoad._legsIndex;
                        legscolorIndex = dataLoad._legscolorIndex;
                        GetComponent<TPFemalePrefabMaker>().legs = legsindex;
                        GetComponent<TPFemalePrefabMaker>().legsactive = dataLoad._legsactive;
                        GetComponent<TPFemalePrefabMaker>().IndexValue = legscolorIndex;
                        GetComponent<TPFemalePrefabMaker>().Nextlegscolor(6);
                    }
                    // A restored leggins object causes LEGS to be switched off after its color is
                    // applied. A file with both LEGS and leggins active therefore loads with LEGS
                    // hidden.
                    if (TPFLeggins.activeSelf)
                    {
                        legsindex = dataLoad._legsIndex;
                        legscolorIndex = dataLoad._legscolorIndex;
                        GetComponent<TPFemalePrefabMaker>().legs = legsindex;
                        GetComponent<TPFemalePrefabMaker>().legsactive = dataLoad._legsactive;
                        GetComponent<TPFemalePrefabMaker>().IndexValue = legscolorIndex;
                        GetComponent<TPFemalePrefabMaker>().Nextlegscolor(6);
                        // Runs after the LEGS branch above, so LEGS may already have received its
                        // color before being hidden here.
                        LEGS.SetActive(false);
                    }
                    // Same handling as leggins: apply the saved legs index and color, then hide
                    // LEGS.
                    if (TPFLegsL.activeSelf)
                    {
                        legsindex = dataLoad._legsIndex;
                        legscolorIndex = dataLoad._legscolorIndex;
                        GetComponent<TPFemalePrefabMaker>().legs = legsindex;
                        GetComponent<TPFemalePrefabMaker>().legsactive = dataLoad._legsactive;
                        GetComponent<TPFemalePrefabMaker>().IndexValue = legscolorIndex;
                        GetComponent<TPFemalePrefabMaker>().Nextlegscolor(6);
                        LEGS.SetActive(false);
                    }
                    // Short legs follow the same rule; SaveData read this piece's color from its
                    // second material slot.
                    if (TPFLegsS.activeSelf)
                    {
                        legsindex = dataLoad._legsIndex;
                        legscolorIndex = dataLoad._legscolorIndex;
                        GetComponent<TPFemalePrefabMaker>().legs = legsindex;
                        GetComponent<TPFemalePrefabMaker>().legsactive = dataLoad._legsactive;
                        GetComponent<TPFemalePrefabMaker>().IndexValue = legscolorIndex;
                        GetComponent<TPFemalePrefabMaker>().Nextlegscolor(6);
                        LEGS.SetActive(false);
                    }
                    // Skirt also hides LEGS. Its saved color index comes from MATDress rather than
                    // MATLegs.
                    if (TPFSkirt.activeSelf)
                    {
                        legsindex = dataLoad._legsIndex;
                        legscolorIndex = dataLoad._legscolorIndex;
                        GetComponent<TPFemalePrefabMaker>().legs = legsindex;
                        GetComponent<TPFemalePrefabMaker>().legsactive = dataLoad._legsactive;
                        GetComponent<TPFemalePrefabMaker>().IndexValue = legscolorIndex;
                        GetComponent<TPFemalePrefabMaker>().Nextlegscolor(6);
                        LEGS.SetActive(false);
                    }

                }
                //Sezione Capelli E Trucco hat
                if (TPFHatA.activeSelf)
                {
                    // The three hat branches each apply the saved hat color index through
                    // Nexthatcolor, but only for the hat object the earlier SetActive pass left
                    // active.
                    hatIndex = dataLoad._hatIndex;
                    hatcolorIndex = dataLoad._hatcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().hair = hatIndex;
                    GetComponent<TPFemalePrefabMaker>().hatactive = dataLoad._hatactive;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = hatcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nexthatcolor(6);
                }
                // Hat B uses the same saved values as Hat A; only which object triggers the branch
                // differs.
                if (TPFHatB.activeSelf)
                {
                    hatIndex = dataLoad._hatIndex;
                    hatcolorIndex = dataLoad._hatcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().hair = hatIndex;
                    GetComponent<TPFemalePrefabMaker>().hatactive = dataLoad._hatactive;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = hatcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nexthatcolor(6);
                }
                // Hat C is the last hat branch. The hat color is not in the final reapply block,
                // so this block is the hat's only color call on load.
                if (TPFHatC.activeSelf)
                {
                    hatIndex = dataLoad._hatIndex;
                    hatcolorIndex = dataLoad._hatcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().hair = hatIndex;
                    GetComponent<TPFemalePrefabMaker>().hatactive = dataLoad._hatactive;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = hatcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nexthatcolor(6);
                }
                // Set after the branches unconditionally, so the saved hatactive value is what
                // remains even when no hat object is active.
                GetComponent<TPFemalePrefabMaker>().hatactive = dataLoad._hatactive;
                //Sezione Capelli E Trucco hair
                if (TPFHairA.activeSelf)
                {
                    // Seven hair branches follow in A to G order. Each runs only for a hair object
                    // made active by the earlier SetActive pass.
                    hairIndex = dataLoad._hairIndex;
                    haircolorIndex = dataLoad._haircolorIndex;
                    GetComponent<TPFemalePrefabMaker>().hair = hairIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = hairIndex;
                    GetComponent<TPFemalePrefabMaker>().Nexthaircolor(6);
                }
                if (TPFHairB.activeSelf)
                {
                    // Same pattern as hair A. If more than one hair object was active, each
                    // matching branch runs in turn.
                    hairIndex = dataLoad._hairIndex;
                    haircolorIndex = dataLoad._haircolorIndex;
                    GetComponent<TPFemalePrefabMaker>().hair = hairIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = hairIndex;
                    GetComponent<TPFemalePrefabMaker>().Nexthaircolor(6);
                }
                if (TPFHairC.activeSelf)
                {
                    hairIndex = dataLoad._hairIndex;
                    haircolorIndex = dataLoad._haircolorIndex;
                    GetComponent<TPFemalePrefabMaker>().hair = hairIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = hairIndex;
                    GetComponent<TPFemalePrefabMaker>().Nexthaircolor(6);
                }
                if (TPFHairD.activeSelf)
                {
                    hairIndex = dataLoad._hairIndex;
                    haircolorIndex = dataLoad._haircolorIndex;
                    GetComponent<TPFemalePrefabMaker>().hair = hairIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = hairIndex;
                    GetComponent<TPFemalePrefabMaker>().Nexthaircolor(6);
                }
                if (TPFHairE.activeSelf)
                {
                    hairIndex = dataLoad._hairIndex;
                    haircolorIndex = dataLoad._haircolorIndex;
                    GetComponent<TPFemalePrefabMaker>().hair = hairIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = hairIndex;
                    GetComponent<TPFemalePrefabMaker>().Nexthaircolor(6);
                }
                if (TPFHairF.activeSelf)
                {
                    hairIndex = dataLoad._hairIndex;
                    haircolorIndex = dataLoad._haircolorIndex;
                    GetComponent<TPFemalePrefabMaker>().hair = hairIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = hairIndex;
                    GetComponent<TPFemalePrefabMaker>().Nexthaircolor(6);
                }
                if (TPFHairG.activeSelf)
                {
                    hairIndex = dataLoad._hairIndex;
                    haircolorIndex = dataLoad._haircolorIndex;
                    GetComponent<TPFemalePrefabMaker>().hair = hairIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = hairIndex;
                    GetComponent<TPFemalePrefabMaker>().Nexthaircolor(6);
                }
                // Restored after all hair branches; the hair color is applied once more in the
                // final block.
                GetComponent<TPFemalePrefabMaker>().haircoloractive = dataLoad._haircoloractive;
                //Sezione Gonna Reggicalze Camicetta T-shirt 
                if (dataLoad._TPFDressLActive == true)
                {
                    // Each chest-family branch activates its object, sets the chest mesh index,
                    // then applies the shared chest color index.
                    TPFDressL.SetActive(dataLoad._TPFDressLActive);
                    chestcolorIndex = dataLoad._chestcolorIndex;
                    chestIndex = dataLoad._chestIndex;
                    GetComponent<TPFemalePrefabMaker>().chest = chestIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = chestcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nextchestcolor(6);

                }
                // Short dress, handled the same way as the long one; both read colors from
                // MATDress on save.
                if (dataLoad._TPFDressSActive == true)
                {
                    TPFDressS.SetActive(dataLoad._TPFDressSActive);
                    chestcolorIndex = dataLoad._chestcolorIndex;
                    chestIndex = dataLoad._chestIndex;
                    GetComponent<TPFemalePrefabMaker>().chest = chestIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = chestcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nextchestcolor(6);

                }
                // CHEST was already set active above; this branch adds the chest index and color
                // for it.
                if (dataLoad._CHESTActive == true)
                {
                    CHEST.SetActive(dataLoad._CHESTActive);
                    chestcolorIndex = dataLoad._chestcolorIndex;
                    chestIndex = dataLoad._chestIndex;
                    GetComponent<TPFemalePrefabMaker>().chest = chestIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = chestcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nextchestcolor(6);

                }
                // Shirt A in long and short forms both take colors from MATShirtA on save.
                if (dataLoad._TPFShirtALActive == true)
                {
                    TPFShirtAL.SetActive(dataLoad._TPFShirtALActive);
                    chestcolorIndex = dataLoad._chestcolorIndex;
                    chestIndex = dataLoad._chestIndex;
                    GetComponent<TPFemalePrefabMaker>().chest = chestIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = chestcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nextchestcolor(6);

                }
                if (dataLoad._TPFShirtASActive == true)
                {
                    TPFShirtAS.SetActive(dataLoad._TPFShirtASActive);
                    chestcolorIndex = dataLoad._chestcolorIndex;
                    chestIndex = dataLoad._chestIndex;
                    GetComponent<TPFemalePrefabMaker>().chest = chestIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = chestcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nextchestcolor(6);

                }
                // Shirt B in long and short forms both take colors from MATShirtB on save.
                if (dataLoad._TPFShirtBLActive == true)
                {
                    TPFShirtBL.SetActive(dataLoad._TPFShirtBLActive);
                    chestcolorIndex = dataLoad._chestcolorIndex;
                    chestIndex = dataLoad._chestIndex;
                    GetComponent<TPFemalePrefabMaker>().chest = chestIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = chestcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nextchestcolor(6);

                }
                if (dataLoad._TPFShirtBSActive == true)
                {
                    TPFShirtBS.SetActive(dataLoad._TPFShirtBSActive);
                    chestcolorIndex = dataLoad._chestcolorIndex;
                    chestIndex = dataLoad._chestIndex;
                    GetComponent<TPFemalePrefabMaker>().chest = chestIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = chestcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nextchestcolor(6);

                }
                // TshirtB is activated only here; a load never switches it off.
                if (dataLoad._TPFTshirtBActive == true)
                {
                    TPFTshirtB.SetActive(dataLoad._TPFTshirtBActive);
                    chestcolorIndex = dataLoad._chestcolorIndex;
                    chestIndex = dataLoad._chestIndex;
                    GetComponent<TPFemalePrefabMaker>().chest = chestIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = chestcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nextchestcolor(6);

                }
                // T-shirts of all three lengths share MATTshirt for their saved color.
                if (dataLoad._TPFTshirtLActive == true)
                {
                    TPFTshirtL.SetActive(dataLoad._TPFTshirtLActive);
                    chestcolorIndex = dataLoad._chestcolorIndex;
                    chestIndex = dataLoad._chestIndex;
                    GetComponent<TPFemalePrefabMaker>().chest = chestIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = chestcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nextchestcolor(6);

                }
                if (dataLoad._TPFTshirtSActive == true)
                {
                    TPFTshirtS.SetActive(dataLoad._TPFTshirtSActive);
                    chestcolorIndex = dataLoad._chestcolorIndex;
                    chestIndex = dataLoad._chestIndex;
                    GetComponent<TPFemalePrefabMaker>().chest = chestIndex;
                    GetComponent<TPFemalePrefabMaker>().IndexValue = chestcolorIndex;
                    GetComponent<TPFemalePrefabMaker>().Nextchestcolor(6);

                }
                //Attribuicsco count index
                haircolorIndex = dataLoad._haircolorIndex;
                // This final block reapplies the saved color index for eight categories regardless
                // of which branches ran above, so these are the last color calls on load. Hat and
                // jacket are absent, so their colors are set only inside their branches.
                GetComponent<TPFemalePrefabMaker>().IndexValue = haircolorIndex;
                // Whatever the hair branches above set, this call sets IndexValue to the saved
                // hair color index right before it.
                GetComponent<TPFemalePrefabMaker>().Nexthaircolor(6);

                chestcolorIndex = dataLoad._chestcolorIndex;
                GetComponent<TPFemalePrefabMaker>().IndexValue = chestcolorIndex;
                // Reapplied even if no chest-family object is active.
                GetComponent<TPFemalePrefabMaker>().Nextchestcolor(6);

                feetcolorIndex = dataLoad._feetcolorIndex;
                GetComponent<TPFemalePrefabMaker>().IndexValue = feetcolorIndex;
                // Feet color is applied after the feet branches, so this call runs last for feet.
                GetComponent<TPFemalePrefabMaker>().Nextfeetcolor(6);

                tiecolorIndex = dataLoad._tiecolorIndex;
                GetComponent<TPFemalePrefabMaker>().IndexValue = tiecolorIndex;
                // Runs even when the tie section above was skipped because _tieactivecolor was
                // false.
                GetComponent<TPFemalePrefabMaker>().Nexttiecolor(6);

                // Skin has no branch above; this is its only restore step.
                skincolorIndex = dataLoad._skincolorIndex;
                GetComponent<TPFemalePrefabMaker>().IndexValue = skincolorIndex;
                GetComponent<TPFemalePrefabMaker>().Nextskincolor(6);

                // Eye color, like skin, is restored only here.
                eyescolorIndex = dataLoad._eyescolorIndex;
                GetComponent<TPFemalePrefabMaker>().IndexValue = eyescolorIndex;
                GetComponent<TPFemalePrefabMaker>().Nexteyescolor(6);

                glasseIndex = dataLoad._glasseIndex;
                GetComponent<TPFemalePrefabMaker>().IndexValue = glasseIndex;
                // The glasses material is restored whether or not glasses are shown.
                GetComponent<TPFemalePrefabMaker>().Nextglasses(6);

                legscolorIndex = dataLoad._legscolorIndex;
                GetComponent<TPFemalePrefabMaker>().IndexValue = legscolorIndex;
                // Last call of the load. The legs color is applied after any branch that hid LEGS.
                GetComponent<TPFemalePrefabMaker>().Nextlegscolor(6);

            }
        }
        //// Disattiva Joypad 
        joypad.isOn = false;
    }
    private void SaveData()
    {
        // The path is rebuilt on every save, so a change of project directory since Start
        // redirects the file.
        GameObject myObject = GameObject.Find("System");
        // Uses the same ProjectDirectory + "/Data" rule as Start, so save and load agree.
        FloderPath = myObject.GetComponent<TalteTix.ManagerApplication>().DataApplication.ProjectDirectory + "/" + "Data";

        // Same name-to-file mapping as Start. An unmatched name keeps the current fileName.
        if (TPFemaleA.name == "Actor2")
        {
            fileName = "Actor2.xml";
        }
        if (TPFemaleA.name == "Actor3")
        {
            fileName = "Actor3.xml";
        }
        if (TPFemaleA.name == "Actor12")
        {
            fileName = "Actor12.xml";
        }
        if (TPFemaleA.name == "Actor13")
        {
            fileName = "Actor13.xml";
        }
        // Logs the folder and then the file name before writing.
        Debug.Log("Path  " + FloderPath);
        Debug.Log("Path  " + fileName);
        // A fresh ActorData each time; every field not written below keeps whatever initial value
        // ActorData gives it.
        ActorData data = new ActorData();

        // Creazione  Xml
        data._TPFemaleAActive = TPFemaleA.activeSelf;
        // activeSelf is each object's own flag, not whether its parents are active, so a part
        // inside a hidden parent still saves its own setting.
        data._CHESTActive = CHEST.activeSelf;
        data._FEETActive = FEET.activeSelf;
        data._HEADActive = HEAD.activeSelf;
        data._HEADsimpleActive = HEADsimple.activeSelf;
        data._LEGSActive = LEGS.activeSelf;
        data._GlassesActive = Glasses.activeSelf;
        data._TPFBowtieActive = TPFBowtie.activeSelf;
        data._TPFDressLActive = TPFDressL.activeSelf;
        data._TPFDressSActive = TPFDressS.activeSelf;
        data._TPFFeetAActive = TPFFeetA.activeSelf;
        data._TPFFeetBActive = TPFFeetB.activeSelf;
        data._TPFFeetCActive = TPFFeetC.activeSelf;
        data._TPFHairAActive = TPFHairA.activeSelf;
        data._TPFHairBActive = TPFHairB.activeSelf;
        data._TPFHairCActive = TPFHairC.activeSelf;
        data._TPFHairDActive = TPFHairD.activeSelf;
        data._TPFHairEActive = TPFHairE.activeSelf;
        data._TPFHairFActive = TPFHairF.activeSelf;
        data._TPFHairGActive = TPFHairG.activeSelf;
        data._TPFHatAActive = TPFHatA.activeSelf;
        data._TPFHatBActive = TPFHatB.activeSelf;
        data._TPFHatCActive = TPFHatC.activeSelf;
        data._TPFLegginsActive = TPFLeggins.activeSelf;
        data._TPFLegsLActive = TPFLegsL.activeSelf;
        data._TPFLegsSActive = TPFLegsS.activeSelf;
        data._TPFShirtALActive = TPFShirtAL.activeSelf;
        data._TPFShirtBLActive = TPFShirtBL.activeSelf;
        data._TPFShirtASActive = TPFShirtAS.activeSelf;
        data._TPFShirtBSActive = TPFShirtBS.activeSelf;
        data._TPFSkirtActive = TPFSkirt.activeSelf;
        // Suit and Sweater flags are saved here even though LoadData only ever turns them on.
        data._TPFSuitActive = TPFSuit.activeSelf;
        data._TPFSweaterActive = TPFSweater.activeSelf;
        data._TPFTieLActive = TPFTieL.activeSelf;
        data._TPFTieSActive = TPFTieS.activeSelf;
        data._TPFTshirtBActive = TPFTshirtB.activeSelf;
        data._TPFTshirtLActive = TPFTshirtL.activeSelf;
        data._TPFTshirtSActive = TPFTshirtS.activeSelf;
        // Replaces the value taken from Glasses.activeSelf a few lines above, so the file stores
        // the prefab maker's glassesactive flag.
        data._GlassesActive = GetComponent<TPFemalePrefabMaker>().glassesactive;
        data._ElderActive = GetComponent<TPFemalePrefabMaker>().elder;
        // Starts the legs, feet and tie color fields from the prefab maker's mesh indices. Each is
        // replaced below only when a part of that category is active and one of its material names
        // matches.
        data._legscolorIndex = GetComponent<TPFemalePrefabMaker>().legs;
        data._feetcolorIndex = GetComponent<TPFemalePrefabMaker>().feet;
        data._tiecolorIndex = GetComponent<TPFemalePrefabMaker>().tie;
        // These flags come straight from the prefab maker; LoadData copies them back onto the
        // prefab maker on this object.
        data._jacketactive = GetComponent<TPFemalePrefabMaker>().jacketactive;
        data._tieactivecolor = GetComponent<TPFemalePrefabMaker>().tieactivecolor;
        data._legsactive = GetComponent<TPFemalePrefabMaker>().legsactive;
        data._haircoloractive = GetComponent<TPFemalePrefabMaker>().haircoloractive;
        //Salvataggio Skin index mat
        for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATSkins.Length; i++)
        {
            // Reading Renderer.materials makes Unity give the renderer its own material copies,
            // named after the source with " (Instance)" appended. For example, if MATSkins[2] is
            // named S, the head shows "S (Instance)" and _skincolorIndex becomes 2. There is no
            // break, so the last matching entry wins; with no match, the field is left as it was.
            if (GetComponent<TPFemalePrefabMaker>().MATSkins[i].name + " (Instance)" == HEAD.GetComponent<Renderer>().materials[0].name)
            {
                data._skincolorIndex = i;
            }
        }

        //Salvataggio hatA indexmat
        if (TPFHatA.activeSelf)
        {

            // Reads the single material of the active hat. The same comparison is repeated further
            // down with materials[0], and that later result is what gets saved.
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATHatA.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATHatA[i].name + " (Instance)" == TPFHatA.GetComponent<Renderer>().material.name)
                {
                    data._hatcolorIndex = i;
                }
            }
        }
        //Salvataggio hatB indexmat
        if (TPFHatB.activeSelf)
        {

            // Hat B uses its own MATHatB array; indices from different hat arrays all land in
            // _hatcolorIndex.
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATHatB.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATHatB[i].name + " (Instance)" == TPFHatB.GetComponent<Renderer>().material.name)
                {
                    data._hatcolorIndex = i;
                }
            }
        }
        //Salvataggio hatC indexmat
        if (TPFHatC.activeSelf)
        {

            // Hat C uses MATHatC, written to the same field.
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATHatC.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATHatC[i].name + " (Instance)" == TPFHatC.GetComponent<Renderer>().material.name)
                {
                    data._hatcolorIndex = i;
                }
            }
        }
        //Salvataggio Glasses indexmat
        for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATGlasses.Length; i++)
        {
            // Runs whether or not Glasses is active, since a renderer's materials can be read on
            // an inactive object.
            if (GetComponent<TPFemalePrefabMaker>().MATGlasses[i].name + " (Instance)" == Glasses.GetComponent<Renderer>().material.name)
            {
                data._glasseIndex = i;
            }
        }
        //Salvataggio Eyes indexmat
        for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATEyes.Length; i++)
        {
            // Eye color is the head renderer's second material, so HEAD needs at least two
            // material slots or this indexer throws.
            if (GetComponent<TPFemalePrefabMaker>().MATEyes[i].name + " (Instance)" == HEAD.GetComponent<Renderer>().materials[1].name)
            {
                data._eyescolorIndex = i;
            }
        }
        //Salvataggio HairA indexmat
        if (TPFHairA.activeSelf)
        {

            // Only the active hair object is checked. If several are active, the later blocks
            // overwrite _haircolorIndex, so the last of A to G wins.
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MAThairA.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MAThairA[i].name + " (Instance)" == TPFHairA.GetComponent<Renderer>().materials[0].name)
                {
                    data._haircolorIndex = i;
                }
            }
        }
        //Salvataggio HairB indexmat
        if (TPFHairB.activeSelf)
        {

            // Each hair style has its own material array, so the saved color index is relative to
            // whichever style was active.
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MAThairB.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MAThairB[i].name + " (Instance)" == TPFHairB.GetComponent<Renderer>().materials[0].name)
                {
                    data._haircolorIndex = i;
                }
            }
        }
        //Salvataggio HairC indexmat
        if (TPFHairC.activeSelf)
        {

            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MAThairC.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MAThairC[i].name + " (Instance)" == TPFHairC.GetComponent<Renderer>().materials[0].name)
                {
                    data._haircolorIndex = i;
                }
            }
        }
        //Salvataggio HairD indexmat
        if (TPFHairD.activeSelf)
        {

            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MAThairD.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MAThairD[i].name + " (Instance)" == TPFHairD.GetComponent<Renderer>().materials[0].name)
                {
                    data._haircolorIndex = i;
                }
            }
        }
        //Salvataggio HairE indexmat
        if (TPFHairE.activeSelf)
        {

            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MAThairE.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MAThairE[i].name + " (Instance)" == TPFHairE.GetComponent<Renderer>().materials[0].name)
                {
                    data._haircolorIndex = i;
                }
            }
        }
        //Salvataggio HairF indexmat
        if (TPFHairF.activeSelf)
        {

            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MAThairF.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MAThairF[i].name + " (Instance)" == TPFHairF.GetComponent<Renderer>().materials[0].name)
                {
                    data._haircolorIndex = i;
                }
            }
        }
        //Salvataggio HairG indexmat
        if (TPFHairG.activeSelf)
        {

            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MAThairG.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MAThairG[i].name + " (Instance)" == TPFHairG.GetComponent<Renderer>().materials[0].name)
                {
                    data._haircolorIndex = i;
                }
            }
        }
        //Salvataggio Suit indexmat
        if (TPFSuit.activeSelf)
        {

            // Suit colors are matched against MATJacket.
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATJacket.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATJacket[i].name + " (Instance)" == TPFSuit.GetComponent<Renderer>().materials[0].name)
                {
                    data._jacketcolorIndex = i;
                }
            }
        }
        //Salvataggio Sweater indexmat
        if (TPFSweater.activeSelf)
        {

            // Sweater colors are matched against MATSweater but stored in the same
            // _jacketcolorIndex.
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATSweater.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATSweater[i].name + " (Instance)" == TPFSweater.GetComponent<Renderer>().materials[0].name)
                {
                    data._jacketcolorIndex = i;
                }
            }
        }
        //Salvataggio FeetA indexmat
        if (TPFFeetA.activeSelf)
        {
            // The feet mesh index is saved only when one of the three feet objects is active.
            data._feetIndex = GetComponent<TPFemalePrefabMaker>().feet;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATFeetA.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATFeetA[i].name + " (Instance)" == TPFFeetA.GetComponent<Renderer>().materials[0].name)
                {
                    data._feetcolorIndex = i;
                }
            }
        }
        //Salvataggio FeetB indexmat
        if (TPFFeetB.activeSelf)
        {
            // Same as FeetA, but matched against MATFeetB.
            data._feetIndex = GetComponent<TPFemalePrefabMaker>().feet;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATFeetB.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATFeetB[i].name + " (Instance)" == TPFFeetB.GetComponent<Renderer>().materials[0].name)
                {
                    data._feetcolorIndex = i;
                }
            }
        }
        //Salvataggio FeetC indexmat
        if (TPFFeetC.activeSelf)
        {
            // Same as FeetA, but matched against MATFeetC.
            data._feetIndex = GetComponent<TPFemalePrefabMaker>().feet;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATFeetC.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATFeetC[i].name + " (Instance)" == TPFFeetC.GetComponent<Renderer>().materials[0].name)
                {
                    data._feetcolorIndex = i;
                }
            }
        }
        //Salvataggio TieS indexmat
        if (TPFTieS.activeSelf)
        {
            // TieS and TieL both match against MATTie; Bowtie uses MATBowtie.
            data._tieIndex = GetComponent<TPFemalePrefabMaker>().tie;

            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATTie.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATTie[i].name + " (Instance)" == TPFTieS.GetComponent<Renderer>().materials[0].name)
                {
                    data._tiecolorIndex = i;
                }
            }
        }
        //Salvataggio TieL indexmat
        if (TPFTieL.activeSelf)
        {
            // Runs after the TieS block, so with both active the long tie's values are what get
            // saved.
            data._tieIndex = GetComponent<TPFemalePrefabMaker>().tie;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATTie.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATTie[i].name + " (Instance)" == TPFTieL.GetComponent<Renderer>().materials[0].name)
                {
                    data._tiecolorIndex = i;
                }
            }
        }
        //Salvataggio Bowtie indexmat
        if (TPFBowtie.activeSelf)
        {
            // Bowtie is the last tie block, so its tie index and color override the two ties above
            // when it is active.
            data._tieIndex = GetComponent<TPFemalePrefabMaker>().tie;
            // _tieactive is saved only inside this Bowtie block.
            data._tieactive = GetComponent<TPFemalePrefabMaker>().tieactive;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATBowtie.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATBowtie[i].name + " (Instance)" == TPFBowtie.GetComponent<Renderer>().materials[0].name)
                {
                    data._tiecolorIndex = i;
                }
            }
            GetComponent<TPFemalePrefabMaker>().tieactivecolor = data._tieactivecolor;
            data._tieactive = GetComponent<TPFemalePrefabMaker>().tieactive;
        }
        // Salvataggio Leggins indexmat
        if (TPFLeggins.activeSelf)
        {
            // The legs group runs in the order leggins, LegsL, LegsS, skirt, LEGS; later matches
            // overwrite _legsIndex and _legscolorIndex.
            data._legsIndex = GetComponent<TPFemalePrefabMaker>().legs;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATLegs.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATLegs[i].name + " (Instance)" == TPFLeggins.GetComponent<Renderer>().materials[0].name)
                {
                    data._legscolorIndex = i;
                }
            }

        }
        // Salvataggio LegsL indexmat
        if (TPFLegsL.activeSelf)
        {
            // Long legs use the first material slot; short legs and the skirt below use the
            // second.
            data._legsIndex = GetComponent<TPFemalePrefabMaker>().legs;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATLegs.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATLegs[i].name + " (Instance)" == TPFLegsL.GetComponent<Renderer>().materials[0].name)
                {
                    data._legscolorIndex = i;
                }
            }

        }
        // Salvataggio LegsS indexmat
        if (TPFLegsS.activeSelf)
        {
            data._legsIndex = GetComponent<TPFemalePrefabMaker>().legs;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATLegs.Length; i++)
            {
                // Reads the second material, so TPFLegsS needs at least two material slots.
                if (GetComponent<TPFemalePrefabMaker>().MATLegs[i].name + " (Instance)" == TPFLegsS.GetComponent<Renderer>().materials[1].name)
                {
                    data._legscolorIndex = i;
                }
            }

        }
        //Salvataggio Skirt indexmat
        if (TPFSkirt.activeSelf)
        {
            data._legsIndex = GetComponent<TPFemalePrefabMaker>().legs;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATDress.Length; i++)
            {
                // The skirt is matched against MATDress, not MATLegs, but stored as a legs color.
                if (GetComponent<TPFemalePrefabMaker>().MATDress[i].name + " (Instance)" == TPFSkirt.GetComponent<Renderer>().materials[1].name)
                {
                    data._legscolorIndex = i;
                }
            }
        }
        //Salvataggio Inguine indexmat
        if (LEGS.activeSelf)
        {
            // LEGS is checked last in the legs group, so when it is active its index and color are
            // the ones saved.
            data._legsIndex = GetComponent<TPFemalePrefabMaker>().legs;
            data._LEGSActive = true;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATLegs.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATLegs[i].name + " (Instance)" == LEGS.GetComponent<Renderer>().materials[0].name)
                {
                    data._legscolorIndex = i;
                }
            }
        }
        //Salvataggio hatactive
        data._hatactive = GetComponent<TPFemalePrefabMaker>().hatactive;
        //Salvataggio hatA active
        if (TPFHatA.activeSelf)
        {
            // The second hat pass overwrites the first one's _hatcolorIndex using materials[0]. It
            // also forces _hatactive to true whenever any hat object is active, whatever the
            // prefab maker's flag says.
            data._hatIndex = GetComponent<TPFemalePrefabMaker>().hair;
            data._hatactive = true;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATHatA.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATHatA[i].name + " (Instance)" == TPFHatA.GetComponent<Renderer>().materials[0].name)
                {
                    data._hatcolorIndex = i;
                }
            }
        }
        //Salvataggio hatB active
        if (TPFHatB.activeSelf)
        {
            // Same override for Hat B.
            data._hatIndex = GetComponent<TPFemalePrefabMaker>().hair;
            data._hatactive = true;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATHatB.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATHatB[i].name + " (Instance)" == TPFHatB.GetComponent<Renderer>().materials[0].name)
                {
                    data._hatcolorIndex = i;
                }
            }
        }
        //Salvataggio hatC active
        if (TPFHatC.activeSelf)
        {
            // Same override for Hat C.
            data._hatIndex = GetComponent<TPFemalePrefabMaker>().hair;
            data._hatactive = true;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATHatC.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATHatC[i].name + " (Instance)" == TPFHatC.GetComponent<Renderer>().materials[0].name)
                {
                    data._hatcolorIndex = i;
                }
            }
        }
        //Salvataggio hairA active
        if (TPFHairA.activeSelf)
        {
            // The second hair pass repeats the earlier hair color match and also stores _hairIndex
            // from the prefab maker's hair field.
            data._hairIndex = GetComponent<TPFemalePrefabMaker>().hair;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MAThairA.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MAThairA[i].name + " (Instance)" == TPFHairA.GetComponent<Renderer>().materials[0].name)
                {
                    data._haircolorIndex = i;
                }
            }
        }
        //Salvataggio hairB active
        if (TPFHairB.activeSelf)
        {
            // Same as hair A for style B.
            data._hairIndex = GetComponent<TPFemalePrefabMaker>().hair;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MAThairB.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MAThairB[i].name + " (Instance)" == TPFHairB.GetComponent<Renderer>().materials[0].name)
                {
                    data._haircolorIndex = i;
                }
            }
        }
        //Salvataggio hairC active
        if (TPFHairC.activeSelf)
        {
            data._hairIndex = GetComponent<TPFemalePrefabMaker>().hair;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MAThairC.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MAThairC[i].name + " (Instance)" == TPFHairC.GetComponent<Renderer>().materials[0].name)
                {
                    data._haircolorIndex = i;
                }
            }
        }
        //Salvataggio hairD active
        if (TPFHairD.activeSelf)
        {
            data._hairIndex = GetComponent<TPFemalePrefabMaker>().hair;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MAThairD.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MAThairD[i].name + " (Instance)" == TPFHairD.GetComponent<Renderer>().materials[0].name)
                {
                    data._haircolorIndex = i;
                }
            }
        }
        //Salvataggio hairE active
        if (TPFHairE.activeSelf)
        {
            data._hairIndex = GetComponent<TPFemalePrefabMaker>().hair;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MAThairE.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MAThairE[i].name + " (Instance)" == TPFHairE.GetComponent<Renderer>().materials[0].name)
                {
                    data._haircolorIndex = i;
                }
            }
        }
        //Salvataggio hairF active
        if (TPFHairF.activeSelf)
        {
            data._hairIndex = GetComponent<TPFemalePrefabMaker>().hair;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MAThairF.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MAThairF[i].name + " (Instance)" == TPFHairF.GetComponent<Renderer>().materials[0].name)
                {
                    data._haircolorIndex = i;
                }
            }
        }
        //Salvataggio hairG active
        if (TPFHairG.activeSelf)
        {
            // Hair G is the last hair block, so its values win if several hair objects are active.
            data._hairIndex = GetComponent<TPFemalePrefabMaker>().hair;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MAThairG.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MAThairG[i].name + " (Instance)" == TPFHairG.GetComponent<Renderer>().materials[0].name)
                {
                    data._haircolorIndex = i;
                }
            }
        }
        //Salvataggio DressL indexmat
        if (TPFDressL.activeSelf)
        {
            // Dresses keep their color on the second material slot and match against MATDress.
            data._chestIndex = GetComponent<TPFemalePrefabMaker>().chest;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATDress.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATDress[i].name + " (Instance)" == TPFDressL.GetComponent<Renderer>().materials[1].name)
                {
                    data._chestcolorIndex = i;
                }
            }
        }
        //Salvataggio DressS indexmat
        if (TPFDressS.activeSelf)
        {
            data._chestIndex = GetComponent<TPFemalePrefabMaker>().chest;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATDress.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATDress[i].name + " (Instance)" == TPFDressS.GetComponent<Renderer>().materials[1].name)
                {
                    data._chestcolorIndex = i;
                }
            }
        }
        //Salvataggio CHEST indexmat
        if (CHEST.activeSelf)
        {
            // CHEST reads its first material slot, also against MATDress.
            data._chestIndex = GetComponent<TPFemalePrefabMaker>().chest;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATDress.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATDress[i].name + " (Instance)" == CHEST.GetComponent<Renderer>().materials[0].name)
                {
                    data._chestcolorIndex = i;
                }
            }
        }
        //Salvataggio ShirtAL indexmat
        if (TPFShirtAL.activeSelf)
        {
            // Both long and short Shirt A read the second material slot against MATShirtA.
            data._chestIndex = GetComponent<TPFemalePrefabMaker>().chest;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATShirtA.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATShirtA[i].name + " (Instance)" == TPFShirtAL.GetComponent<Renderer>().materials[1].name)
                {
                    data._chestcolorIndex = i;
                }
            }
        }
        //Salvataggio ShirtAS indexmat
        if (TPFShirtAS.activeSelf)
        {
            data._chestIndex = GetComponent<TPFemalePrefabMaker>().chest;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATShirtA.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATShirtA[i].name + " (Instance)" == TPFShirtAS.GetComponent<Renderer>().materials[1].name)
                {
                    data._chestcolorIndex = i;
                }
            }
        }
        //Salvataggio ShirtBL indexmat
        if (TPFShirtBL.activeSelf)
        {
            // Shirt B variants match against MATShirtB.
            data._chestIndex = GetComponent<TPFemalePrefabMaker>().chest;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATShirtB.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATShirtB[i].name + " (Instance)" == TPFShirtBL.GetComponent<Renderer>().materials[1].name)
                {
                    data._chestcolorIndex = i;
                }
            }
        }
        //Salvataggio ShirtBS indexmat
        if (TPFShirtBS.activeSelf)
        {
            data._chestIndex = GetComponent<TPFemalePrefabMaker>().chest;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATShirtB.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATShirtB[i].name + " (Instance)" == TPFShirtBS.GetComponent<Renderer>().materials[1].name)
                {
                    data._chestcolorIndex = i;
                }
            }
        }
        //Salvataggio TshirtB indexmat
        if (TPFTshirtB.activeSelf)
        {
            // All t-shirt variants read the second material slot against MATTshirt.
            data._chestIndex = GetComponent<TPFemalePrefabMaker>().chest;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATTshirt.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATTshirt[i].name + " (Instance)" == TPFTshirtB.GetComponent<Renderer>().materials[1].name)
                {
                    data._chestcolorIndex = i;
                }
            }
        }
        //Salvataggio TshirtL indexmat
        if (TPFTshirtL.activeSelf)
        {
            data._chestIndex = GetComponent<TPFemalePrefabMaker>().chest;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATTshirt.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATTshirt[i].name + " (Instance)" == TPFTshirtL.GetComponent<Renderer>().materials[1].name)
                {
                    data._chestcolorIndex = i;
                }
            }
        }
        //Salvataggio TshirtS indexmat
        if (TPFTshirtS.activeSelf)
        {
            // TshirtS is the last chest-family block, so when it is active its chest index and
            // color are the ones saved.
            data._chestIndex = GetComponent<TPFemalePrefabMaker>().chest;
            for (int i = 0; i < GetComponent<TPFemalePrefabMaker>().MATTshirt.Length; i++)
            {
                if (GetComponent<TPFemalePrefabMaker>().MATTshirt[i].name + " (Instance)" == TPFTshirtS.GetComponent<Renderer>().materials[1].name)
                {
                    data._chestcolorIndex = i;
                }
            }
        }
        // Salvataggio XML
        string xmlPath = Path.Combine(FloderPath, fileName);
        // Serializes the same ActorData type that LoadData deserializes.
        XmlSerializer serializer = new XmlSerializer(typeof(ActorData));
        // FileMode.Create replaces any existing file. It does not create the Data folder, so a
        // missing folder makes FileStream throw and nothing is written.
        using (FileStream fs = new FileStream(xmlPath, FileMode.Create))
        {
            // The using block closes the stream after serializing, so the file is complete before
            // SaveData returns.
            serializer.Serialize(fs, data);
        }

        return;
    }


    // Update is called once per frame
    void Update()
    {

    }

    void OnApplicationQuit()
    {
        // Saves on every quit, so the file ends up holding whatever the character looks like at
        // exit, including randomized or unsaved changes.
        SaveData();
    }
}
