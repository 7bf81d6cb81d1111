/*
 * Keeps the project's control-panel layouts and, for the layout whose id matches the project's
 * layout setting, one ControlPanelItem wrapper for each data item in that layout. LoadLayout
 * closes the old wrappers. It then either builds a default layout from the inputs, media players,
 * virtual cameras, mixers, animations and dollies that the other managers hold, or wraps the
 * stored items. Finally it subscribes to those managers' list-changed events, so panel items are
 * added or removed as project content changes. Each wrapper resolves its item's source and builds
 * a command line from that source's index in its manager. It then writes that command line and the
 * item's name into the matching entry of the current shortcut layout. Items must enter both the
 * layout and controlPanelItems so the two stay paired by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalteTix;

/// <summary>
/// Initialize must run before LoadLayout, because it creates the Layouts and controlPanelItems
/// lists that every other method here reads or appends to.
/// </summary>
public class ManagerControlPanel : Manager
{
    /// <summary>
    /// All layouts of the project. The current one is picked by currentLayoutId through List.Find,
    /// so with duplicate ids the first match wins, and an id with no match makes GetCurrentLayout
    /// return null.
    /// </summary>
    public List<TalteTix.DataControlPanelLayout> Layouts { get; set; }
    /// <summary>
    /// Copied from the project's layout-id setting at the start of each LoadLayout; nothing else in
    /// this class assigns it.
    /// </summary>
    public Guid currentLayoutId;

    /// <summary>
    /// False while a layout is being rebuilt or after DeleteLayouts, and true once LoadLayout has
    /// created every wrapper.
    /// </summary>
    public bool LayoutLoaded;

    /// <summary>
    /// Raised at the end of each LoadLayout with null EventArgs, after the wrappers and project
    /// listeners are in place.
    /// </summary>
    public event EventHandler LayoutChanged;

    /// <summary>
    /// Runtime companions of the current layout's items, matched to them by item id. Every path
    /// that adds an item to the layout also adds a wrapper here, and DeleteItem removes both.
    /// </summary>
    List<ControlPanelItem> controlPanelItems;

    /// <summary>
    /// Resolves the sibling managers first, because the add and listener methods read them, then
    /// starts with empty layout and wrapper lists.
    /// </summary>
    public override void Initialize()
    {
        FindManagers();

        Layouts = new List<TalteTix.DataControlPanelLayout>();

        controlPanelItems = new List<ControlPanelItem>();

        Initialized = true;
    }

    /// <summary>
    /// Rebuilds the runtime side of the current layout. It reads the layout id, creates a default
    /// layout when none exist, wraps every item, and then attaches the project listeners.
    /// </summary>
    public void LoadLayout()
    {
        // Cleared before the rebuild so that code reading it in the meantime sees the layout as
        // not ready.
        LayoutLoaded = false;

        // The old wrappers are closed before the id is re-read, so their listeners and shortcut
        // entries belong to the previous layout and are released first.
        UnloadLayout();

        currentLayoutId = ManagerProject.DataProject.GetSettingControlPanelLayoutId().Value;
        // Removing the handler before adding it keeps exactly one subscription, however many times
        // LoadLayout runs, including when the handler itself calls LoadLayout.
        ManagerProject.DataProject.GetSettingControlPanelLayoutId().ValueChanged -= OnControlPanelLayoutIdValueChanged;
        ManagerProject.DataProject.GetSettingControlPanelLayoutId().ValueChanged += OnControlPanelLayoutIdValueChanged;

        // With no stored layouts, a layout with id Guid.Empty is created and filled from project
        // content by AddAllItems. Otherwise each stored item of the current layout gets a wrapper,
        // and no items are generated.
        if (Layouts.Count == 0)
        {
            var layout = new TalteTix.DataControlPanelLayout { Id = Guid.Empty };
            layout.Initialize();
            Layouts.Add(layout);
            AddAllItems();
        }
        else
        {
            // Each wrapper constructor looks its item up again by id in the current layout,
            // resolves its source and binds its shortcut.
            foreach (TalteTix.DataControlPanelItem dataControlPanelItem in GetCurrentLayout().Items)
            {
                controlPanelItems.Add(new ControlPanelItem(this, dataControlPanelItem.Id));
            }
        }

        LayoutLoaded = true;

        // UnloadLayout detached these handlers at the start, so attaching them here leaves one
        // subscription per manager event.
        AddProjectChangedListenners();

        LayoutChanged?.Invoke(this, null);
    }

    /// <summary>
    /// Detaches the project listeners, closes each wrapper (removing its handlers and blanking its
    /// shortcut entry) and empties the wrapper list. The layout data in Layouts is left as it is.
    /// </summary>
    public void UnloadLayout()
    {
        RemoveProjectChangedListenners();
        foreach (ControlPanelItem controlPanelItem in controlPanelItems)
        {
            controlPanelItem.Close();
        }
        controlPanelItems.Clear();
    }

    /// <summary>
    /// Returns null when no layout has currentLayoutId. Most methods here call members on the
    /// result without a check.
    /// </summary>
    public TalteTix.DataControlPanelLayout GetCurrentLayout()
    {
        return Layouts.Find(layout => layout.Id == currentLayoutId);
    }

    public TalteTix.DataControlPanelLayout GetLayout(Guid layoutId)
    {
        return Layouts.Find(layout => layout.Id == layoutId);
    }

    /// <summary>
    /// After this, the next LoadLayout finds Layouts empty and builds a fresh default layout with
    /// id Guid.Empty.
    /// </summary>
    public void DeleteLayouts()
    {
        LayoutLoaded = false;
        UnloadLayout();
        Layouts.Clear();
    }

    /// <summary>
    /// A mixer type is built as the full six-item mixer block with generic "Mixer" names, and the
    /// returned item is the block's outer group, not the mixer item. Any other type is created by
    /// the layout and then wrapped.
    /// </summary>
    public TalteTix.DataControlPanelItem AddItem(Type itemType)
    {
        TalteTix.DataControlPanelItem item = null;

        if (itemType == typeof(TalteTix.DataControlPanelMixer))
        {
            item = AddMixerControlPanelItems(null);
        }
        else
        {
            item = GetCurrentLayout().AddItem(itemType);
            controlPanelItems.Add(new ControlPanelItem(this, item.Id));
        }

        return item;
    }

    /// <summary>
    /// Deleting a mixer first deletes, recursively, the five items listed in its SubElements (three
    /// groups and the cut and fade triggers). Each item's wrapper is closed before the layout drops
    /// the item, so its listeners and shortcut entry are released.
    /// </summary>
    public void DeleteItem(Guid itemId)
    {
        TalteTix.DataControlPanelItem dataControlPanelItem = GetCurrentLayout().GetItem(itemId);

        if (dataControlPanelItem.GetType() == typeof(TalteTix.DataControlPanelMixer))
        {
            foreach (Guid subElementGuid in (dataControlPanelItem as TalteTix.DataControlPanelMixer).SubElements)
            {
                DeleteItem(subElementGuid);
            }
        }

        // The wrapper may be absent. Close is then skipped, and List.Remove with null simply
        // returns false.
        ControlPanelItem managerControlPanelItem = controlPanelItems.Find(controlPanelItem => controlPanelItem.Item.Id == itemId);
        if (managerControlPanelItem != null)
            managerControlPanelItem.Close();
        controlPanelItems.Remove(managerControlPanelItem);

        GetCurrentLayout().DeleteItem(itemId);
    }

    /// <summary>
    /// Re-inserts a previously deleted item into the current layout at itemIndex and wraps it. How
    /// an index of -1 is placed is decided by the layout's RestoreItem.
    /// </summary>
    public void RestoreItem(TalteTix.DataControlPanelItem item, int itemIndex = -1)
    {
        // DeleteItem removed a mixer's old sub-elements, so a fresh block is built with source
        // null and positions [0] outer group, [1] monitor, [2] controls, [3] cut, [4] fade. The
        // restored mixer's SubElements, parent group and cut and fade ids are repointed to those
        // new ids, and the fresh mixer item at [5] is not used.
        if (item.GetType() == typeof(TalteTix.DataControlPanelMixer))
        {
            List<TalteTix.DataControlPanelItem> dataControlPanelItems = CreateMixerControlPanelItems(null);

            (item as TalteTix.DataControlPanelMixer).SubElements.Clear();
            (item as TalteTix.DataControlPanelMixer).SubElements.Add(dataControlPanelItems[0].Id);
            (item as TalteTix.DataControlPanelMixer).SubElements.Add(dataControlPanelItems[1].Id);
            (item as TalteTix.DataControlPanelMixer).SubElements.Add(dataControlPanelItems[2].Id);
            (item as TalteTix.DataControlPanelMixer).SubElements.Add(dataControlPanelItems[3].Id);
            (item as TalteTix.DataControlPanelMixer).SubElements.Add(dataControlPanelItems[4].Id);

            (item as TalteTix.DataControlPanelMixer).GetSettingGroupId().Value = dataControlPanelItems[1].Id;
            (item as TalteTix.DataControlPanelMixer).ControlPanelTriggerCutId = dataControlPanelItems[3].Id;
            (item as TalteTix.DataControlPanelMixer).ControlPanelTriggerFadeId = dataControlPanelItems[4].Id;

            // The five sub-elements go in at consecutive offsets and the mixer after them. For
            // example, itemIndex 3 puts them at 3 to 7 and the mixer at 8, while the default -1
            // gives -1 to 3 and 4.
            for (int i=0; i<5; i++)
            {
                GetCurrentLayout().RestoreItem(dataControlPanelItems[i], itemIndex + i);
                controlPanelItems.Add(new ControlPanelItem(this, dataControlPanelItems[i].Id));
            }
            GetCurrentLayout().RestoreItem(item, itemIndex + 5);
            controlPanelItems.Add(new ControlPanelItem(this, item.Id));
            return;
        }

        // Non-mixer items are restored alone at the requested index and wrapped.
        GetCurrentLayout().RestoreItem(item, itemIndex);
        controlPanelItems.Add(new ControlPanelItem(this, item.Id));
    }

    /// <summary>
    /// Returns, in layout order, every item whose type derives from DataControlPanelTrigger, except
    /// the mixer cut and fade triggers, so macro triggers are included. This index space is the one
    /// GetTrigger uses.
    /// </summary>
    public List<TalteTix.DataControlPanelItem> GetTriggers()
    {
        return GetCurrentLayout().Items.FindAll(item => item.GetType().IsSubclassOf(typeof(TalteTix.DataControlPanelTrigger)) && item.GetType() != typeof(TalteTix.DataControlPanelTriggerCut) && item.GetType() != typeof(TalteTix.DataControlPanelTriggerFade));
    }

    /// <summary>
    /// A bounds-checked index into GetTriggers. With three triggers, indices 0 to 2 return an item,
    /// while -1 or 3 return null.
    /// </summary>
    public TalteTix.DataControlPanelTrigger GetTrigger(int triggerIndex)
    {
        List<TalteTix.DataControlPanelItem> dataControlPanelTriggers = GetTriggers();

        if (triggerIndex > -1 && triggerIndex < dataControlPanelTriggers.Count)
        {
            return dataControlPanelTriggers[triggerIndex] as TalteTix.DataControlPanelTrigger;
        }
        return null;
    }

    /// <summary>
    /// All five events share one handler, which dispatches on the runtime type of the sender.
    /// </summary>
    void AddProjectChangedListenners()
    {
        ManagerInputs.InputsListChanged += OnProjectContentChanged;
        ManagerMediaPlayers.MediaPlayersListChanged += OnProjectContentChanged;
        ManagerObjects.ObjectsListChanged += OnProjectContentChanged;
        ManagerMixers.MixersListChanged += OnProjectContentChanged;
        ManagerAnimations.AnimationListChanged += OnProjectContentChanged;
    }

    /// <summary>
    /// The null checks let this run from OnDestroy or UnloadLayout before the managers are found.
    /// Removing a handler that was never added does nothing, so it is harmless on the first load.
    /// </summary>
    void RemoveProjectChangedListenners()
    {
        if (ManagerInputs != null)
            ManagerInputs.InputsListChanged -= OnProjectContentChanged;
        if (ManagerMediaPlayers != null)
            ManagerMediaPlayers.MediaPlayersListChanged -= OnProjectContentChanged;
        if (ManagerObjects != null)
            ManagerObjects.ObjectsListChanged -= OnProjectContentChanged;
        if (ManagerMixers != null)
            ManagerMixers.MixersListChanged -= OnProjectContentChanged;
        if (ManagerAnimations != null)
            ManagerAnimations.AnimationListChanged -= OnProjectContentChanged;
    }

    /// <summary>
    /// Fills the default layout. Each media player gets a source, a transport bar and a trigger.
    /// Each virtual camera and input gets a source. Each animation and each dolly gets a transport
    /// bar and a trigger, and each mixer gets a mixer block. The order decides the auto-bound
    /// shortcut numbers. For example, with no other source items, two inputs and one media player
    /// get NumPad1, NumPad2 and NumPad3.
    /// </summary>
    void AddAllItems()
    {
        foreach (TalteTix.DataInput dataInput in ManagerInputs.Inputs)
        {
            AddControlPanelSource(dataInput);
        }

        foreach (TalteTix.DataMediaPlayer dataMediaPlayer in ManagerMediaPlayers.MediaPlayers)
        {
            AddControlPanelSource(dataMediaPlayer);
            AddControlPanelTransportBar(dataMediaPlayer);
            AddControlPanelTrigger(dataMediaPlayer);
        }

        foreach (TalteTix.DataObjectVirtualCamera dataVirtualCamera in ManagerObjectsVirtualCameras.VirtualCameras)
        {
            AddControlPanelSource(dataVirtualCamera);
        }

        // Mixer source buttons are added only when there are at least two mixers, while every
        // mixer gets its own mixer block in the next loop.
        if (ManagerMixers.Mixers.Count > 1)
        {
            foreach (TalteTix.DataMixer dataMixer in ManagerMixers.Mixers)
            {
                AddControlPanelSource(dataMixer);
            }
        }
        foreach (TalteTix.DataMixer dataMixer in ManagerMixers.Mixers)
        {
            AddMixerControlPanelItems(dataMixer);
        }

        foreach (TalteTix.DataAnimation dataAnimation in ManagerAnimations.Animations)
        {
            AddControlPanelTransportBar(dataAnimation);
            AddControlPanelTrigger(dataAnimation);
        }

        foreach (TalteTix.DataObjectDolly dataObjectDolly in ManagerObjectsDolly.Dollys)
        {
            AddControlPanelTransportBar(dataObjectDolly);
            AddControlPanelTrigger(dataObjectDolly);
        }

        // Run once after everything is added, so each named layout group is enabled only if at
        // least one matching item now exists.
        UpdateLayoutGroups();
    }

    /// <summary>
    /// The item is added to the layout and wrapped before the shortcut is set. The wrapper's
    /// shortcut listener is therefore already attached, and it moves the shortcut-layout entry to
    /// the new name when the auto-binding below assigns one.
    /// </summary>
    TalteTix.DataControlPanelItem AddControlPanelSource(TalteTix.DataItem source)
    {
        TalteTix.DataControlPanelSource dataControlPanelSource = CreateControlPanelSource(source);

        GetCurrentLayout().Items.Add(dataControlPanelSource);

        controlPanelItems.Add(new ControlPanelItem(this, dataControlPanelSource.Id));

        // The count includes the item just added, so the first nine source items get NumPad1 to
        // NumPad9, and the tenth and later ones get no shortcut. With auto-binding off, no
        // shortcut is assigned.
        if (GetCurrentLayout().GetAutoBinding())
        {
            List<TalteTix.DataControlPanelItem> dataControlPanelItems = GetCurrentLayout().Items.FindAll(item => item.GetType().IsSubclassOf(typeof(TalteTix.DataControlPanelSource)));
            int numberOfItems = dataControlPanelItems.Count;

            if (numberOfItems < 10)
            {
                dataControlPanelSource.GetSettingShortcut().Value = "NumPad" + numberOfItems.ToString();
            }
        }

        return dataControlPanelSource;
    }

    /// <summary>
    /// Same add-then-wrap order as AddControlPanelSource, so the auto-assigned key reaches the
    /// shortcut layout through the wrapper's listener.
    /// </summary>
    TalteTix.DataControlPanelItem AddControlPanelTrigger(TalteTix.DataItem source)
    {
        TalteTix.DataControlPanelTrigger dataControlPanelTrigger = CreateControlPanelTrigger(source);

        GetCurrentLayout().Items.Add(dataControlPanelTrigger);

        controlPanelItems.Add(new ControlPanelItem(this, dataControlPanelTrigger.Id));

        if (GetCurrentLayout().GetAutoBinding())
        {
            // Counts every trigger type except macros, including the one just added. Counts 1 to 9
            // become the plain digit keys "1" to "9", and larger counts get no shortcut.
            List<TalteTix.DataControlPanelItem> dataControlPanelItems = GetCurrentLayout().Items.FindAll(item => item.GetType().IsSubclassOf(typeof(TalteTix.DataControlPanelTrigger)) && item.GetType() != typeof(TalteTix.DataControlPanelTriggerMacro));
            int numberOfItems = dataControlPanelItems.Count;

            if (numberOfItems < 10)
            {
                dataControlPanelTrigger.GetSettingShortcut().Value = numberOfItems.ToString();
            }
        }

        return dataControlPanelTrigger;
    }

    /// <summary>
    /// Transport bars are added and wrapped but never get an auto-bound shortcut.
    /// </summary>
    TalteTix.DataControlPanelItem AddControlPanelTransportBar(TalteTix.DataItem source)
    {
        TalteTix.DataControlPanelItem dataControlPanelTransportBar = CreateControlPanelTransportBar(source);

        GetCurrentLayout().Items.Add(dataControlPanelTransportBar);

        controlPanelItems.Add(new ControlPanelItem(this, dataControlPanelTransportBar.Id));

        return dataControlPanelTransportBar;
    }

    /// <summary>
    /// Adds the six items of a mixer block in order and wraps each one. It returns the outer group,
    /// position [0], which AddItem passes back to its caller.
    /// </summary>
    TalteTix.DataControlPanelItem AddMixerControlPanelItems(TalteTix.DataItem source)
    {
        List<TalteTix.DataControlPanelItem> dataControlPanelItems = CreateMixerControlPanelItems(source);

        foreach (TalteTix.DataControlPanelItem item in dataControlPanelItems)
        {
            GetCurrentLayout().AddItem(item);
            controlPanelItems.Add(new ControlPanelItem(this, item.Id));
        }

        if (GetCurrentLayout().GetAutoBinding())
        {
            // The check runs after the new mixer item is added, so a count of 1 means this is the
            // layout's only mixer. Only then do its cut and fade triggers get NumPadEnter and
            // NumPadPlus, and later mixers get no keys.
            if (GetCurrentLayout().Items.FindAll(item => item.GetType() == typeof(TalteTix.DataControlPanelMixer)).Count == 1)
            {
                dataControlPanelItems[3].GetSettingShortcut().Value = "NumPadEnter";
                dataControlPanelItems[4].GetSettingShortcut().Value = "NumPadPlus";
            }
        }
        return dataControlPanelItems[0];
    }

    /// <summary>
    /// Deletes every panel item whose wrapper resolved to the given project object. A snapshot is
    /// taken first because DeleteItem removes entries from controlPanelItems while the loop runs.
    /// Wrappers of mixer groups and the cut and fade triggers have no Source, so they are removed
    /// through the mixer's SubElements inside DeleteItem rather than matched here.
    /// </summary>
    void UnloadItems(TalteTix.DataItem source)
    {
        List<ControlPanelItem> managerControlPanelItems;
        managerControlPanelItems = controlPanelItems.FindAll(controlPanelItem => controlPanelItem.Source != null && controlPanelItem.Source.Id == source.Id);

        for (int i = 0; i < managerControlPanelItems.Count; i++)
        {
            DeleteItem(managerControlPanelItems[i].Item.Id);
        }
    }

    /// <summary>
    /// Picks the source-button type and its named parent group from the project object's runtime
    /// type. Inputs match any DataInput subclass, while the other kinds must match exactly. Any
    /// other type yields null.
    /// </summary>
    TalteTix.DataControlPanelSource CreateControlPanelSource(TalteTix.DataItem source)
    {
        TalteTix.DataControlPanelSource dataControlPanelSource = null;
        TalteTix.DataControlPanelItem parentGroup = null;
        if (source.GetType() == typeof(TalteTix.DataObjectVirtualCamera))
        {
            dataControlPanelSource = new TalteTix.DataControlPanelSourceVirtualCamera();
            parentGroup = GetCurrentLayout().GetItem("Sources Virtual cameras");
        }
        else if (source.GetType() == typeof(TalteTix.DataMediaPlayer))
        {
            dataControlPanelSource = new TalteTix.DataControlPanelSourceMediaPlayer();
            parentGroup = GetCurrentLayout().GetItem("Sources Media players");
        }
        else if (source.GetType().IsSubclassOf(typeof(TalteTix.DataInput)))
        {
            dataControlPanelSource = new TalteTix.DataControlPanelSourceInput();
            parentGroup = GetCurrentLayout().GetItem("Sources: Inputs");
        }
        else if (source.GetType() == typeof(TalteTix.DataMixer))
        {
            dataControlPanelSource = new TalteTix.DataControlPanelSourceMixer();
            parentGroup = GetCurrentLayout().GetItem("Sources Mixers");
        }

        // The parent group is looked up by its name in the current layout. When no group has that
        // name, the item keeps its default group id.
        if (dataControlPanelSource != null)
        {
            dataControlPanelSource.Initialize();
            dataControlPanelSource.GetSettingSourceId().Value = source.Id;
            dataControlPanelSource.GetSettingName().Value = source.GetName();

            if (parentGroup != null)
                dataControlPanelSource.GetSettingGroupId().Value = parentGroup.Id;

            return dataControlPanelSource;
        }
        return null;
    }

    /// <summary>
    /// Animation and dolly transport bars share the "Controls Animations" group, and media-player
    /// bars use their own group. Any other source type yields null.
    /// </summary>
    TalteTix.DataControlPanelItem CreateControlPanelTransportBar(TalteTix.DataItem source)
    {
        TalteTix.DataControlPanelTransportBar dataControlPanelTransportBar = null;
        TalteTix.DataControlPanelItem parentGroup = null;
        if (source.GetType() == typeof(TalteTix.DataAnimation))
        {
            dataControlPanelTransportBar = new TalteTix.DataControlPanelTransportBarAnimation();
            parentGroup = GetCurrentLayout().GetItem("Controls Animations");
        }
        else if (source.GetType() == typeof(TalteTix.DataMediaPlayer))
        {
            dataControlPanelTransportBar = new TalteTix.DataControlPanelTransportBarMediaPlayer();
            parentGroup = GetCurrentLayout().GetItem("Controls Media players");
        }
        else if (source.GetType() == typeof(TalteTix.DataObjectDolly))
        {
            dataControlPanelTransportBar = new TalteTix.DataControlPanelTransportBarDolly();
            parentGroup = GetCurrentLayout().GetItem("Controls Animations");
        }

        if (dataControlPanelTransportBar != null)
        {
            dataControlPanelTransportBar.Initialize();
            dataControlPanelTransportBar.GetSettingSourceId().Value = source.Id;
            dataControlPanelTransportBar.GetSettingName().Value = source.GetName();

            if (parentGroup != null)
                dataControlPanelTransportBar.GetSettingGroupId().Value = parentGroup.Id;

            return dataControlPanelTransportBar;
        }
        return null;
    }

    /// <summary>
    /// With a source, this creates the trigger kind that matches the source, placed in its named
    /// group, and returns null for an unsupported type. With no source, it creates an ungrouped
    /// macro trigger.
    /// </summary>
    TalteTix.DataControlPanelTrigger CreateControlPanelTrigger(TalteTix.DataItem source = null)
    {
        TalteTix.DataControlPanelTrigger dataControlPanelTrigger = null;
        TalteTix.DataControlPanelItem parentGroup = null;
        if (source != null)
        {
            if (source.GetType() == typeof(TalteTix.DataAnimation))
            {
                dataControlPanelTrigger = new TalteTix.DataControlPanelTriggerAnimation();
                parentGroup = GetCurrentLayout().GetItem("Triggers Animations");
            }
            else if (source.GetType() == typeof(TalteTix.DataMediaPlayer))
            {
                dataControlPanelTrigger = new TalteTix.DataControlPanelTriggerMediaPlayer();
                parentGroup = GetCurrentLayout().GetItem("Triggers Media players");
            }
            else if (source.GetType() == typeof(TalteTix.DataObjectDolly))
            {
                dataControlPanelTrigger = new TalteTix.DataControlPanelTriggerDolly();
                parentGroup = GetCurrentLayout().GetItem("Triggers Animations");
            }
        }
        else
        {
            dataControlPanelTrigger = new TalteTix.DataControlPanelTriggerMacro();
        }

        if (dataControlPanelTrigger != null)
        {
            dataControlPanelTrigger.Initialize();
            if (source != null)
            {
                dataControlPanelTrigger.GetSettingSourceId().Value = source.Id;
                dataControlPanelTrigger.GetSettingName().Value = source.GetName();
            }
            else
            {
                // Counted before the new macro is added to the layout. With two macros already
                // present, the new one is named "Macro 3".
                int macroNb = GetCurrentLayout().Items.FindAll(item => item.GetType() == typeof(TalteTix.DataControlPanelTriggerMacro)).Count + 1;
                dataControlPanelTrigger.GetSettingName().Value = "Macro " + macroNb.ToString();

            }

            if (parentGroup != null)
                dataControlPanelTrigger.GetSettingGroupId().Value = parentGroup.Id;

            return dataControlPanelTrigger;
        }
        return null;
    }

    /// <summary>
    /// Builds a mixer block whose list positions callers rely on: [0] outer group, [1] monitor
    /// group, [2] controls group, [3] cut trigger, [4] fade trigger, [5] mixer item. The monitor
    /// and controls groups sit in the outer group, the triggers in controls, and the mixer in
    /// monitor. Every item except the mixer has DeleteDisabled set, so only the mixer item itself
    /// is meant to be deleted. With a null source, names fall back to "Mixer".
    /// </summary>
    List<TalteTix.DataControlPanelItem> CreateMixerControlPanelItems(TalteTix.DataItem source)
    {
        List<TalteTix.DataControlPanelItem> items = new List<TalteTix.DataControlPanelItem>();

        TalteTix.DataControlPanelGroup groupControlPanelMixer = new TalteTix.DataControlPanelGroup();
        groupControlPanelMixer.Initialize();
        groupControlPanelMixer.DeleteDisabled = true;
        groupControlPanelMixer.PrivateGroup = true;
        if (source != null)
        {
            groupControlPanelMixer.GetSettingName().Value = source.GetName();
        }
        else
        {
            groupControlPanelMixer.GetSettingName().Value = "Mixer";
        }
        // The outer group is laid out horizontally with sub-groups, aligned to the top and
        // assigned the Mixer target div. Its alignment and group type are hidden from the editor.
        groupControlPanelMixer.GetSettingFitMode().Value = (int)TalteTix.GroupFitMode.Horizontal;
        groupControlPanelMixer.GetSettingAlignement().Value = (int)TalteTix.GroupAlignement.Top;
        groupControlPanelMixer.GetSettingGroupType().Value = (int)TalteTix.GroupType.HorizontalWithSubGroups;
        groupControlPanelMixer.GetSettingDivIndex().Value = (int)TalteTix.DIV_Target.Mixer;
        groupControlPanelMixer.GetSettingAlignement().ShowOnEditor = false;
        groupControlPanelMixer.GetSettingGroupType().ShowOnEditor = false;
        items.Add(groupControlPanelMixer);

        TalteTix.DataControlPanelGroup groupControlPanelMixerMonitor = new TalteTix.DataControlPanelGroup();
        groupControlPanelMixerMonitor.Initialize();
        groupControlPanelMixerMonitor.DeleteDisabled = true;
        groupControlPanelMixerMonitor.PrivateGroup = true;
        groupControlPanelMixerMonitor.GetSettingName().Value = "Monitor";
        groupControlPanelMixerMonitor.GetSettingAlignement().Value = (int)TalteTix.GroupAlignement.Top;
        groupControlPanelMixerMonitor.GetSettingFitMode().Value = (int)TalteTix.GroupFitMode.Horizontal;
        // The parent is fixed to the outer group and hidden from the editor, along with the name,
        // alignment, type and div settings, so the block's structure cannot be edited.
        groupControlPanelMixerMonitor.GetSettingGroupId().ShowOnEditor = false;
        groupControlPanelMixerMonitor.GetSettingGroupId().Value = groupControlPanelMixer.Id;
        groupControlPanelMixerMonitor.GetSettingName().ShowOnEditor = false;
        groupControlPanelMixerMonitor.GetSettingAlignement().ShowOnEditor = false;
        groupControlPanelMixerMonitor.GetSettingGroupType().ShowOnEditor = false;
        groupControlPanelMixerMonitor.GetSettingDivIndex().ShowOnEditor = false;
        items.Add(groupControlPanelMixerMonitor);

        TalteTix.DataControlPanelGroup groupControlPanelMixerControls = new TalteTix.DataControlPanelGroup();
        groupControlPanelMixerControls.Initialize();
        groupControlPanelMixerControls.DeleteDisabled = true;
        groupControlPanelMixerControls.PrivateGroup = true;
        groupControlPanelMixerControls.GetSettingName().Value = "Controls";
        groupControlPanelMixerControls.GetSettingAlignement().Value = (int)TalteTix.GroupAlignement.Top;
        // Unlike the horizontally fitted monitor group, the controls group fits vertically, so the
        // cut and fade buttons stack.
        groupControlPanelMixerControls.GetSettingFitMode().Value = (int)TalteTix.GroupFitMode.Vertical;
        groupControlPanelMixerControls.GetSettingGroupId().ShowOnEditor = false;
        groupControlPanelMixerControls.GetSettingGroupId().Value = groupControlPanelMixer.Id;
        groupControlPanelMixerControls.GetSettingName().ShowOnEditor = false;
        groupControlPanelMixerControls.GetSettingAlignement().ShowOnEditor = false;
        groupControlPanelMixerControls.GetSettingGroupType().ShowOnEditor = false;
        groupControlPanelMixerControls.GetSettingDivIndex().ShowOnEditor = false;
        items.Add(groupControlPanelMixerControls);

        TalteTix.DataControlPanelTriggerCut controlPanelMixerTriggerCut = new TalteTix.DataControlPanelTriggerCut();
        controlPanelMixerTriggerCut.Initialize();
        controlPanelMixerTriggerCut.DeleteDisabled = true;
        controlPanelMixerTriggerCut.GetSettingSourceId().ShowOnEditor = false;
        // The trigger is tied to the mixer only when a source is given. Its name is the source
        // name plus " Cut", or "Mixer Cut" when there is no source.
        if (source != null)
        {
            controlPanelMixerTriggerCut.GetSettingSourceId().Value = source.Id;
            controlPanelMixerTriggerCut.GetSettingName().Value = source.GetName() + " Cut";
        }
        else
        {
            controlPanelMixerTriggerCut.GetSettingName().Value = "Mixer Cut";
        }
        controlPanelMixerTriggerCut.GetSettingName().ShowOnEditor = false;
        controlPanelMixerTriggerCut.GetSettingAutoName().ShowOnEditor = false;
        controlPanelMixerTriggerCut.GetSettingGroupId().ShowOnEditor = false;
        controlPanelMixerTriggerCut.GetSettingGroupId().Value = groupControlPanelMixerControls.Id;
        items.Add(controlPanelMixerTriggerCut);

        TalteTix.DataControlPanelTriggerFade controlPanelMixerTriggerFade = new TalteTix.DataControlPanelTriggerFade();
        controlPanelMixerTriggerFade.Initialize();
        controlPanelMixerTriggerFade.DeleteDisabled = true;
        controlPanelMixerTriggerFade.GetSettingSourceId().ShowOnEditor = false;
        // Named after the source plus " Fade / Move", or "Mixer Fade / Move" when there is no
        // source. It is parented to the controls group next to the cut trigger.
        if (source != null)
        {
            controlPanelMixerTriggerFade.GetSettingSourceId().Value = source.Id;
            controlPanelMixerTriggerFade.GetSettingName().Value = source.GetName() + " Fade / Move";
        }
        else
        {
            controlPanelMixerTriggerFade.GetSettingName().Value = "Mixer Fade / Move";
        }
        controlPanelMixerTriggerFade.GetSettingName().ShowOnEditor = false;
        controlPanelMixerTriggerFade.GetSettingAutoName().ShowOnEditor = false;
        controlPanelMixerTriggerFade.GetSettingGroupId().ShowOnEditor = false;
        controlPanelMixerTriggerFade.GetSettingGroupId().Value = groupControlPanelMixerControls.Id;
        items.Add(controlPanelMixerTriggerFade);

        TalteTix.DataControlPanelMixer controlPanelMixer = new TalteTix.DataControlPanelMixer();
        controlPanelMixer.Initialize();
        // The mixer item gets the project mixer as its source only when one is given. Without a
        // source, its wrapper resolves no Source and leaves the cut and fade command lines alone.
        if (source != null)
        {
            controlPanelMixer.GetSettingSourceId().Value = source.Id;
            controlPanelMixer.GetSettingName().Value = source.GetName();
        }
        else
        {
            controlPanelMixer.GetSettingName().Value = "Mixer";
        }
        controlPanelMixer.GetSettingGroupId().ShowOnEditor = false;
        controlPanelMixer.GetSettingGroupId().Value = groupControlPanelMixerMonitor.Id;
        // Stored so the wrapper's UpdateCommandLineMixer can find the cut and fade items and write
        // their transition command lines.
        controlPanelMixer.ControlPanelTriggerCutId = controlPanelMixerTriggerCut.Id;
        controlPanelMixer.ControlPanelTriggerFadeId = controlPanelMixerTriggerFade.Id;
        // SubElements lists the first five items in list order. DeleteItem walks it to remove the
        // whole block, and RestoreItem rebuilds it in the same order.
        controlPanelMixer.SubElements.Add(groupControlPanelMixer.Id);
        controlPanelMixer.SubElements.Add(groupControlPanelMixerMonitor.Id);
        controlPanelMixer.SubElements.Add(groupControlPanelMixerControls.Id);
        controlPanelMixer.SubElements.Add(controlPanelMixerTriggerCut.Id);
        controlPanelMixer.SubElements.Add(controlPanelMixerTriggerFade.Id);
        items.Add(controlPanelMixer);

        return items;
    }

    /// <summary>
    /// Each named layout group that exists is enabled when at least one item of its matching type
    /// is in the layout, and disabled otherwise. Groups missing from the layout are skipped. A
    /// wrapper on a group reacts to the enable change by showing or hiding its GameObject.
    /// </summary>
    void UpdateLayoutGroups()
    {
        TalteTix.DataControlPanelItem layoutGroupControlPanelInput = GetCurrentLayout().GetItem("Sources: Inputs");
        if (layoutGroupControlPanelInput != null)
        {
            if (GetCurrentLayout().Items.FindAll(item => item.GetType() == typeof(TalteTix.DataControlPanelSourceInput)).Count > 0)
            {
                layoutGroupControlPanelInput.GetSettingEnable().Value = true;
            }
            else
            {
                layoutGroupControlPanelInput.GetSettingEnable().Value = false;
            }
        }

        TalteTix.DataControlPanelItem layoutGroupControlPanelMedia = GetCurrentLayout().GetItem("Sources Media players");
        if (layoutGroupControlPanelMedia != null)
        {
            if (GetCurrentLayout().Items.FindAll(item => item.GetType() == typeof(TalteTix.DataControlPanelSourceMediaPlayer)).Count > 0)
            {
                layoutGroupControlPanelMedia.GetSettingEnable().Value = true;
            }
            else
            {
                layoutGroupControlPanelMedia.GetSettingEnable().Value = false;
            }
        }

        TalteTix.DataControlPanelItem layoutGroupControlPanelVirtualCamera = GetCurrentLayout().GetItem("Sources Virtual cameras");
        if (layoutGroupControlPanelVirtualCamera != null)
        {
            if (GetCurrentLayout().Items.FindAll(item => item.GetType() == typeof(TalteTix.DataControlPanelSourceVirtualCamera)).Count > 0)
            {
                layoutGroupControlPanelVirtualCamera.GetSettingEnable().Value = true;
            }
            else
            {
                layoutGroupControlPanelVirtualCamera.GetSettingEnable().Value = false;
            }
        }

        TalteTix.DataControlPanelItem layoutGroupControlPanelMixerSource = GetCurrentLayout().GetItem("Sources Mixers");
        if (layoutGroupControlPanelMixerSource != null)
        {
            if (GetCurrentLayout().Items.FindAll(item => item.GetType() == typeof(TalteTix.DataControlPanelSourceMixer)).Count > 0)
            {
                layoutGroupControlPanelMixerSource.GetSettingEnable().Value = true;
            }
            else
            {
                layoutGroupControlPanelMixerSource.GetSettingEnable().Value = false;
            }
        }

        TalteTix.DataControlPanelItem layoutGroupControlPanelTriggerMedia = GetCurrentLayout().GetItem("Triggers Media players");
        if (layoutGroupControlPanelTriggerMedia != null)
        {
            if (GetCurrentLayout().Items.FindAll(item => item.GetType() == typeof(TalteTix.DataControlPanelTriggerMediaPlayer)).Count > 0)
            {
                layoutGroupControlPanelTriggerMedia.GetSettingEnable().Value = true;
            }
            else
            {
                layoutGroupControlPanelTriggerMedia.GetSettingEnable().Value = false;
            }
        }

        TalteTix.DataControlPanelItem layoutGroupControlPanelTriggerAnimation = GetCurrentLayout().GetItem("Triggers Animations");
        if (layoutGroupControlPanelTriggerAnimation != null)
        {
            // "Triggers Animations" is enabled by animation triggers or by dolly transport bars.
            // Dolly triggers are not counted here.
            if (GetCurrentLayout().Items.FindAll(item => item.GetType() == typeof(TalteTix.DataControlPanelTriggerAnimation)).Count > 0 || GetCurrentLayout().Items.FindAll(item => item.GetType() == typeof(TalteTix.DataControlPanelTransportBarDolly)).Count > 0)
            {
                layoutGroupControlPanelTriggerAnimation.GetSettingEnable().Value = true;
            }
            else
            {
                layoutGroupControlPanelTriggerAnimation.GetSettingEnable().Value = false;
            }
        }

        TalteTix.DataControlPanelItem layoutGroupControlPanelControlsMedia = GetCurrentLayout().GetItem("Controls Media players");
        if (layoutGroupControlPanelControlsMedia != null)
        {
            if (GetCurrentLayout().Items.FindAll(item => item.GetType() == typeof(TalteTix.DataControlPanelTransportBarMediaPlayer)).Count > 0)
            {
                layoutGroupControlPanelControlsMedia.GetSettingEnable().Value = true;
            }
            else
            {
                layoutGroupControlPanelControlsMedia.GetSettingEnable().Value = false;
            }
        }

        TalteTix.DataControlPanelItem layoutGroupControlPanelControlsAnimation = GetCurrentLayout().GetItem("Controls Animations");
        if (layoutGroupControlPanelControlsAnimation != null)
        {
            // "Controls Animations" is enabled by either animation or dolly transport bars,
            // matching the group that CreateControlPanelTransportBar assigns to both.
            if (GetCurrentLayout().Items.FindAll(item => item.GetType() == typeof(TalteTix.DataControlPanelTransportBarAnimation)).Count > 0 || GetCurrentLayout().Items.FindAll(item => item.GetType() == typeof(TalteTix.DataControlPanelTransportBarDolly)).Count > 0)
            {
                layoutGroupControlPanelControlsAnimation.GetSettingEnable().Value = true;
            }
            else
            {
                layoutGroupControlPanelControlsAnimation.GetSettingEnable().Value = false;
            }
        }
    }

    /// <summary>
    /// Returns only the direct children of the group in the current layout, not members of nested
    /// sub-groups.
    /// </summary>
    public List<TalteTix.DataControlPanelItem> GetGroupMembers(Guid groupId)
    {
        return GetCurrentLayout().Items.FindAll(item => item.GetGroupId() == groupId);
    }

    /// <summary>
    /// Hands the item's stored command line to the command manager. For a macro, that is all its
    /// commands joined with a newline after each one.
    /// </summary>
    public void ActionTrigger(Guid triggerId)
    {
        TalteTix.DataControlPanelItem trigger = GetCurrentLayout().GetItem(triggerId);

        ManagerCommands.ProcessCommandLine(trigger.GetCommandLine());
    }



    #region Listenners
    /// <summary>
    /// Any change to the project's layout-id setting triggers a full reload of the panel.
    /// </summary>
    void OnControlPanelLayoutIdValueChanged(object obj, EventArgs args)
    {
        LoadLayout();
    }
    /// <summary>
    /// The sender is the project object whose list changed. If its manager still finds it by id, it
    /// was added, and its panel items are created when the layout's AutoAdd is on. If not, it was
    /// removed, and its items are deleted. Each handled kind then refreshes the group enables and
    /// tells the layout its content changed. A null sender or any other type is ignored.
    /// </summary>
    void OnProjectContentChanged(object obj, EventArgs args)
    {
        if (obj != null)
        {
            if (obj.GetType().IsSubclassOf(typeof(TalteTix.DataInput)))
            {
                // Inputs are matched by subclass, the same way CreateControlPanelSource and
                // UpdateSource match them. The other kinds below must match their type exactly.
                if (ManagerInputs.GetDataInput((obj as TalteTix.DataInput).Id) != null)
                {
                    if (GetCurrentLayout().GetAutoAdd())
                        AddControlPanelSource(obj as TalteTix.DataInput);
                }
                else
                {
                    UnloadItems(obj as TalteTix.DataInput);
                }
                UpdateLayoutGroups();
                GetCurrentLayout().OnLayoutContentChanged();
                return;
            }

            if (obj.GetType() == typeof(TalteTix.DataMediaPlayer))
            {
                if (ManagerMediaPlayers.GetDataMediaPlayer((obj as TalteTix.DataMediaPlayer).Id) != null)
                {
                    if (GetCurrentLayout().GetAutoAdd())
                    {
                        AddControlPanelSource(obj as TalteTix.DataMediaPlayer);
                        AddControlPanelTransportBar(obj as TalteTix.DataMediaPlayer);
                        AddControlPanelTrigger(obj as TalteTix.DataMediaPlayer);
                    }
                }
                else
                {
                    UnloadItems(obj as TalteTix.DataMediaPlayer);
                }
                UpdateLayoutGroups();
                GetCurrentLayout().OnLayoutContentChanged();
                return;
            }

            if (obj.GetType() == typeof(TalteTix.DataObjectVirtualCamera))
            {
                if (ManagerObjectsVirtualCameras.GetDataVirtualCamera((obj as TalteTix.DataObjectVirtualCamera).Id) != null)
                {
                    if (GetCurrentLayout().GetAutoAdd())
                        AddControlPanelSource(obj as TalteTix.DataObjectVirtualCamera);
                }
                else
                {
                    UnloadItems(obj as TalteTix.DataObjectVirtualCamera);
                }
                UpdateLayoutGroups();
                GetCurrentLayout().OnLayoutContentChanged();
                return;
            }

            if (obj.GetType() == typeof(TalteTix.DataMixer))
            {
                if (ManagerMixers.GetDataMixer((obj as TalteTix.DataMixer).Id) != null)
                {
                    if (GetCurrentLayout().GetAutoAdd())
                    {
                        // The mixer count already includes the new mixer, so it gets a source
                        // button only when at least two mixers exist. It always gets its mixer
                        // block when AutoAdd is on.
                        if (ManagerMixers.Mixers.Count > 1)
                        {
                            AddControlPanelSource(obj as TalteTix.DataMixer);
                        }
                        AddMixerControlPanelItems(obj as TalteTix.DataMixer);
                    }
                }
                else
                {
                    UnloadItems(obj as TalteTix.DataMixer);
                }
                UpdateLayoutGroups();
                GetCurrentLayout().OnLayoutContentChanged();
                return;
            }

            if (obj.GetType() == typeof(TalteTix.DataAnimation))
            {
                if (ManagerAnimations.GetDataAnimation((obj as TalteTix.DataAnimation).Id) != null)
                {
                    if (GetCurrentLayout().GetAutoAdd())
                    {
                        AddControlPanelTransportBar(obj as TalteTix.DataAnimation);
                        AddControlPanelTrigger(obj as TalteTix.DataAnimation);
                    }
                }
                else
                {
                    UnloadItems(obj as TalteTix.DataAnimation);
                }
                UpdateLayoutGroups();
                GetCurrentLayout().OnLayoutContentChanged();
                return;
            }

            if (obj.GetType() == typeof(TalteTix.DataObjectDolly))
            {
                if (ManagerObjectsDolly.GetDataObjectDolly((obj as TalteTix.DataObjectDolly).Id) != null)
                {
                    if (GetCurrentLayout().GetAutoAdd())
                    {
                        AddControlPanelTransportBar(obj as TalteTix.DataObjectDolly);
                        AddControlPanelTrigger(obj as TalteTix.DataObjectDolly);
                    }
                }
                else
                {
                    UnloadItems(obj as TalteTix.DataObjectDolly);
                }
                UpdateLayoutGroups();
                GetCurrentLayout().OnLayoutContentChanged();
                return;
            }
        }
    }

    /// <summary>
    /// Called by Unity when the component is destroyed. It detaches this manager from the project
    /// list events.
    /// </summary>
    void OnDestroy()
    {
        RemoveProjectChangedListenners();
    }

    #endregion

    /// <summary>
    /// Runtime companion of one data item. It resolves the item's source, keeps its visibility,
    /// name and command line in step with its settings, and mirrors the command line and name into
    /// a shortcut-layout entry until Close.
    /// </summary>
    class ControlPanelItem
    {
        ManagerControlPanel managerControlPanel;
        /// <summary>
        /// The shortcut name the entry was last written under. ClearShortcut uses it to blank the
        /// old entry after the item's shortcut setting has already changed.
        /// </summary>
        string currentShortcutName;

        /// <summary>
        /// Resolved once, by id, from the current layout when the wrapper is constructed.
        /// </summary>
        public TalteTix.DataControlPanelItem Item { get; private set; }
        /// <summary>
        /// The project object the item controls. It is null for groups, mixer cut and fade triggers
        /// and macros, and when the source id is not found in its manager.
        /// </summary>
        public TalteTix.DataItem Source { get; private set; }

        /// <summary>
        /// The order matters. Item must exist before anything else, and Source must be resolved
        /// before the command line is built from it. The shortcut is written after the command line
        /// so it receives the current value, and listeners are attached last.
        /// </summary>
        public ControlPanelItem(ManagerControlPanel managerControlPanel, Guid dataControlPanelItemId)
        {
            this.managerControlPanel = managerControlPanel;

            Item = managerControlPanel.GetCurrentLayout().GetItem(dataControlPanelItemId);

            currentShortcutName = Item.GetShortcut();

            UpdateSource();
            SetVisibility();
            UpdateCommandLine();
            SetShortcut();

            AddAllListeners();
        }

        /// <summary>
        /// Does nothing when the item has no UI object. Otherwise the object's active state follows
        /// the item's Enable setting.
        /// </summary>
        void SetVisibility()
        {
            if (Item.ControlPanelItem != null)
            {
                Item.ControlPanelItem.gameObject.SetActive(Item.GetEnable());
            }
        }

        /// <summary>
        /// Writes the item's command line and name into the current shortcut layout's entry named
        /// currentShortcutName. When no entry has that name, nothing is written.
        /// </summary>
        void SetShortcut()
        {
            TalteTix.DataShortcutLayout.Shortcut shortcut = managerControlPanel.ManagerShortcuts.GetCurrentShortcutLayout().GetShortcut(currentShortcutName);
            if (shortcut != null)
            {
                shortcut.CommandLine = Item.GetCommandLine();
                shortcut.Affectation = Item.GetName();
            }
        }

        /// <summary>
        /// Picks the manager from the item's exact type and looks up the source id there. Mixer
        /// source buttons and the mixer item both resolve to a DataMixer, and three item kinds
        /// resolve to a media player. Every other type gets null.
        /// </summary>
        void UpdateSource()
        {
            if (Item.GetType() == typeof(TalteTix.DataControlPanelSourceVirtualCamera))
            {
                Source = managerControlPanel.ManagerObjectsVirtualCameras.GetDataVirtualCamera(Item.GetSourceId());
            }
            else if (Item.GetType() == typeof(TalteTix.DataControlPanelSourceMediaPlayer))
            {
                Source = managerControlPanel.ManagerMediaPlayers.GetDataMediaPlayer(Item.GetSourceId());
            }
            else if (Item.GetType() == typeof(TalteTix.DataControlPanelSourceInput))
            {
                Source = managerControlPanel.ManagerInputs.GetDataInput(Item.GetSourceId());
            }
            else if (Item.GetType() == typeof(TalteTix.DataControlPanelSourceMixer) || Item.GetType() == typeof(TalteTix.DataControlPanelMixer))
            {
                Source = managerControlPanel.ManagerMixers.GetDataMixer(Item.GetSourceId());
            }
            else if (Item.GetType() == typeof(TalteTix.DataControlPanelTransportBarAnimation) || Item.GetType() == typeof(TalteTix.DataControlPanelTriggerAnimation))
            {
                Source = managerControlPanel.ManagerAnimations.GetDataAnimation(Item.GetSourceId());
            }
            else if (Item.GetType() == typeof(TalteTix.DataControlPanelTransportBarMediaPlayer) || Item.GetType() == typeof(TalteTix.DataControlPanelTriggerMediaPlayer))
            {
                Source = managerControlPanel.ManagerMediaPlayers.GetDataMediaPlayer(Item.GetSourceId());
            }
            else if (Item.GetType() == typeof(TalteTix.DataControlPanelTransportBarDolly) || Item.GetType() == typeof(TalteTix.DataControlPanelTriggerDolly))
            {
                Source = managerControlPanel.ManagerObjectsDolly.GetDataObjectDolly(Item.GetSourceId());
            }
            else
            {
                Source = null;
            }
        }
        /// <summary>
        /// The checks are independent, so a type matching more than one runs each update. For a
        /// mixer item, the update writes the cut and fade triggers' command lines instead of its
        /// own.
        /// </summary>
        void UpdateCommandLine()
        {
            if (Item.GetType().IsSubclassOf(typeof(TalteTix.DataControlPanelSource)))
            {
                UpdateCommandLineSource();
            }

            if (Item.GetType().IsSubclassOf(typeof(TalteTix.DataControlPanelTrigger)))
            {
                UpdateCommandLineTrigger();
            }

            if (Item.GetType() == typeof(TalteTix.DataControlPanelMixer))
            {
                UpdateCommandLineMixer();
            }
        }

        /// <summary>
        /// Runs only while AutoName is on. The name follows the source's name, or becomes "---"
        /// when the source is gone.
        /// </summary>
        void UpdateName()
        {
            if (Item.GetAutoName())
            {
                if (Source != null)
                {
                    Item.GetSettingName().Value = Source.GetName();
                }
                else
                {
                    Item.GetSettingName().Value = "---";
                }
            }
        }

        /// <summary>
        /// The command line previews the source by its index in its manager. For example, an input
        /// at index 2 with trigger index 1 gives "setpreview: 0 input 2 trigger 1". A trigger index
        /// of -1 or less adds no suffix. Writing the property fires OnCommandLineChanged, which
        /// pushes the new line to the shortcut.
        /// </summary>
        void UpdateCommandLineSource()
        {
            TalteTix.DataControlPanelSource controlPanelSource = Item as TalteTix.DataControlPanelSource;
            int id;
            string commandLine = string.Empty;

            if (Source != null)
            {
                if (Source.GetType().IsSubclassOf(typeof(TalteTix.DataInput)))
                {
                    id = managerControlPanel.ManagerInputs.GetDataInputIndex(Source.Id);
                    commandLine = "setpreview: 0 input " + id.ToString();
                }
                else if (Source.GetType() == typeof(TalteTix.DataMediaPlayer))
                {
                    id = managerControlPanel.ManagerMediaPlayers.GetDataMediaPlayerIndex(Source.Id);
                    commandLine = "setpreview: 0 mediaplayer " + id.ToString();
                }
                else if (Source.GetType() == typeof(TalteTix.DataObjectVirtualCamera))
                {
                    id = managerControlPanel.ManagerObjectsVirtualCameras.GetDataVirtualCameraIndex(Source.Id);
                    commandLine = "setpreview: 0 virtualcamera " + id.ToString();
                }
                else if (Source.GetType() == typeof(TalteTix.DataMixer))
                {
                    id = managerControlPanel.ManagerMixers.GetDataMixerIndex(Source.Id);
                    commandLine = "setpreview: 0 mixer " + id.ToString();
                }
                if (controlPanelSource.GetTriggerIndex() > -1)
                {
                    commandLine += " trigger " + controlPanelSource.GetTriggerIndex().ToString();
                }
                Item.GetPropertyCommandLine().Value = commandLine;
            }
            else
            {
                Item.GetPropertyCommandLine().Value = "";
            }
        }

        void UpdateCommandLineTrigger()
        {
            TalteTix.DataControlPanelTrigger controlPanelTrigger = Item as TalteTix.DataControlPanelTrigger;
            int id;
            string commandLine = string.Empty;

            // Macros are handled before the Source check because they have no Source. Each command
            // is followed by a newline, so the commands "a" and "b" give "a\nb\n".
            if (Item.GetType() == typeof(TalteTix.DataControlPanelTriggerMacro))
            {
                foreach (TalteTix.DataParameterString commandLineLine in (Item as TalteTix.DataControlPanelTriggerMacro).Commands)
                {
                    commandLine += commandLineLine.Value + "\n";
                }
                controlPanelTrigger.GetPropertyCommandLine().Value = commandLine;
                return;
            }

            // A source trigger plays its source by index. For example, an animation at index 4
            // gives "animation: 4 play". Without a source, the command line is emptied.
            if (Source != null)
            {
                if (Source.GetType() == typeof(TalteTix.DataAnimation))
                {
                    id = managerControlPanel.ManagerAnimations.GetDataAnimationIndex(Source.Id);
                    commandLine = "animation: " + id.ToString() + " play";
                }
                else if (Source.GetType() == typeof(TalteTix.DataMediaPlayer))
                {
                    id = managerControlPanel.ManagerMediaPlayers.GetDataMediaPlayerIndex(Source.Id);
                    commandLine = "mediaplayer: " + id.ToString() + " play";
                }
                else if (Source.GetType() == typeof(TalteTix.DataObjectDolly))
                {
                    id = managerControlPanel.ManagerObjectsDolly.GetDataDollyIndex(Source.Id);
                    commandLine = "dolly: " + id.ToString() + " play";
                }

                controlPanelTrigger.GetPropertyCommandLine().Value = commandLine;
            }
            else
            {
                Item.GetPropertyCommandLine().Value = "";
            }
        }

        /// <summary>
        /// Writes into the cut and fade items rather than the mixer itself. For example, mixer
        /// index 1 gives "dotransition: 1 cut" and "dotransition: 1 fade " followed by the mixer
        /// duration as formatted by its ToString. Those items' own wrappers then push the new lines
        /// to their shortcuts.
        /// </summary>
        void UpdateCommandLineMixer()
        {
            if (Source != null)
            {
                int id = managerControlPanel.ManagerMixers.GetDataMixerIndex(Source.Id);

                TalteTix.DataControlPanelMixer mixer = Item as TalteTix.DataControlPanelMixer;

                TalteTix.DataControlPanelItem mixerTriggerCut = managerControlPanel.GetCurrentLayout().GetItem(mixer.ControlPanelTriggerCutId);
                TalteTix.DataControlPanelItem mixerTriggerFade = managerControlPanel.GetCurrentLayout().GetItem(mixer.ControlPanelTriggerFadeId);

                mixerTriggerCut.GetPropertyCommandLine().Value = "dotransition: " + id.ToString() + " cut";
                mixerTriggerFade.GetPropertyCommandLine().Value = "dotransition: " + id.ToString() + " fade " + mixer.GetDuration().ToString();
            }
            else
            {
                Item.GetPropertyCommandLine().Value = "";
            }
        }

        /// <summary>
        /// Blanks the command and label of the entry under the previously bound name, leaving the
        /// entry itself in the shortcut layout.
        /// </summary>
        void ClearShortcut()
        {
            TalteTix.DataShortcutLayout.Shortcut shortcut = managerControlPanel.ManagerShortcuts.GetCurrentShortcutLayout().GetShortcut(currentShortcutName);
            if (shortcut != null)
            {
                shortcut.CommandLine = string.Empty;
                shortcut.Affectation = string.Empty;
            }
        }

        /// <summary>
        /// Type-specific listeners for the trigger index, mixer duration and macro command list are
        /// added only for the matching item types. Every item also watches enable, source id, auto
        /// name, shortcut name and command line. The source name is watched only if a source was
        /// resolved, and OnSourceIdValueChanged moves that listener when the source changes.
        /// </summary>
        void AddAllListeners()
        {
            if (Item.GetType().IsSubclassOf(typeof(TalteTix.DataControlPanelSource)))
            {
                (Item as TalteTix.DataControlPanelSource).GetSettingTriggerIndex().ValueChanged += OnTriggerIndexValueChanged;
            }

            if (Item.GetType() == typeof(TalteTix.DataControlPanelMixer))
            {
                (Item as TalteTix.DataControlPanelMixer).GetPropertyDuration().ValueChanged += OnDurationValueChanged;
            }

            if (Item.GetType() == typeof(TalteTix.DataControlPanelTriggerMacro))
            {
                (Item as TalteTix.DataControlPanelTriggerMacro).CommandListChanged += OnCommandListChanged;
            }

            Item.GetSettingEnable().ValueChanged += OnEnableValueChanged;

            Item.GetSettingSourceId().ValueChanged += OnSourceIdValueChanged;

            Item.GetSettingAutoName().ValueChanged += OnAutoNameValueChanged;

            Item.GetSettingShortcut().ValueChanged += OnShortcutNameChanged;

            Item.GetPropertyCommandLine().ValueChanged += OnCommandLineChanged;

            if (Source != null)
            {
                Source.GetSettingName().ValueChanged += OnSourceNameValueChanged;
            }
        }

        /// <summary>
        /// Mirrors AddAllListeners handler for handler, so a closed wrapper no longer reacts to
        /// changes in its item or source.
        /// </summary>
        void RemoveAllListeners()
        {
            if (Item.GetType().IsSubclassOf(typeof(TalteTix.DataControlPanelSource)))
            {
                (Item as TalteTix.DataControlPanelSource).GetSettingTriggerIndex().ValueChanged -= OnTriggerIndexValueChanged;
            }

            if (Item.GetType() == typeof(TalteTix.DataControlPanelMixer))
            {
                (Item as TalteTix.DataControlPanelMixer).GetPropertyDuration().ValueChanged -= OnDurationValueChanged;
            }

            if (Item.GetType() == typeof(TalteTix.DataControlPanelTriggerMacro))
            {
                (Item as TalteTix.DataControlPanelTriggerMacro).CommandListChanged -= OnCommandListChanged;
            }

            Item.GetSettingEnable().ValueChanged -= OnEnableValueChanged;

            Item.GetSettingSourceId().ValueChanged -= OnSourceIdValueChanged;

            Item.GetSettingAutoName().ValueChanged -= OnAutoNameValueChanged;

            Item.GetSettingShortcut().ValueChanged -= OnShortcutNameChanged;

            Item.GetPropertyCommandLine().ValueChanged -= OnCommandLineChanged;

            if (Source != null)
            {
                Source.GetSettingName().ValueChanged -= OnSourceNameValueChanged;
            }
        }

        void OnEnableValueChanged(object obj, EventArgs args)
        {
            SetVisibility();
        }

        /// <summary>
        /// Unhooks the name listener from the old source before re-resolving, then hooks it onto
        /// the new source if there is one. The name and command line are then rebuilt from the new
        /// source.
        /// </summary>
        void OnSourceIdValueChanged(object obj, EventArgs args)
        {
            if (Source != null)
            {
                Source.GetSettingName().ValueChanged -= OnSourceNameValueChanged;
            }
            UpdateSource();
            if (Source != null)
            {
                Source.GetSettingName().ValueChanged += OnSourceNameValueChanged;
            }
            UpdateName();
            UpdateCommandLine();
        }

        void OnSourceNameValueChanged(object obj, EventArgs args)
        {
            UpdateName();
        }

        void OnAutoNameValueChanged(object obj, EventArgs args)
        {
            UpdateName();
        }

        void OnTriggerIndexValueChanged(object obj, EventArgs args)
        {
            UpdateCommandLine();
        }

        void OnCommandListChanged(object obj, EventArgs args)
        {
            UpdateCommandLine();
        }

        /// <summary>
        /// A duration change only affects the fade transition line, so only the mixer update runs.
        /// </summary>
        void OnDurationValueChanged(object obj, EventArgs args)
        {
            UpdateCommandLineMixer();
        }

        /// <summary>
        /// Blanks the entry under the old name, adopts the new name, then writes to the new entry.
        /// For example, changing NumPad1 to NumPad2 empties NumPad1 and fills NumPad2 with this
        /// item's command line and name.
        /// </summary>
        void OnShortcutNameChanged(object obj, EventArgs args)
        {
            ClearShortcut();

            currentShortcutName = Item.GetShortcut();

            SetShortcut();
        }

        /// <summary>
        /// Keeps the shortcut entry in step with every command-line rewrite, including those done
        /// by another item's wrapper, as UpdateCommandLineMixer does for the cut and fade triggers.
        /// </summary>
        void OnCommandLineChanged(object obj, EventArgs args)
        {
            SetShortcut();
        }

        /// <summary>
        /// Detaches every listener, then blanks the bound shortcut entry. The item's data and UI
        /// object are left as they are.
        /// </summary>
        public void Close()
        {
            RemoveAllListeners();
            ClearShortcut();
        }
    }
}
