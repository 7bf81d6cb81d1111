/*
 * Holds data for a mesh object: a list of material ids, an editable flag and a runtime-only
 * selected surface index. Material assignments are announced through NewDataMaterial, which
 * OnNewDataMaterial raises with this mesh as sender. SetObjectSetting maps the castShadows setting
 * onto the MeshRenderer's shadow casting mode, and Clone gives the copy its own MaterialIds list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TriLibCore.General;
using UnityEngine;

namespace TalteTix
{
    public class DataObjectMesh : DataObject
    {
        public List<Guid> MaterialIds { get; set; }

        /// <summary>
        /// Indicat that the object is editable.
        /// </summary>
        public bool Editable { get; set; }

        [XmlIgnore]
        public int SurfaceIndexSelected { get; set; }

        public event EventHandler<(int surfaceIndex, Guid dataMaterialId)> NewDataMaterial;

        public DataObjectMesh() : base()
        {
            MaterialIds = new List<Guid>();
            Editable = true;
        }

        public void OnNewDataMaterial(int surfaceIndex, Guid dataMaterialId)
        {
            NewDataMaterial?.Invoke(this, (surfaceIndex, dataMaterialId));
        }

        #region Data Object

        public override void SetObjectSetting(DataParameter setting)
        {
            Debug.Log(" name  " + (GameObject != null ? GameObject.name : ""));
            if (setting != null && GameObject != null)
            {
                // Only castShadows is handled here, and only when the GameObject has a
                // MeshRenderer: true maps to ShadowCastingMode.On and false to Off.
                if (setting.Name == "castShadows")
                {
                    if (GameObject.GetComponent<MeshRenderer>())
                    {
                        if ((setting as DataParameterBoolean).Value)
                            GameObject.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                        else
                            GameObject.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    }
                }
                else
                    base.SetObjectProperty(setting);
            }
        }

        public override DataItem Clone()
        {
            var dataObjectMesh = base.Clone() as DataObjectMesh;

            // A new list, so edits to the clone's ids leave this object's list unchanged.
            dataObjectMesh.MaterialIds = new List<Guid>(MaterialIds);

            return dataObjectMesh;
        }
        #endregion Data Object
    }
}
