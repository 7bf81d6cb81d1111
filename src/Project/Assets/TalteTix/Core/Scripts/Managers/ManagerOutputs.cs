/*
 * Keeps two linked lists: the output descriptions (DataOutput) for every mixer, and the live
 * Output instances built from them. AddOutput creates or reuses a description, LoadOutput builds a
 * live instance whose class matches the description's exact type, and Unload/Delete close
 * instances and drop descriptions. The Loaded flag on each description records whether a live
 * instance exists, and LateUpdate drives every live instance. Initialize must run first because it
 * creates both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Decklink;
using DeckLinkAPI;
using UnityEngine;
using TalteTix;

/// <summary>
/// Output manager.
/// </summary>
public partial class ManagerOutputs : Manager
{
    public DeckLinkManager DeckLinkManager;

    public Sprite SpriteDeviceAvailable;
    public Sprite SpriteDeviceBusy;

    /// <summary>
    /// List of output instances.
    /// </summary>
    public List<DataOutput> Outputs;

    /// <summary>
    /// Live instances, matched back to their descriptions through DataOutputId.
    /// </summary>
    private List<Output> outputs;

    /// <summary>
    /// Called when list of outputs is updated.
    /// </summary>
    public event EventHandler OutputListChanged;

    #region Manager

    public override void Initialize()
    {
        base.Initialize();

        Outputs = new List<DataOutput>();
        outputs = new List<Output>();

        Initialized = true;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Add output instance of type to mixer output list.
    /// </summary>
    /// <param name="outputType"></param>
    /// <param name="dataMixerId"></param>
    /// <returns></returns>
    public DataOutput AddOutput(Type outputType, Guid dataMixerId)
    {
        // At most one description per exact runtime type per mixer: asking twice for DataOutputNDI
        // on the same mixer returns the first one, and a subclass does not count as a match.
        DataOutput dataOutput = GetMixerOutputs(dataMixerId).Find(dataOutput => dataOutput.GetType() == outputType);

        if (dataOutput == null)
        {
            // The count is taken before the new description is added, so a mixer that already has
            // 2 outputs names this one "Output 3 - NDI"; both DeckLink types get the same suffix.
            string outputName = $"Output {GetMixerOutputs(dataMixerId).Count + 1}";

            if (outputType == typeof(DataOutputDisplay))
            {
                dataOutput = new DataOutputDisplay(dataMixerId);
                outputName += " - Display";
            }
            else if (outputType == typeof(DataOutputNDI))
            {
                dataOutput = new DataOutputNDI(dataMixerId);
                outputName += " - NDI";
            }
            else if (outputType == typeof(DataOutputDeckLink))
            {
                dataOutput = new DataOutputDeckLink(dataMixerId);
                outputName += " - DeckLink";
            }
            else if (outputType == typeof(DataOutputAvProDeckLink))
            {
                dataOutput = new DataOutputAvProDeckLink(dataMixerId);
                outputName += " - DeckLink";
            }

            // outputType must be one of the four types handled above, otherwise dataOutput is
            // still null here.
            dataOutput.Initialize();

            Outputs.Add(dataOutput);

            // No live instance is built and OutputListChanged is not raised; LoadOutput or
            // LoadOutputs must be called afterwards.
            dataOutput.GetSettingName().Value = outputName;
        }

        return dataOutput;
    }

    /// <summary>
    /// Add output data when loaded from exported data file.
    /// </summary>
    /// <param name="dataOutput"></param>
    public void AddOutput(DataOutput dataOutput)
    {
        // Unlike the other overload, this does no Initialize, naming, duplicate check or event;
        // LoadOutputs later picks the description up if Loaded is false.
        Outputs.Add(dataOutput);
    }

    /// <summary>
    /// Create Output type instance.
    /// </summary>
    /// <param name="dataOutputId">Output data id.</param>
    public void LoadOutput(Guid dataOutputId)
    {
        // The id must belong to an existing description; GetDataOutput returns null otherwise and
        // the type checks below would fail.
        DataOutput dataOutput = GetDataOutput(dataOutputId);
        Output output = null;

        if (dataOutput.GetType() == typeof(DataOutputDisplay))
        {
            output = new OutputDisplay(this, dataOutputId);
        }
        else if (dataOutput.GetType() == typeof(DataOutputNDI))
        {
            output = new OutputNDI(this, dataOutputId);
        }
        else if (dataOutput.GetType() == typeof(DataOutputDeckLink))
        {
            output = new OutputDeckLink(this, dataOutputId);
        }
        else if (dataOutput.GetType() == typeof(DataOutputAvProDeckLink))
        {
            output = new OutputAvProDeckLink(this, dataOutputId);
        }

        // A description of any other type leaves Loaded false and raises no event; on success the
        // description itself is the event sender.
        if (output != null)
        {
            outputs.Add(output);
            dataOutput.Loaded = true;
            OutputListChanged?.Invoke(dataOutput, null);
        }
    }

    /// <summary>
    /// Create outputs instances for none loaded datas, and update progression box.
    /// </summary>
    public void LoadOutputs()
    {
        // All pending names are registered as sub-steps first, then each one is marked fully done
        // (1) after its load, even when LoadOutput created nothing for it.
        List<DataOutput> outputsToLoadList = Outputs.FindAll(dataItem => !dataItem.Loaded);

        List<string> outputNames = new List<string>();
        foreach (DataOutput dataOutput in outputsToLoadList)
        {
            outputNames.Add(dataOutput.GetSettingName().Value);
        }

        ManagerUI.ProgressionBox.SetSubSteps("Outputs", outputNames);
        foreach (DataOutput dataOutput in outputsToLoadList)
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Outputs", dataOutput.GetSettingName().Value);

            LoadOutput(dataOutput.Id);

            ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Outputs", dataOutput.GetSettingName().Value, 1);
        }
    }

    /// <summary>
    /// Unload output instance.
    /// </summary>
    /// <param name="dataOutputId"></param>
    public void UnloadOutput(Guid dataOutputId)
    {
        // Works when no live instance exists: Loaded is still cleared, but the description itself
        // must exist.
        Output output = outputs.Find(output => output.DataOutputId == dataOutputId);

        if (output != null)
        {
            output.Close();
            outputs.Remove(output);
        }

        GetDataOutput(dataOutputId).Loaded = false;
    }

    /// <summary>
    /// Delete output data instance.
    /// </summary>
    /// <param name="outputId"></param>
    public void DeleteOutput(Guid outputId)
    {
        // Unload must come first because UnloadOutput looks the description up in Outputs, which
        // fails once it has been removed.
        UnloadOutput(outputId);

        DataOutput dataOutput = GetDataOutput(outputId);
        Outputs.Remove(dataOutput);

        OutputListChanged?.Invoke(dataOutput, null);
    }

    /// <summary>
    /// Delete and unload outputs.
    /// </summary>
    public void DeleteOutputs(Guid dataMixerId)
    {
        // GetMixerOutputs returns a new list, so removing from Outputs inside this loop does not
        // disturb the enumeration; the event's null sender marks a bulk change.
        foreach (DataOutput dataOutput in GetMixerOutputs(dataMixerId))
        {
            UnloadOutput(dataOutput.Id);

            Outputs.Remove(dataOutput);
        }

        OutputListChanged?.Invoke(null, null);
    }

    /// <summary>
    /// Delete and unload all outputs.
    /// </summary>
    public void DeleteOutputs()
    {
        // UnloadOutput only touches the live list and the Loaded flag, so enumerating Outputs
        // works; clearing waits until after the loop.
        foreach (DataOutput dataOutput in Outputs)
        {
            UnloadOutput(dataOutput.Id);
        }

        Outputs.Clear();

        OutputListChanged?.Invoke(null, null);
    }

    /// <summary>
    /// Find data output instance.
    /// </summary>
    /// <param name="outputId"></param>
    /// <returns></returns>
    public DataOutput GetDataOutput(System.Guid outputId)
    {
        return Outputs.Find(dataOutput => dataOutput.Id == outputId);
    }

    public List<DataOutput> GetMixerOutputs(Guid mixerId)
    {
        return Outputs.FindAll(dataOutput => dataOutput.MixerId == mixerId);
    }

    #endregion

    private void LateUpdate()
    {
        // The live list exists only after Initialize, so updates are skipped until then.
        if (Initialized)
        {
            // Output update
            foreach (Output output in outputs)
            {
                output.Update();
            }
        }
    }
}
