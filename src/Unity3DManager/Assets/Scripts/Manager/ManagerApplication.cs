// The application root on the scene object "System": owns the application settings and the common paths, and starts the managers before the first frame.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TalteTix
{
    public class ManagerApplication : Manager
    {
        public DataApplication DataApplication { get; private set; }

        public string CommonFilePath { get; private set; }
        public string ProjectTemplatesLocation { get; private set; }
        public string ProjectTemplateCommonPicturesLocation { get; private set; }
        public string ProjectTemplateCommonVideosLocation { get; private set; }

        private string settingsFilePath;

        #region Initialization

        private void Awake()
        {
            string applicationDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TalteTix");

            CommonFilePath = Path.Combine(applicationDirectory, "Common");
            ProjectTemplatesLocation = Path.Combine(applicationDirectory, "Project Templates");
            ProjectTemplateCommonPicturesLocation = Path.Combine(ProjectTemplatesLocation, "Common", "Pictures");
            ProjectTemplateCommonVideosLocation = Path.Combine(ProjectTemplatesLocation, "Common", "Videos");

            Directory.CreateDirectory(CommonFilePath);
            Directory.CreateDirectory(ProjectTemplateCommonPicturesLocation);
            Directory.CreateDirectory(ProjectTemplateCommonVideosLocation);

            settingsFilePath = Path.Combine(CommonFilePath, "Settings.xml");

            LoadSettings();
        }

        // Every Awake has run: the managers start here, all before the first frame's Update
        private void Start()
        {
            FindManagers();

            ManagerCommands.Initialize();
            ManagerUI.Initialize();
            ManagerShortcuts.Initialize();
            InitializeDevice(ManagerRemote);
            ManagerAddressables.Initialize();
            ManagerProject.Initialize();
            ManagerLinks.Initialize();
            ManagerTrackings.Initialize();
            InitializeDevice(ManagerArtNet);
            InitializeDevice(ManagerMidi);

            Initialized = true;

            string projectDirectory = DataApplication.ProjectDirectory;
            if (DataApplication.GetAutoLoadLastProject() && File.Exists(Path.Combine(projectDirectory, ManagerProject.DataFilesSubfolderName, "Project.xml")))
            {
                ManagerProject.LoadProject(projectDirectory);
            }
            else
            {
                ManagerProject.CreateTempProject();
                ManagerUI.RestoreWindows();
            }
        }

        // A device manager that fails to start (no network interface, no MIDI driver) does not stop the others
        private void InitializeDevice(Manager manager)
        {
            if (manager != null)
            {
                try
                {
                    manager.Initialize();
                }
                catch (Exception exception)
                {
                    Log(manager.GetType().Name + ": " + exception.Message);
                }
            }
        }

        #endregion

        #region Settings

        private void LoadSettings()
        {
            if (File.Exists(settingsFilePath))
            {
                try
                {
                    DataApplication = XmlFileOperation.Deserialize<DataApplication>(settingsFilePath);
                }
                catch (Exception exception)
                {
                    Log(exception.Message);
                }

                UpdateData(DataApplication);
            }

            if (DataApplication == null)
            {
                DataApplication = new DataApplication();
                DataApplication.Initialize();
            }

            SetLicense();
        }

        // The serial number and the activation key cannot be verified here: the application runs unlicensed,
        // in demo mode with the limits and features that a new DataApplication has, whatever the settings file says.
        private void SetLicense()
        {
            DataApplication unlicensed = new DataApplication();

            DataApplication.DemoMode = true;
            DataApplication.InputsLimit = unlicensed.InputsLimit;
            DataApplication.MediaPlayersLimit = unlicensed.MediaPlayersLimit;
            DataApplication.MixersLimit = unlicensed.MixersLimit;
            DataApplication.VirtualCamerasLimit = unlicensed.VirtualCamerasLimit;
            DataApplication.ImportEnable = unlicensed.ImportEnable;
            DataApplication.AnimationEnable = unlicensed.AnimationEnable;
            DataApplication.NdiEnable = unlicensed.NdiEnable;
            DataApplication.DeckLinkEnable = unlicensed.DeckLinkEnable;
            DataApplication.DmxEnable = unlicensed.DmxEnable;
            DataApplication.TrackingEnable = unlicensed.TrackingEnable;
        }

        // The settings changed during the session are kept for the next one
        private void OnDestroy()
        {
            SaveSettings();
        }

        public void SaveSettings()
        {
            try
            {
                XmlFileOperation.Serialize(DataApplication, settingsFilePath);
            }
            catch (Exception exception)
            {
                Log(exception.Message);
            }
        }

        // Drops the recent projects whose folder no longer holds a project
        public void CheckRecentProjectList()
        {
            if (DataApplication.RecentProjects.RemoveAll(project => !File.Exists(Path.Combine(project.Path, ManagerProject.DataFilesSubfolderName, "Project.xml"))) > 0)
            {
                SaveSettings();
            }
        }

        #endregion

        #region Data

        // Brings data read from a file written by an earlier version up to date: the settings and properties
        // that a new item of the same type has and the loaded item lacks are added to it
        public void UpdateData(object data)
        {
            if (data is IEnumerable<DataItem> dataItems)
            {
                foreach (DataItem item in dataItems)
                {
                    UpdateData(item);
                }
            }
            else if (data is DataItem dataItem)
            {
                DataItem newDataItem = Activator.CreateInstance(dataItem.GetType()) as DataItem;
                newDataItem.Initialize();

                foreach (DataParameter setting in newDataItem.Settings)
                {
                    if (dataItem.GetSetting(setting.Name) == null)
                    {
                        dataItem.Settings.Add(setting);
                    }
                }
                foreach (DataParameter property in newDataItem.Properties)
                {
                    if (dataItem.GetProperty(property.Name) == null)
                    {
                        dataItem.Properties.Add(property);
                    }
                }
            }
        }

        public void Log(string message)
        {
            Debug.LogError(message);
        }

        #endregion
    }
}
