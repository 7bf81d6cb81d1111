/*
 * Describes an NDI output; beyond the DataOutput base, it only sets its display name.
 */
using System;
using UnityEngine;

namespace TalteTix
{
    public class DataOutputNDI : DataOutput
    {
        public DataOutputNDI() : base()
        {

        }

        public DataOutputNDI(Guid mixerId) : base(mixerId)
        {

        }

        public override void Initialize()
        {
            base.Initialize();

            GetSettingName().Value = "NDI output";
        }
    }
}
