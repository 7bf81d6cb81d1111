using System;
using System.Xml.Serialization;
using UnityEngine;

namespace TalteTix
{
    /// <summary>
    /// Container for backup data. 
    /// </summary>
    public class DataProject : DataItem
    {
        /// <summary>
        /// Indicates if the project is a template
        /// </summary>
        public bool IsTemplate { get; set; }
        /// <summary>
        /// Indicates if the project is write protected (cannot be saved)
        /// </summary>
        public bool WriteProtected { get; set; }
        /// <summary>
        /// Indicates if the project is created for analysis and will not be saved.
        /// </summary>
        [XmlIgnoreAttribute]
        public bool TempProject { get; set; }

        public DataProject() { }

        public override void Initialize()
        {
            base.Initialize();

            Settings.Add(new DataParameterString("ApplicationVersion", "applicationVersion", Application.version, false));
            Settings.Add(new DataParameterGuid("Control Panel Layout Id", "controlPanelLayoutId", Guid.Empty));
            Settings.Add(new DataParameterVector3("Editor camera position", "editorCameraPosition", Vector3.zero));
            Settings.Add(new DataParameterVector3("Editor camera target position", "editorCameraTargetPosition", Vector3.zero));
        }

        /// <summary>
        /// Get the field of the setting "controlPanelLayoutId" in the project data.
        /// </summary>
        /// <returns>The field as DataParameterGuid.</returns>
        public DataParameterGuid GetSettingControlPanelLayoutId()
        {
            return GetSetting("controlPanelLayoutId") as DataParameterGuid;
        }

        /// <summary>
        /// Get the field of the setting "editorCameraPosition" in the project data.
        /// </summary>
        /// <returns>The field as DataParameterVector3.</returns>
        public DataParameterVector3 GetSettingEditorCameraPosition()
        {
            return GetSetting("editorCameraPosition") as DataParameterVector3;
        }

        /// <summary>
        /// Get the field of the setting "editorCameraTargetPosition" in the project data.
        /// </summary>
        /// <returns>The field as DataParameterVector3.</returns>
        public DataParameterVector3 GetSettingEditorCameraTargetPosition()
        {
            return GetSetting("editorCameraTargetPosition") as DataParameterVector3;
        }
    }
}
