/*
 * Base for output entries: a DataItem tied to a mixer by MixerId, with a runtime Status that XML
 * serialization skips, and its name setting hidden from the editor.
 */
using System;
using UnityEngine;

namespace TalteTix
{
    public class DataOutput : DataItem
    {
        public Guid MixerId { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public string Status { get; set; }

        public DataOutput() : base()
        {
        }

        public DataOutput(Guid mixerId) : base()
        {
            MixerId = mixerId;
        }

        public override void Initialize()
        {
            base.Initialize();

            GetSettingName().ShowOnEditor = false;
        }
    }
}
