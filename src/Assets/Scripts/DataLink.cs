/*
 * Holds the target of a link, a data item id and a property name, plus a curve type, with the name
 * setting hidden in the editor. The DMX and MIDI subclasses insert their own addressing settings
 * ahead of these. The typed getters read each value back by setting name.
 */
using System;
using System.Collections.Generic;

namespace TalteTix
{
    public class DataLink : DataItem
    {
        public enum CurveTypes
        {
            Linear,
            Log,
            Exp,
        };

        public DataLink() : base()
        {

        }


        public override void Initialize()
        {
            base.Initialize();

            // This lookup must follow base.Initialize, which creates the name setting.
            GetSettingName().ShowOnEditor = false;

            Settings.Add(new DataParameterGuid("Data Item Id", "dataItemId", Guid.Empty, false));
            Settings.Add(new DataParameterString("Property Name", "propertyName", "", false));
            // The options are the CurveTypes names in declaration order, so index 0 is Linear, 1
            // is Log and 2 is Exp. GetCurveType casts the stored index straight back to the enum.
            Settings.Add(new DataParameterList("Curve type", "curveType", new List<string>(Enum.GetNames(typeof(CurveTypes)))));
        }

        public Guid GetDataItemId()
        {
            return GetSettingDataItemId().Value;
        }

        public DataParameterGuid GetSettingDataItemId()
        {
            return GetSetting("dataItemId") as DataParameterGuid;
        }

        public string GetPropertyName()
        {
            return GetSettingPropertyName().Value;
        }

        public DataParameterString GetSettingPropertyName()
        {
            return GetSetting("propertyName") as DataParameterString;
        }

        public CurveTypes GetCurveType()
        {
            return (CurveTypes)GetSettingCurveType().Value;
        }

        public DataParameterList GetSettingCurveType()
        {
            return GetSetting("curveType") as DataParameterList;
        }
    }
}
