/*
 * Fills a toggle list with everything that can be added to the scene: the addressable catalog
 * contents, each primitive type, the light types and the dolly. Selecting an entry shows the input
 * fields that fit it, and the Add button turns the selected entry and the field values into a
 * ManagerCommands command. Each entry carries a DataAddressable, a PrimitiveTypes value or a Type,
 * and UpdateFields and AddLibraryObject branch on which of these it is. Initialize must run before
 * Close, because it creates the entry list that Close empties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TalteTix;

// The object library: the library objects of the opened catalogs, the primitives, the lights and light fixtures and the dolly.
// The chosen one is added with its array (count and spacing on three axes) and, for light fixtures, its DMX patch.
public class LibraryWindow : Window
{
    [SerializeField] private Transform contentLibraryListItems;
    [SerializeField] private ToggleGroup toggleGroupLibraryListItem;
    [SerializeField] private TMP_InputField inputFieldCountX;
    [SerializeField] private TMP_InputField inputFieldCountY;
    [SerializeField] private TMP_InputField inputFieldCountZ;
    [SerializeField] private TMP_InputField inputFieldSpacingX;
    [SerializeField] private TMP_InputField inputFieldSpacingY;
    [SerializeField] private TMP_InputField inputFieldSpacingZ;
    [SerializeField] private TMP_InputField inputFieldUniverse;
    [SerializeField] private TMP_InputField inputFieldStartAddress;
    [SerializeField] private Button buttonAdd;
    [SerializeField] private Texture2D defaultThumbnail;

    /// <summary>
    /// One entry per CreateListItem call, in build order; the Add button uses it to map the active
    /// toggle back to the item it carries.
    /// </summary>
    private List<LibraryListItem> libraryListItems;

    /// <summary>
    /// Types deriving from DataObjectLightSystem need a public static field named LightSystemType,
    /// and the others one named DeviceName; BuildLibraryList reads it by reflection, and GetField
    /// returns null for a missing field, so GetValue then throws.
    /// </summary>
    private static readonly Type[] lightTypes = new Type[]
    {
        typeof(DataSystemLightSpot), typeof(DataSystemLightPoint), typeof(DataSystemLightArea), typeof(DataSystemLightDirectionnal),
        typeof(RGBSpot), typeof(RGBWash), typeof(RGBLedBar), typeof(Procam), typeof(RGBSpotMovingHead), typeof(RGBWashMovingHead), typeof(Sharpy), typeof(Wonderd)
    };

    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback closeCallback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, closeCallback, fullScreenTargetNumber);

        libraryListItems = new List<LibraryListItem>();

        // Set without notify so no value-changed listener fires; the defaults are a single object
        // (1×1×1) with spacing 1.0, patched at universe 0, address 1.
        inputFieldCountX.SetTextWithoutNotify("1");
        inputFieldCountY.SetTextWithoutNotify("1");
        inputFieldCountZ.SetTextWithoutNotify("1");
        inputFieldSpacingX.SetTextWithoutNotify("1.0");
        inputFieldSpacingY.SetTextWithoutNotify("1.0");
        inputFieldSpacingZ.SetTextWithoutNotify("1.0");
        inputFieldUniverse.SetTextWithoutNotify("0");
        inputFieldStartAddress.SetTextWithoutNotify("1");

        buttonAdd.onClick.AddListener(() =>
        {
            // With no toggle on, this is null, no entry's Toggle matches it, and the click adds
            // nothing.
            Toggle toggleSelected = toggleGroupLibraryListItem.GetFirstActiveToggle();
            LibraryListItem libraryListItemSelected = libraryListItems.Find((item) => item.Toggle == toggleSelected);
            if (libraryListItemSelected != null)
            {
                AddLibraryObject(libraryListItemSelected.Item);
            }
        });

        BuildLibraryList();
        // With no selection, both array and patch are false, so all eight fields stay hidden until
        // an entry is activated.
        UpdateFields(null);

        Initialized = true;
    }

    private void BuildLibraryList()
    {
        foreach (DataAddressable dataAddressable in ManagerAddressables.DataAddressables.Contents)
            CreateListItem(dataAddressable, dataAddressable.GetName(), dataAddressable.Thumbnail);

        foreach (DataObjectMeshPrimitive.PrimitiveTypes primitiveType in Enum.GetValues(typeof(DataObjectMeshPrimitive.PrimitiveTypes)))
            CreateListItem(primitiveType, primitiveType.ToString(), defaultThumbnail);

        foreach (Type lightType in lightTypes)
        {
            // GetValue(null) reads a static field; its ToString becomes both the label and the
            // GameObject name.
            string deviceName = lightType.IsSubclassOf(typeof(DataObjectLightSystem)) ? lightType.GetField("LightSystemType").GetValue(null).ToString() : lightType.GetField("DeviceName").GetValue(null).ToString();
            CreateListItem(lightType, deviceName, defaultThumbnail);
        }

        CreateListItem(typeof(DataObjectDolly), "Dolly", defaultThumbnail);

        RebuildContentLayout();
    }

    private void CreateListItem<T>(T item, string label, Texture2D thumbnail)
    {
        // The item prefab is loaded from Resources and parented under the list content for every
        // entry.
        LibraryListItem libraryListItem = (Instantiate(Resources.Load("UI/Common/LibraryListItemGrid"), contentLibraryListItems) as GameObject).GetComponent<LibraryListItem>();
        libraryListItem.name = label;
        libraryListItem.Initialize(item, label, thumbnail, (activatedItem) =>
        {
            // Activating an entry only reshapes the fields; adding waits for the Add button, and
            // double-click does nothing.
            UpdateFields(activatedItem.Item);
        }, (doubleClickedItem) =>
        {
        });
        libraryListItem.Toggle.group = toggleGroupLibraryListItem;
        libraryListItems.Add(libraryListItem);
    }

    // Counts and spacing for primitives and lights, universe and start address for light fixtures
    private void UpdateFields(object item)
    {
        // Traced: a PrimitiveTypes value gives array true and patch false; typeof(DataObjectDolly)
        // gives both false; a light Type gives array true, and patch only if it derives from
        // LightFixture; a DataAddressable or null gives both false.
        bool array = item is DataObjectMeshPrimitive.PrimitiveTypes || (item is Type type && type != typeof(DataObjectDolly));
        bool patch = item is Type lightType && lightType.IsSubclassOf(typeof(LightFixture));

        foreach (TMP_InputField inputField in new TMP_InputField[] { inputFieldCountX, inputFieldCountY, inputFieldCountZ, inputFieldSpacingX, inputFieldSpacingY, inputFieldSpacingZ })
            inputField.gameObject.SetActive(array);

        inputFieldUniverse.gameObject.SetActive(patch);
        inputFieldStartAddress.gameObject.SetActive(patch);

        RebuildContentLayout();
    }

    private void AddLibraryObject(object item)
    {
        // All fields are read even when hidden, but each branch below passes on only those that
        // UpdateFields shows for that kind of item.
        Vector3 count = new Vector3(ReadInt(inputFieldCountX, 1), ReadInt(inputFieldCountY, 1), ReadInt(inputFieldCountZ, 1));
        Vector3 spacing = new Vector3(ReadFloat(inputFieldSpacingX), ReadFloat(inputFieldSpacingY), ReadFloat(inputFieldSpacingZ));

        // The addressable gets no array; a primitive passes its type with count and spacing; the
        // dolly is added alone; every other item, the light types, adds count, spacing, universe
        // and start address.
        if (item is DataAddressable dataAddressable)
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddAddressable(dataAddressable));
        }
        else if (item is DataObjectMeshPrimitive.PrimitiveTypes primitiveType)
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddObject(typeof(DataObjectMeshPrimitive), primitiveType, count, spacing));
        }
        else if ((item as Type) == typeof(DataObjectDolly))
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddObject(typeof(DataObjectDolly)));
        }
        else
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddObject(item as Type, count, spacing, ReadInt(inputFieldUniverse, 0), ReadInt(inputFieldStartAddress, 1)));
        }
    }

    private int ReadInt(TMP_InputField inputField, int defaultValue)
    {
        // Text that does not parse, such as "" or "2.5", gives the default; negative text such as
        // "-3" parses as is.
        return int.TryParse(inputField.text, out int value) ? value : defaultValue;
    }

    private float ReadFloat(TMP_InputField inputField)
    {
        // A comma counts as the decimal point: "1,5" becomes "1.5", parsed under the invariant
        // culture as 1.5; "1,000.5" becomes "1.000.5", fails, and gives 1.
        return float.TryParse(inputField.text.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 1f;
    }

    public override void Close()
    {
        // Each entry is closed before the list is cleared, and the base window closes last.
        foreach (LibraryListItem libraryListItem in libraryListItems)
            libraryListItem.Close();

        libraryListItems.Clear();

        base.Close();
    }
}
