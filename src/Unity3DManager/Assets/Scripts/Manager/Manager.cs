/*
 * Base component that gives scene scripts one place to reach the application's manager components.
 * Subclasses call Initialize, which runs FindManagers to look up each manager type with
 * GameObject.FindObjectOfType and cache it in a property that only this class can set. Every
 * property stays null until that lookup has run. A property also stays null if no active object of
 * that type is loaded at that moment.
 */
using UnityEngine;

namespace TalteTix
{
    public class Manager : MonoBehaviour
    {
        public bool Initialized = false;

        public ManagerApplication ManagerApplication { get; private set; }
        public ManagerUI ManagerUI { get; private set; }
        public ManagerCommands ManagerCommands { get; private set; }
        public ManagerShortcuts ManagerShortcuts { get; private set; }
        public ManagerRemote ManagerRemote { get; private set; }
        public ManagerAddressables ManagerAddressables { get; private set; }
        public ManagerProject ManagerProject { get; private set; }
        public ManagerInputs ManagerInputs { get; private set; }
        public ManagerTextures ManagerTextures { get; private set; }
        public ManagerMaterials ManagerMaterials { get; private set; }
        public ManagerMediaPlayers ManagerMediaPlayers { get; private set; }
        public ManagerObjects ManagerObjects { get; private set; }
        public ManagerObjectsGroups ManagerObjectsGroups { get; private set; }
        public ManagerObjectsMeshes ManagerObjectsMeshes { get; private set; }
        public ManagerObjectsLightFixtures ManagerObjectsLightFixtures { get; private set; }
        public ManagerObjectsVirtualCameras ManagerObjectsVirtualCameras { get; private set; }
        public ManagerObjectsTargets ManagerObjectsTargets { get; private set; }
        public ManagerObjectsDolly ManagerObjectsDolly { get; private set; }
        public ManagerMixers ManagerMixers { get; private set; }
        public ManagerOutputs ManagerOutputs { get; private set; }
        public ManagerRenderSettings ManagerRenderSettings { get; private set; }
        public ManagerAnimations ManagerAnimations { get; private set; }
        public ManagerControlPanel ManagerControlPanel { get; private set; }
        public ManagerLinks ManagerLinks { get; private set; }
        public ManagerArtNet ManagerArtNet { get; private set; }
        public ManagerMidi ManagerMidi { get; private set; }
        public ManagerTrackings ManagerTrackings { get; private set; }

        /// <summary>
        /// Virtual so subclasses can add their own setup. An override that skips base.Initialize
        /// leaves every manager property null.
        /// </summary>
        public virtual void Initialize()
        {
            FindManagers();
        }

        /// <summary>
        /// Each FindObjectOfType call searches the loaded scenes, so these results are cached once
        /// instead of being looked up on every access. If more than one object of a type exists,
        /// whichever one Unity returns first is stored. A manager created after this runs is not
        /// picked up unless FindManagers is called again.
        /// </summary>
        public void FindManagers()
        {
            ManagerApplication = GameObject.FindObjectOfType<ManagerApplication>();
            ManagerUI = GameObject.FindObjectOfType<ManagerUI>();
            ManagerCommands = GameObject.FindObjectOfType<ManagerCommands>();
            ManagerShortcuts = GameObject.FindObjectOfType<ManagerShortcuts>();
            ManagerRemote = GameObject.FindObjectOfType<ManagerRemote>();
            ManagerAddressables = GameObject.FindObjectOfType<ManagerAddressables>();
            ManagerProject = GameObject.FindObjectOfType<ManagerProject>();
            ManagerInputs = GameObject.FindObjectOfType<ManagerInputs>();
            ManagerTextures = GameObject.FindObjectOfType<ManagerTextures>();
            ManagerMaterials = GameObject.FindObjectOfType<ManagerMaterials>();
            ManagerMediaPlayers = GameObject.FindObjectOfType<ManagerMediaPlayers>();
            ManagerObjects = GameObject.FindObjectOfType<ManagerObjects>();
            ManagerObjectsGroups = GameObject.FindObjectOfType<ManagerObjectsGroups>();
            ManagerObjectsMeshes = GameObject.FindObjectOfType<ManagerObjectsMeshes>();
            ManagerObjectsLightFixtures = GameObject.FindObjectOfType<ManagerObjectsLightFixtures>();
            ManagerObjectsVirtualCameras = GameObject.FindObjectOfType<ManagerObjectsVirtualCameras>();
            ManagerObjectsTargets = GameObject.FindObjectOfType<ManagerObjectsTargets>();
            ManagerObjectsDolly = GameObject.FindObjectOfType<ManagerObjectsDolly>();
            ManagerMixers = GameObject.FindObjectOfType<ManagerMixers>();
            ManagerOutputs = GameObject.FindObjectOfType<ManagerOutputs>();
            ManagerRenderSettings = GameObject.FindObjectOfType<ManagerRenderSettings>();
            ManagerAnimations = GameObject.FindObjectOfType<ManagerAnimations>();
            ManagerControlPanel = GameObject.FindObjectOfType<ManagerControlPanel>();
            ManagerLinks = GameObject.FindObjectOfType<ManagerLinks>();
            ManagerArtNet = GameObject.FindObjectOfType<ManagerArtNet>();
            ManagerMidi = GameObject.FindObjectOfType<ManagerMidi>();
            ManagerTrackings = GameObject.FindObjectOfType<ManagerTrackings>();
        }
    }
}
