/*
 * Connects external control input, DMX universes and MIDI controller values, to properties of
 * scene objects and materials. The public Links list holds the saved link descriptions, and the
 * private links list holds the runtime Link objects built from them by LoadLink. Each runtime Link
 * resolves its target parameter, or every item of a parameter group, into a flat array of
 * channels. On each Update call while Initialized, every Link samples its input source, converts
 * the samples to 0..1 values and writes them through the chosen response curve into the target
 * DataItem. LinkListChanged is raised after a link is loaded or deleted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using TalteTix;

public class ManagerLinks : Manager
{
    /// <summary>
    /// Saved link descriptions, which can exist here without a runtime Link until LoadLinks or
    /// LoadLink builds one.
    /// </summary>
    public List<DataLink> Links;
    /// <summary>
    /// Runtime Link objects that are polled in Update; each one refers back to its DataLink through
    /// Link.DataLink.
    /// </summary>
    private List<Link> links;

    public event EventHandler LinkListChanged;

    public override void Initialize()
    {
        base.Initialize();

        Links = new List<DataLink>();
        links = new List<Link>();

        Initialized = true;
    }

    /// <summary>
    /// Creates a link of the given type for one property of a data item and adds it to Links
    /// without loading it. Only DataLinkDMX and DataLinkMIDI are handled here.
    /// </summary>
    public DataLink AddLink(Guid dataItemId, string propertyName, Type linkType)
    {
        DataLink dataLink = null;

        if (linkType == typeof(DataLinkDMX))
        {
            dataLink = new DataLinkDMX();
        }
        else if (linkType == typeof(DataLinkMIDI))
        {
            dataLink = new DataLinkMIDI();
        }

        dataLink.Initialize();

        dataLink.GetSettingName().Value = "Link to " + propertyName + " from " + dataItemId;
        dataLink.GetSettingDataItemId().Value = dataItemId;
        dataLink.GetSettingPropertyName().Value = propertyName;

        Links.Add(dataLink);

        return dataLink;
    }

    /// <summary>
    /// Adds a clone of an existing link, retargeted at another data item; the property name and the
    /// other settings come from the source link.
    /// </summary>
    public DataLink AddLink(Guid dataItemId, DataLink dataLink)
    {
        DataLink clonedDataLink = dataLink.Clone() as DataLink;

        clonedDataLink.GetSettingDataItemId().Value = dataItemId;
        clonedDataLink.GetSettingName().Value = "Link to " + dataLink.GetPropertyName() + " from " + dataItemId;
        
        Links.Add(clonedDataLink);

        return clonedDataLink;
    }

    public void DeleteLinks()
    {
        // Walks backwards because DeleteLink removes each entry from Links while the loop is
        // running.
        for (int i = Links.Count - 1; i >= 0; i--)
        {
            DeleteLink(Links[i].Id);
        }
    }

    public void DeleteLink(Guid dataLinkId)
    {
        // Closes and drops the runtime Link first, so its events are unsubscribed and its
        // parameter is unmarked before the description goes away.
        UnloadLink(dataLinkId);

        DataLink dataLink = GetDataLink(dataLinkId);
        Links.Remove(dataLink);

        LinkListChanged?.Invoke(dataLink, null);
    }

    /// <summary>
    /// Puts a previously removed description back into Links and builds its runtime Link again
    /// straight away.
    /// </summary>
    public void RestoreLink(DataLink dataLink)
    {
        Links.Add(dataLink);
        
        LoadLink(dataLink);
    }

    public void LoadLinks()
    {
        // Only descriptions not yet loaded are processed, so calling this again skips links that
        // already have a runtime Link.
        List<DataLink> notLoadedLinks = Links.FindAll(dataItem => dataItem.Loaded == false);

        // The progression box is optional here: without it the links still load, just with no
        // progress display.
        if(ManagerUI.ProgressionBox != null)
        {
            List<string> subSteps = new List<string>();
            foreach(DataLink item in notLoadedLinks)
            {
                subSteps.Add(item.GetSettingName().Value);
            }
            ManagerUI.ProgressionBox.SetSubSteps("Links", subSteps);
        }
        
        foreach (DataLink dataLink in notLoadedLinks)
        {
            if (ManagerUI.ProgressionBox != null)
            {
                ManagerUI.ProgressionBox.SetCurrentProgressionStep("Links", dataLink.GetSettingName().Value);
            }
            
            LoadLink(dataLink);

            if (ManagerUI.ProgressionBox != null)
            {
                ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Links", dataLink.GetSettingName().Value, 1f);
            }
        }
    }

    /// <summary>
    /// Picks the runtime class by the exact type of the description and resolves the target
    /// parameter through GetProperty. Any other DataLink type yields no Link and is not marked
    /// Loaded, but LinkListChanged is still raised.
    /// </summary>
    public void LoadLink(DataLink dataLink)
    {
        Link link = null;
        if (dataLink.GetType() == typeof(DataLinkDMX))
        {
            link = new LinkDMX(this, dataLink, GetProperty(dataLink));
        }
        else if (dataLink.GetType() == typeof(DataLinkMIDI))
        {
            link = new LinkMIDI(this, dataLink, GetProperty(dataLink));
        }

        if(link != null)
        {
            dataLink.Loaded = true;
            links.Add(link);
        }

        LinkListChanged?.Invoke(dataLink, null);
    }

    public void UnloadLink(Guid dataLinkId)
    {
        // A missing id leaves link null, and List.Remove(null) then finds nothing and returns
        // false.
        Link link = links.Find(link => link.DataLink.Id == dataLinkId);
        if(link != null)
        {
            link.Close();
        }
        links.Remove(link);
    }

    /// <summary>
    /// Closing every Link also sets each DataLink.Loaded back to false, so the LoadLinks call that
    /// follows rebuilds all of them, including links whose settings have changed.
    /// </summary>
    public void ReloadLinks()
    {
        foreach (Link link in links)
        {
            link.Close();
        }
        links.Clear();

        LoadLinks();
    }

    public int GetDataLinkIndex(Guid dataLinkId)
    {
        return Links.FindIndex(dataLink => dataLink.Id == dataLinkId);
    }

    public DataLink GetDataLink(Guid dataLinkId)
    {
        return Links.Find(dataLink => dataLink.Id == dataLinkId);
    }

    public List<DataLink> GetDataLinks(Guid dataItemId)
    {
        return Links.FindAll(dataLink => dataLink.GetDataItemId() == dataItemId);
    }

    public DataLink GetDataLink(Guid dataItemId, string propertyName)
    {
        return Links.Find(dataLink => dataLink.GetDataItemId() == dataItemId && dataLink.GetPropertyName() == propertyName);
    }

    /// <summary>
    /// Searches objects first and then materials for the id. Returns null when neither has the item
    /// or the item has no property with that name.
    /// </summary>
    public DataParameter GetProperty(Guid dataItemId, string propertyName)
    {
        DataParameter property = null;

        DataItem dataItem = ManagerObjects.GetDataObject(dataItemId);
        if(dataItem == null)
        {
            dataItem = ManagerMaterials.GetDataMaterial(dataItemId);
        }
        if (dataItem != null)
        {
            property = dataItem.GetProperty(propertyName);
        }

        return property;
    }

    public DataParameter GetProperty(DataLink dataLink)
    {
        if(dataLink != null)
        {
            return GetProperty(dataLink.GetDataItemId(), dataLink.GetPropertyName());
        }

        return null;
    }

    public void Close()
    {
        Initialized = false;
    }
    
    /// <summary>
    /// Link updates are skipped entirely once Close has cleared Initialized.
    /// </summary>
    void Update()
    {
        if (Initialized)
        {
            foreach (Link link in links)
            {
                link?.Update();
            }
        }
    }

    void OnDestroy()
    {
        Close();
    }

    /// <summary>
    /// Base class for runtime links. A subclass fills NormalizedValues from its input source in
    /// Update and then calls SetPropertyValue, which writes them to the target only when NewValues
    /// is set.
    /// </summary>
    public abstract class Link
    {
        public ManagerLinks ManagerDataLink; 
        public DataLink DataLink;
        public DataItem DataItem;
        public DataParameter DataParameter;
        /// <summary>
        /// The parameters that receive values: either the single target parameter or every item of
        /// a group, in the order returned by GetGroupItems.
        /// </summary>
        public List<DataParameter> LinkedDataParameters;
        
        /// <summary>
        /// Sum of NumberOfChannels over LinkedDataParameters. For example, group items with 3 and 1
        /// channels give 4 channels in total.
        /// </summary>
        public int NumberOfLinkedChannels;
        public float[] NormalizedValues;
        /// <summary>
        /// Raw input value that maps to 1.0 once normalized.
        /// </summary>
        public float MaxValue;

        /// <summary>
        /// Dirty flag: set by new samples or by a curve change, and cleared after the values have
        /// been written to the target.
        /// </summary>
        public bool NewValues;

        DataLink.CurveTypes curveType;

        public Link(ManagerLinks managerDataLink, DataLink datalink, DataParameter dataParameter)
        {
            ManagerDataLink = managerDataLink;
            DataLink = datalink;
            DataParameter = dataParameter;

            // The target is searched among objects first and then among materials, in the same
            // order as GetProperty.
            DataItem = ManagerDataLink.ManagerObjects.GetDataObject(datalink.GetDataItemId());
            if(DataItem == null)
            {
                DataItem = ManagerDataLink.ManagerMaterials.GetDataMaterial(datalink.GetDataItemId());
            }

            if (DataParameter != null)
            {
                // Groups are driven channel by channel, and the curve-type setting is hidden in
                // the editor for them.
                if (DataParameter.GetType() == typeof(DataParameterGroup))
                {
                    LinkedDataParameters = DataItem.GetGroupItems(DataParameter.Name);
                    datalink.GetSettingCurveType().ShowOnEditor = false;
                }
                else
                {
                    LinkedDataParameters = new List<DataParameter>(new DataParameter[] { DataParameter });
                }

                // Nothing is set up when the parameter could not be resolved, so
                // LinkedDataParameters and NormalizedValues stay null in that case.
                DataParameter.Linked = true;

                foreach (DataParameter item in LinkedDataParameters)
                {
                    NumberOfLinkedChannels += item.NumberOfChannels;
                }

                NormalizedValues = new float[NumberOfLinkedChannels];

                NewValues = true;
                               
                DataLink.Loaded = true;
                
                // The curve is cached and refreshed through the ValueChanged event, so
                // SetPropertyValue never has to read the setting.
                SetCurveType();
                DataLink.GetSettingCurveType().ValueChanged += OnCurveTypeValueChanged;
            }
        }

        public abstract void Update();

        public void SetPropertyValue()
        {
            // The array is named after the curve, but it holds the output of whichever curve is
            // selected, including Linear.
            float[] exponentialValues = new float[NumberOfLinkedChannels];

            if (NewValues == true)
            {
                for (int i = 0; i < NumberOfLinkedChannels; i++)
                {
                    // Log and Exp both map 0 to 0 and 1 to 1 and are inverses of each other. For
                    // an input of 0.5, Log gives log10(5.5) ≈ 0.740 and Exp gives (10^0.5 − 1)/9 ≈
                    // 0.240.
                    switch(curveType)
                    {
                        case DataLink.CurveTypes.Linear:
                            exponentialValues[i] = NormalizedValues[i];
                            break;
                        case DataLink.CurveTypes.Log:
                            exponentialValues[i] = (float)Math.Log(1 + NormalizedValues[i] * 9, 10);
                            break;
                        case DataLink.CurveTypes.Exp:
                            exponentialValues[i] = (float)(Math.Pow(10, NormalizedValues[i]) - 1) / 9;
                            break;
                    }
                }

                // Splits the flat channel array across the parameters in order. With channel
                // counts 3 and 1, the first parameter gets values 0..2 and the second gets value
                // 3.
                int step = 0;
                for (int i = 0; i < LinkedDataParameters.Count; i++)
                {
                    float[] valuesForProperty = new float[LinkedDataParameters[i].NumberOfChannels];
                    Array.Copy(exponentialValues, step, valuesForProperty, 0, LinkedDataParameters[i].NumberOfChannels);    
                    DataItem.SetNormalizedProperty(LinkedDataParameters[i].Name, valuesForProperty);
                    step += LinkedDataParameters[i].NumberOfChannels;
                    
                    // After the normalized value is stored, the change is pushed to the scene
                    // object or to the material, depending on which base class the target item
                    // derives from.
                    if (DataItem.GetType().IsSubclassOf(typeof(DataObject)))
                    {
                        (DataItem as DataObject).SetObjectProperty(LinkedDataParameters[i]);
                    }
                    else if(DataItem.GetType().IsSubclassOf(typeof(DataMaterial)))
                    {
                        (DataItem as DataMaterial).SetMaterialProperty(LinkedDataParameters[i]);
                    }
                }

                NewValues = false;
            }
        }

        void SetCurveType()
        {
            curveType = DataLink.GetCurveType();
        }

        void OnCurveTypeValueChanged(object obj, EventArgs args)
        {
            SetCurveType();
            NewValues = true;
        }

        /// <summary>
        /// Undoes the constructor: unsubscribes from the curve setting, clears the parameter's
        /// Linked mark and marks the description as not loaded.
        /// </summary>
        public virtual void Close()
        {
            DataLink.GetSettingCurveType().ValueChanged -= OnCurveTypeValueChanged;

            if (DataParameter != null)
            {
                DataParameter.Linked = false;
            }
            DataLink.Loaded = false;
        }
    }

    public class LinkDMX : Link
    {
        int dmxUniverse;
        int dmxAddress;

        public LinkDMX(ManagerLinks managerDataLink, DataLink datalink, DataParameter dataParameter) : base(managerDataLink, datalink, dataParameter)
        {
            // DMX samples are bytes, so 255 maps to 1.0. For example, a sample of 128 becomes ≈
            // 0.502.
            MaxValue = 255;

            UpdateSettings();
            (DataLink as DataLinkDMX).GetSettingUniverse().ValueChanged += OnUniverseValueChanged;
            (DataLink as DataLinkDMX).GetSettingAddress().ValueChanged += OnAddressValueChanged;
        }

        void UpdateSettings()
        {
            dmxUniverse = (DataLink as DataLinkDMX).GetUniverse();
            dmxAddress = (DataLink as DataLinkDMX).GetAddress();
        }

        void OnUniverseValueChanged(object obj, EventArgs args)
        {
            UpdateSettings();
        }

        void OnAddressValueChanged(object obj, EventArgs args)
        {
            UpdateSettings();
        }

        public override void Update()
        {
            for (int i = 0; i < NumberOfLinkedChannels; i++)
            {
                // The address setting is 1-based, so address 1 reads index 0. The channels of a
                // multi-channel target come from consecutive addresses within one universe.
                float sample = ManagerDataLink.ManagerArtNet.DMXData[dmxUniverse][dmxAddress - 1 + i];
                // Only a changed sample sets NewValues, so an unchanged input skips the property
                // write.
                if (NormalizedValues[i] != (sample / MaxValue))
                {
                    NormalizedValues[i] = sample / MaxValue;
                    NewValues = true;
                }
            }

            SetPropertyValue();
        }

        public override void Close()
        {
            (DataLink as DataLinkDMX).GetSettingUniverse().ValueChanged -= OnUniverseValueChanged;
            (DataLink as DataLinkDMX).GetSettingAddress().ValueChanged -= OnAddressValueChanged;

            base.Close();
        }
    }

    public class LinkMIDI : Link
    {
        int midiChannel;
        int midiControlChange;

        public LinkMIDI(ManagerLinks managerDataLink, DataLink datalink, DataParameter dataParameter) : base(managerDataLink, datalink, dataParameter)
        {
            // MIDI samples are divided by 1, so each stored value is passed through unchanged.
            MaxValue = 1;

            UpdateSettings();
            (DataLink as DataLinkMIDI).GetSettingMidiChannel().ValueChanged += OnMidiChannelValueChanged;
            (DataLink as DataLinkMIDI).GetSettingMidiControlChange().ValueChanged += OnMidiControlChangeValueChanged;
        }

        void UpdateSettings()
        {
            midiChannel = (DataLink as DataLinkMIDI).GetMidiChannel();
            midiControlChange = (DataLink as DataLinkMIDI).GetMidiControlChange();
        }

        void OnMidiChannelValueChanged(object obj, EventArgs args)
        {
            UpdateSettings();
        }

        void OnMidiControlChangeValueChanged(object obj, EventArgs args)
        {
            UpdateSettings();
        }

        public override void Update()
        {
            for (int i = 0; i < NumberOfLinkedChannels; i++)
            {
                // The channel is 1-based and shifted down by one, while the control-change number
                // is used directly as the index of the first slot. Further channels read the
                // following controller numbers.
                float sample = ManagerDataLink.ManagerMidi.MIDIData[midiChannel - 1][midiControlChange + i];
                if (NormalizedValues[i] != (sample / MaxValue))
                {
                    NormalizedValues[i] = sample / MaxValue;
                    NewValues = true;
                }
            }

            SetPropertyValue();
        }

        public override void Close()
        {
            (DataLink as DataLinkMIDI).GetSettingMidiChannel().ValueChanged -= OnMidiChannelValueChanged;
            (DataLink as DataLinkMIDI).GetSettingMidiControlChange().ValueChanged -= OnMidiControlChangeValueChanged;

            base.Close();
        }
    }
}
