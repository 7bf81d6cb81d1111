// What the Unity scene holds, built in code since there is no scene here: the "System" object with
// ManagerApplication and every manager that Manager.cs lists, the editor camera, the application's
// PlayerInput, the EventSystem, Antilatency's network, the data charts and the AI generator's canvas. Player and
// the tests build it the same way.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.Rendering.HighDefinition;
using TalteTix;

namespace TalteTix.Player
{
    public static class Scene
    {
        public static GameObject Load()
        {
            // "My Documents" exists on the machines the program was made for
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify));

            // Layers of the project settings that the code names.
            LayerMask.SetLayerName(6, "Selection");
            LayerMask.SetLayerName(8, "Outputs");
            LayerMask.SetLayerName(9, "Mixer-1111");

            Transform editorCameraRig = new GameObject("EditorCameraRig").transform;
            GameObject editorCamera = new GameObject("EditorCamera");
            editorCamera.transform.SetParent(editorCameraRig);
            editorCamera.tag = "EditorCamera";
            editorCamera.AddComponent<Camera>();
            editorCamera.AddComponent<HDAdditionalCameraData>();
            editorCamera.AddComponent<AudioListener>();

            PlayerInput playerInput = new GameObject("PlayerInput").AddComponent<PlayerInput>();
            playerInput.actions = InputActionAsset.FromJson(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Input", "ApplicationActions.inputactions")));
            playerInput.notificationBehavior = PlayerNotifications.InvokeCSharpEvents;

            GameObject eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<InputSystemUIInputModule>();

            // The Antilatency SDK's device network and environment, which the Antilatency tracking finds in the scene
            GameObject antilatency = new GameObject("Antilatency");
            antilatency.AddComponent<Antilatency.SDK.DeviceNetwork>();
            antilatency.AddComponent<Antilatency.SDK.AltEnvironment>();

            // The data charts (F3-F6): their managers, with the chart templates that they copy under the objects "Bar" and "Pie"
            GameObject charts = new GameObject("Charts");
            charts.SetActive(false);
            charts.AddComponent<ChartManager>().barcharts = Resources.Load<GameObject>("Charts/ChartBarMesh");
            charts.AddComponent<ChartManagerPie>().Piecharts = Resources.Load<GameObject>("Charts/ChartPieMesh");
            charts.SetActive(true);

            GameObject system = new GameObject("System");
            system.SetActive(false);
            system.AddComponent<ManagerApplication>();
            system.AddComponent<ManagerCommands>();
            ManagerUI managerUI = system.AddComponent<ManagerUI>();
            Wire(managerUI, "applicationPlayerInput", playerInput);
            Wire(managerUI, "editorCamera", editorCamera.GetComponent<Camera>());
            foreach (Type manager in new[] {
                typeof(ManagerShortcuts), typeof(ManagerRemote), typeof(ManagerAddressables), typeof(ManagerProject),
                typeof(ManagerInputs), typeof(ManagerTextures), typeof(ManagerMaterials), typeof(ManagerMediaPlayers),
                typeof(ManagerObjects), typeof(ManagerObjectsGroups), typeof(ManagerObjectsMeshes), typeof(ManagerObjectsLightFixtures),
                typeof(ManagerObjectsVirtualCameras), typeof(ManagerObjectsTargets), typeof(ManagerObjectsDolly), typeof(ManagerMixers),
                typeof(ManagerOutputs), typeof(ManagerRenderSettings), typeof(ManagerAnimations), typeof(ManagerControlPanel),
                typeof(ManagerLinks), typeof(ManagerArtNet), typeof(ManagerMidi), typeof(ManagerTrackings) })
                system.AddComponent(manager);
            DeckLinkManager deckLinkManager = system.AddComponent<DeckLinkManager>();
            system.GetComponent<ManagerInputs>().DeckLinkManager = deckLinkManager;
            system.GetComponent<ManagerOutputs>().DeckLinkManager = deckLinkManager;
            system.AddComponent<RenderHeads.Media.AVProDeckLink.DeckLinkManager>();
            system.SetActive(true);

            // The AI generator's canvas, hidden until the menu bar's AI button shows it: ManagerCommands.AiGen
            ManagerCommands commands = system.GetComponent<ManagerCommands>();
            GameObject aiGen = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/AiGen/AiGen"));
            aiGen.name = "AiGen";
            Wire(aiGen.GetComponent<ComfyUI3DGenerator>(), "managerCommands", commands);
            Wire(aiGen.GetComponent<ComfyUI3DGenerator>(), "managerApplication", system.GetComponent<ManagerApplication>());
            Wire(aiGen.GetComponent<ProjectDropdownManager>(), "managerCommands", commands);
            Wire(aiGen.GetComponent<ProjectDropdownManager>(), "projectItemPrefab", Resources.Load("UI/AiGen/ProjectItem"));
            UnityEngine.Object.Destroy(commands.AiGen.gameObject);
            commands.AiGen = aiGen.GetComponent<Canvas>();
            aiGen.SetActive(true);
            return system;
        }

        // The wiring that the Unity editor keeps in the scene for a private [SerializeField].
        static void Wire(object component, string field, object value)
        {
            component.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(component, value);
        }
    }
}
