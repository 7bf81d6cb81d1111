/*
 * Keeps the list of light data objects and turns them into scene objects. Entries are added in
 * three ways: from a light system type, from a fixture type whose static fields supply the vendor,
 * device, channels and orientation options, or by wrapping an existing HD render pipeline light.
 * Each addition is appended to LightFixtures and announced through
 * ManagerObjects.OnObjectListModified. LoadLightFixtures instantiates every entry not yet loaded
 * from a Resources prefab and counts down a shared counter, which a coroutine polls before calling
 * the caller's callback. Initialize must run first because it creates the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using TalteTix;
using static ManagerObjects;

public class ManagerObjectsLightFixtures : Manager
{
    public override void Initialize()
    {
        FindManagers();

        // The list only exists after this line, so adding or loading before Initialize would fail
        // on a null list.
        LightFixtures = new();
    }

    public List<DataObjectLight> LightFixtures { get; set; }
    /// <summary>
    /// Add a light fixture.
    /// </summary>
    /// <param name="lightType">The light system or light fixture type.</param>
    /// <returns>The data light fixture created.</returns>
    public DataObject AddLightFixture(System.Type lightType)
    {
        // Light system types are tested first; a type derived from neither base falls through to
        // the null return, and nothing is added.
        if (lightType.IsSubclassOf(typeof(DataObjectLightSystem)))
        {
            DataObjectLightSystem dataObjectLightSystem = System.Activator.CreateInstance(lightType) as DataObjectLightSystem;

            dataObjectLightSystem.Initialize();
            // Reads a static field through reflection with a null target, so the light system type
            // must declare a public static LightSystemType field.
            dataObjectLightSystem.DeviceName = lightType.GetField("LightSystemType").GetValue(null).ToString();
            // The count is read before the Add below, so with two lights already listed the name
            // becomes "Light 3 - " followed by the device name.
            dataObjectLightSystem.GetSettingName().Value = "Light " + (LightFixtures.Count + 1).ToString() + " - " + dataObjectLightSystem.GetDeviceName();

            LightFixtures.Add(dataObjectLightSystem);

            ManagerObjects.OnObjectListModified(dataObjectLightSystem);

            return dataObjectLightSystem;
        }
        else if(lightType.IsSubclassOf(typeof(LightFixture)))
        {
            // Every fixture type produces the same DataObjectLightFixture class; lightType only
            // supplies static metadata, read by the DataObjectLightFixture member names, so the
            // fixture type's fields must use those same names.
            DataObjectLightFixture dataObjectLightFixture = System.Activator.CreateInstance(typeof(DataObjectLightFixture)) as DataObjectLightFixture;

            dataObjectLightFixture.Initialize();
            dataObjectLightFixture.VendorName = lightType.GetField(nameof(DataObjectLightFixture.VendorName)).GetValue(null).ToString();
            dataObjectLightFixture.DeviceName = lightType.GetField(nameof(DataObjectLightFixture.DeviceName)).GetValue(null).ToString();
            dataObjectLightFixture.GetSettingName().Value = "Light " + (LightFixtures.Count + 1).ToString() + " - " + dataObjectLightFixture.DeviceName;

            // Channels and editor visibility are set before the object is listed and announced, so
            // listeners see a complete fixture.
            SetLightFixtureOptions(dataObjectLightFixture, lightType);

            LightFixtures.Add(dataObjectLightFixture);

            ManagerObjects.OnObjectListModified(dataObjectLightFixture);

            return dataObjectLightFixture;
        }

        return null;
    }
    /// <summary>
    /// ChannelLabels is optional and no channels are added without it, but AttachPanEnable and
    /// AttachTiltEnable are read and unboxed to bool unconditionally, so every fixture type needs
    /// both.
    /// </summary>
    public void SetLightFixtureOptions(DataObjectLightFixture dataObjectLightFixture, System.Type lightType)
    {
        // Channels
        System.Reflection.FieldInfo channelLabels = lightType.GetField("ChannelLabels");
        if (channelLabels != null)
        {
            foreach (string label in (string[])channelLabels.GetValue(null))
            {
                dataObjectLightFixture.AddChannel(label);
            }
        }

        // Visible
        dataObjectLightFixture.GetSetting("deviceOrientation").ShowOnEditor = (bool)lightType.GetField("AttachPanEnable").GetValue(null) || (bool)lightType.GetField("AttachTiltEnable").GetValue(null);
        // The parent orientation setting is visible when either axis is, and each axis setting
        // follows its own flag.
        dataObjectLightFixture.GetSetting("deviceOrientationPan").ShowOnEditor = (bool)lightType.GetField("AttachPanEnable").GetValue(null);
        dataObjectLightFixture.GetSetting("deviceOrientationTilt").ShowOnEditor = (bool)lightType.GetField("AttachTiltEnable").GetValue(null);
    }

    /// <summary>
    /// Wraps a light already in the scene; a light type outside the four cases leaves the result
    /// null, which is returned without adding anything.
    /// </summary>
    public DataObject AddLightFixture(HDAdditionalLightData hdAdditionalLightData)
    {
        DataObjectLightSystem dataObjectLightSystem = null;
        switch (hdAdditionalLightData.type)
        {
            case HDLightType.Area:
                dataObjectLightSystem = System.Activator.CreateInstance(typeof(DataSystemLightArea)) as DataObjectLightSystem;
                break;
            case HDLightType.Directional:
                dataObjectLightSystem = System.Activator.CreateInstance(typeof(DataSystemLightDirectionnal)) as DataObjectLightSystem;
                break;
            case HDLightType.Point:
                dataObjectLightSystem = System.Activator.CreateInstance(typeof(DataSystemLightPoint)) as DataObjectLightSystem;
                break;
            case HDLightType.Spot:
                dataObjectLightSystem = System.Activator.CreateInstance(typeof(DataSystemLightSpot)) as DataObjectLightSystem;
                break;
        }
        if (dataObjectLightSystem != null)
        {
            dataObjectLightSystem.Initialize();
            // Unlike the type-based overload, the name comes from the scene object rather than a
            // numbered label.
            dataObjectLightSystem.GetSettingName().Value = hdAdditionalLightData.gameObject.name;
            dataObjectLightSystem.Lights = new Light[] { hdAdditionalLightData.GetComponent<Light>() };
            dataObjectLightSystem.HDLights = new HDAdditionalLightData[] { hdAdditionalLightData };
            dataObjectLightSystem.GameObject = hdAdditionalLightData.gameObject;
            // Lights, HDLights and GameObject are assigned first so that settings and properties
            // can be read back from the existing object.
            dataObjectLightSystem.SetSettingsFromObject();
            dataObjectLightSystem.SetPropertiesFromObject();

            LightFixtures.Add(dataObjectLightSystem);
            ManagerObjects.OnObjectListModified(dataObjectLightSystem);
        }

        return dataObjectLightSystem;
    }

    /// <summary>
    /// Load all light fixtures.
    /// </summary>
    public void LoadLightFixtures(ObjectsLoaded objectsLoadedCallBack)
    {
        // Only entries with Loaded false are processed, so calling this again skips lights that
        // are already in the scene.
        List<DataObjectLight> dataObjectLights = LightFixtures.FindAll(dataItem => !dataItem.Loaded);

        // Progression
        List<string> names = new();
        foreach (DataObject dataObject in dataObjectLights)
        {
            names.Add(dataObject.GetSettingName().Value);
        }
        ManagerUI.ProgressionBox.SetSubSteps("Light Fixtures", names);

        // The counter is set before any load starts; each load callback decrements it, and with an
        // empty list it is zero, so the coroutine calls back without waiting for any fixture.
        lightFixturesToLoad = dataObjectLights.Count;

        foreach (DataObject dataObject in dataObjectLights)
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Light Fixtures", dataObject.GetSettingName().Value);
            LoadLightFixture(dataObject as DataObjectLight, delegate (DataObject dataObjectLoaded) {
                ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Light Fixtures", dataObjectLoaded.GetSettingName().Value, 1);
                lightFixturesToLoad--;
            });
        }

        // LoadLightFixture invokes its callback before returning, so the counter may already be
        // zero here; the coroutine still performs the final callback.
        StartCoroutine(WaitAllLightFixturesLoaded(objectsLoadedCallBack));
    }

    /// <summary>
    /// Shared between LoadLightFixtures and the coroutine; an overlapping second call would
    /// overwrite it.
    /// </summary>
    private int lightFixturesToLoad;
    private IEnumerator WaitAllLightFixturesLoaded(ObjectsLoaded objectsLoadedCallBack)
    {
        yield return new WaitWhile(() => lightFixturesToLoad > 0);
        objectsLoadedCallBack();
    }

    /// <summary>
    /// Load a light fixture.
    /// </summary>
    /// <param name="dataObjectLight">DataObjectLight loaded from the file.</param>
    public void LoadLightFixture(DataObjectLight dataObjectLight, ObjectLoaded objectLoadedCallBack)
    {
        dataObjectLight.Loaded = false;

        if (dataObjectLight.Imported)
        {
            // An imported object's existing scene object is destroyed so the prefab instance
            // created below takes its place.
            Destroy(dataObjectLight.GameObject);
        }

        // Deleted entries are not instantiated, but they are still marked loaded, announced and
        // passed to the callback, so the countdown still reaches zero.
        if (!dataObjectLight.Deleted)
        {
            string vendorName = dataObjectLight.GetVendorName();
            string deviceName = dataObjectLight.GetDeviceName();

            // The device name appears twice: vendor "A" and device "B" give
            // "Objects/Lights/A/B/B".
            string pathLight = "Objects/Lights/" + vendorName + "/" + deviceName + "/" + deviceName;

            Debug.Log("Lighth >> " + pathLight);
            dataObjectLight.GameObject = Instantiate(Resources.Load(pathLight) as GameObject);
            dataObjectLight.GameObject.name = dataObjectLight.GetSettingName().Value;

            // Collects every Light and HD light data component in the prefab hierarchy, not only
            // those on the root.
            dataObjectLight.Lights = dataObjectLight.GameObject.GetComponentsInChildren<Light>();
            dataObjectLight.HDLights = dataObjectLight.GameObject.GetComponentsInChildren<HDAdditionalLightData>();

            // The test requires the exact type, so only plain DataObjectLightFixture entries get
            // their LightFixture component bound and initialized.
            if (dataObjectLight.GetType() == typeof(DataObjectLightFixture)) {
                (dataObjectLight as DataObjectLightFixture).LightFixture = dataObjectLight.GameObject.GetComponent<LightFixture>();
                (dataObjectLight as DataObjectLightFixture).LightFixture.Initialize();
            }

            dataObjectLight.GameObject.transform.parent = transform;

            // The transform is applied before settings and properties are pushed to the scene
            // object.
            dataObjectLight.SetObjectPropertyTransform();

            dataObjectLight.UpdateObjectSettings();
            dataObjectLight.UpdateObjectProperties();

            // Passing the data object's Id ties selection of the scene object back to this entry.
            dataObjectLight.GameObject.GetComponent<SelectableObject>().Initialise(dataObjectLight.Id);
        }

        dataObjectLight.Loaded = true;

        ManagerObjects.OnObjectListModified(dataObjectLight);
        objectLoadedCallBack(dataObjectLight);
    }

    /// <summary>
    /// Set the new partameter of a LightFixture DataObject.
    /// </summary>
    /// <param name="dataObjectLightFixtureId">LightFixture DataObject Id.</param>
    /// <param name="dataParameter">Updated value.</param>
    public void SetDataObjectLightFixtureSetting(System.Guid dataObjectLightFixtureId, DataParameter dataParameter)
    {
        // The stored setting is updated first, then the same parameter is applied to the scene
        // object.
        DataObjectLight dataObjectLight = ManagerObjects.GetDataObject(dataObjectLightFixtureId) as DataObjectLight;
        dataObjectLight.GetSetting(dataParameter.Name).SetValue(dataParameter);
        dataObjectLight.SetObjectSetting(dataParameter);
    }

    public void SetDataObjectLightFixtureValue(System.Guid dataObjectLightFixtureId, DataParameter dataParameter)
    {
        // Same two-step pattern as the setting update, using the property collection instead.
        DataObjectLight dataObjectLight = ManagerObjects.GetDataObject(dataObjectLightFixtureId) as DataObjectLight;
        dataObjectLight.GetProperty(dataParameter.Name).SetValue(dataParameter);
        dataObjectLight.SetObjectProperty(dataParameter);
    }
}
