/*
 * Describes an output to a screen. Initialize names it and adds a target-display list holding only
 * "Main display", which starts selected. GetTargetDisplayIndex returns the selected list index,
 * which is 0 at first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalteTix
{
    public class DataOutputDisplay : DataOutput
    {
        public DataOutputDisplay() : base()
        {

        }

        public DataOutputDisplay(Guid MixerId) : base(MixerId)
        {

        }

        public override void Initialize()
        {
            base.Initialize();

            GetSettingName().Value = "Display output";

            Settings.Add(new DataParameterList("Display Target", "targetDisplay", new List<string>() { "Main display" }, 0));
        }

        public int GetTargetDisplayIndex()
        {
            return GetSettingTargetDisplay().Value;
        }

        public DataParameterList GetSettingTargetDisplay()
        {
            return GetSetting("targetDisplay") as DataParameterList;
        }
    }
}
