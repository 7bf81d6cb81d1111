/*
 * Tests edit scene objects through the inspector's Properties, Settings and Visibility tabs, the
 * camera remote and the transform tools, and check that reset buttons and ManagerCommands.Undo
 * restore the values. Other tests send dolly and actor command lines and check the cart, the
 * animator and program.Status. Creator components for actors, robots and the camera shaker save
 * XML files into the Data folder of a project saved beforehand by SaveProject, and a new object
 * built the same way loads them back. Actors, robots and shakers are built by hand as a scene
 * would hold them: inactive while components are added and wired, then activated. The DMX tests
 * check how channel values become a light's colour, intensity and pan.
 */
using System;
using System.IO;
using System.Linq;
using TalteTix;
using TalteTix.Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.HighDefinition;
using Xunit;

namespace TalteTix.Tests
{
    public class ObjectEditTests
    {
        /// <summary>
        /// Paths to the header inside each inspector tab, used with "/buttonReset" to reach that
        /// tab's reset button.
        /// </summary>
        const string Properties = "tabProperties/Content/ParameterEditorHeader(Clone)";
        const string Settings = "tabSettings/Content/ParameterEditorHeader(Clone)";
        const string Visibility = "tabVisibility/Content/ParameterEditorHeader(Clone)";

        // What a library scene holds for an actor: the character named Actor<n>, its customiser, animator and controller.
        static GameObject Actor(string name)
        {
            GameObject actor = new GameObject(name);
            // The object stays inactive while components are added, so their Awake and OnEnable
            // run only on SetActive(true), after TPFemaleA has been set.
            actor.SetActive(false);
            actor.AddComponent<Animator>();
            actor.AddComponent<ToonPeople.TPFemalePrefabMaker>();
            // The controller starts disabled; the dressing test checks that the joypad toggle
            // enables it.
            actor.AddComponent<StarterAssets.ThirdPersonController>().enabled = false;
            actor.AddComponent<ActorCreator>().TPFemaleA = actor;
            actor.SetActive(true);
            return actor;
        }

        /// <summary>
        /// Saves the project under Home/Show and returns that directory, in whose Data folder the
        /// creators write their files.
        /// </summary>
        static string SaveProject(Program program)
        {
            string directory = Path.Combine(program.Home, "Show");
            bool saved = false;
            program.Get<ManagerProject>().SaveProjectAs(directory, () => saved = true);
            // SaveProjectAs reports completion through its callback, so frames are advanced until
            // the flag is set.
            program.RunUntil(() => saved);
            return directory;
        }

        #region Rename, re-parent

        /// <summary>
        /// Renames a new plane through the inspector, parents it to a group, and undoes both steps
        /// in reverse order.
        /// </summary>
        [Fact]
        public void TheInspectorRenamesAnObjectAndPutsItUnderAGroup()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerObjects objects = program.Get<ManagerObjects>();
            person.Run("click buttonAddObjectGroup");
            program.Frames(3);
            DataObject group = objects.GetDataObjectSelected();
            person.Run("click buttonAddObjectMeshCameraFacingPlane");
            program.Frames(5);
            DataObject plane = objects.GetDataObjectSelected();

            // The name field of the inspector has its delete button hidden.
            Assert.False(Person.Find("contentEditors/ParameterEditorInputField(Clone)").transform.Find("buttonDelete").gameObject.activeSelf);
            person.Run("type contentEditors/ParameterEditorInputField(Clone)/inputField Front");
            program.Frames(1);
            // the Scene window lists the new name
            Assert.NotNull(Person.Find("contentSceneListItems/Front"));
            // The parent is chosen in the dropdown by typing the group's name.
            person.Run("type contentEditors/ParameterEditorDropdown(Clone)/dropdown \"" + group.GetName() + "\"");
            program.Frames(2);

            Assert.Equal("Front", plane.GetName());
            Assert.Equal(group.Id, plane.GetParentId());
            // The parent is set on the GameObject transforms as well as in the data.
            Assert.Equal(group.GameObject.transform, plane.GameObject.transform.parent);
            // Each Undo reverts one command, last first: the parent goes first, then the name
            // returns to "Mesh 1 - Facing plane".
            program.Get<ManagerCommands>().Undo();
            Assert.Equal(Guid.Empty, plane.GetParentId());
            program.Get<ManagerCommands>().Undo();
            Assert.Equal("Mesh 1 - Facing plane", plane.GetName());
            program.Frames(1);
            // One frame later, the Scene window lists the plane under its old name again.
            Assert.NotNull(Person.Find("contentSceneListItems/Mesh 1 - Facing plane"));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Sets a virtual camera's focal length through the inspector, including a value past the
        /// slider's end, then resets it and undoes the reset.
        /// </summary>
        [Fact]
        public void TheInspectorSetsAVirtualCameraLensThatItsResetButtonPutsBack()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            person.Run("click buttonAddObjectVirtualCamera");
            program.Frames(5);
            DataObjectVirtualCamera camera = program.Get<ManagerObjectsVirtualCameras>().VirtualCameras.Single();

            person.Run("type \"Focal Length/sliderWithInputField/inputField\" 50");
            // CameraZoom is set at once, while the focal length reaches it over frames, so the
            // test waits for it.
            Assert.Equal(50f, camera.CameraZoom);
            program.RunUntil(() => camera.GetFocalLength() == 50f);
            // a value beyond the slider's range is shown and set at its end
            person.Run("type \"Focal Length/sliderWithInputField/inputField\" 500");
            // Typing 500 ends at 100.
            program.RunUntil(() => camera.GetFocalLength() == 100f);
            Assert.Equal("100", Person.Find("Focal Length/sliderWithInputField/inputField").GetComponent<TMPro.TMP_InputField>().text);

            person.Run("click " + Properties + "/buttonReset");
            // Reset sets both focal length and zoom back to 30 without a frame passing.
            Assert.Equal(30f, camera.GetFocalLength());
            Assert.Equal(30f, camera.CameraZoom);
            program.Get<ManagerCommands>().Undo();
            // Undoing the reset restores 100, the zoom from before it.
            Assert.Equal(100f, camera.CameraZoom);
        }

        #endregion

        #region Settings

        /// <summary>
        /// Turns on a dolly path's loop in the Settings tab, resets it and undoes the reset.
        /// </summary>
        [Fact]
        public void TheSettingsTabLoopsADollyPathAndItsResetIsUndone()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddObject(typeof(DataObjectDolly)));
            program.Frames(5);
            DataObjectDolly dolly = program.Get<ManagerObjectsDolly>().Dollys.Single();

            // The Settings tab is opened and the Cart group expanded so that the Loop toggle can
            // be found.
            person.Run("click toggleSettings");
            person.Run("click Cart/showContent/toggleShowContent");
            person.Run("type Loop/toggleValue true");
            Assert.True(dolly.CinemachineSmoothPath.m_Looped);

            person.Run("click " + Settings + "/buttonReset");
            Assert.False(dolly.CinemachineSmoothPath.m_Looped);
            program.Get<ManagerCommands>().Undo();
            Assert.True(dolly.CinemachineSmoothPath.m_Looped);
            // The dolly keeps its name "My dolly" through the reset and its undo.
            Assert.Equal("My dolly", dolly.GetName());
        }

        #endregion

        #region Visibility

        /// <summary>
        /// Hides a cube from one mixer, resets, hides it from the other, and checks that this
        /// survives saving and loading the project.
        /// </summary>
        [Fact]
        public void AnObjectHiddenFromOneMixerLeavesOnlyThatMixersCameraUntilReset()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerCommands commands = program.Get<ManagerCommands>();
            commands.AddCommand(new ManagerCommands.AddMixer());
            commands.AddCommand(new ManagerCommands.AddMixer());
            commands.AddCommand(new ManagerCommands.AddObject(typeof(DataObjectMeshPrimitive), DataObjectMeshPrimitive.PrimitiveTypes.Cube, Vector3.one, Vector3.one));
            program.Frames(5);
            DataObject cube = program.Get<ManagerObjects>().GetDataObjectSelected();
            Camera[] cameras = program.Get<ManagerMixers>().Mixers.Select(m => m.Camera).ToArray();
            // True when the bit of the cube's layer is set in that mixer camera's culling mask; on
            // layer 8, for instance, the bit is 1 << 8 = 256. It captures cube and cameras, so it
            // reads them again after they are reassigned below.
            bool seenBy(int mixer) => (cameras[mixer].cullingMask & (1 << cube.GameObject.layer)) != 0;
            Assert.True(seenBy(0) && seenBy(1));

            person.Run("click toggleVisibility");
            // The toggle for Mixer 1 belongs to the first mixer, so only that mixer's camera loses
            // the cube's layer.
            person.Run("type \"" + Visibility + "/parametersEditorBuilder/ListContent/Mixer 1/toggleValue\" false");
            Assert.False(seenBy(0));
            Assert.True(seenBy(1));

            person.Run("click " + Visibility + "/buttonReset");
            // Reset shows the cube to both mixers again.
            Assert.True(seenBy(0) && seenBy(1));

            // Hidden from the other mixer, saved and opened again: it stays so
            person.Run("type \"" + Visibility + "/parametersEditorBuilder/ListContent/Mixer 2/toggleValue\" false");
            string show = Path.Combine(program.Home, "Show");
            // The save's callback does nothing, and the load is requested straight after it.
            program.Get<ManagerProject>().SaveProjectAs(show, () => { });
            program.Get<ManagerProject>().LoadProject(show);
            // Frames advance until the selected object has a GameObject again, then cube and
            // cameras are read anew so that seenBy checks the loaded objects.
            program.RunUntil(() => program.Get<ManagerObjects>().GetDataObjectSelected()?.GameObject != null);
            cube = program.Get<ManagerObjects>().GetDataObjectSelected();
            cameras = program.Get<ManagerMixers>().Mixers.Select(m => m.Camera).ToArray();
            Assert.True(seenBy(0));
            Assert.False(seenBy(1));
        }

        #endregion

        #region Camera remote

        /// <summary>
        /// Uses the camera remote to reset a virtual camera's transform and to zoom it with the
        /// mouse wheel, and checks that the zoom is undone in one step.
        /// </summary>
        [Fact]
        public void TheCameraRemoteResetsTheCameraAndItsWheelZoomIsStoredForUndo()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            person.Run("click buttonAddObjectVirtualCamera");
            program.Frames(5);
            DataObjectVirtualCamera camera = program.Get<ManagerObjectsVirtualCameras>().VirtualCameras.Single();
            person.Run("click buttonRemoteWindow");
            program.Frames(2);

            person.Run("click buttonResetTransform");
            // The reset puts the camera at (0, 1.6, -2).
            Assert.Equal(new Vector3(0, 1.6f, -2), camera.CameraPosition);

            person.Run("click Interactiveview");
            UserPointer.Hover(Person.Find("cameraRemoteControl"));
            InputSimulation.ScrollMouse(new Vector2(0, 10));
            // The zoom is read only once the camera is no longer being modified.
            program.RunUntil(() => !camera.IsBeingModified);
            // A wheel scroll of 10 takes the zoom, and then the focal length, from 30 to 40.
            Assert.Equal(40f, camera.CameraZoom);
            Assert.Equal(40f, camera.GetFocalLength());
            program.Get<ManagerCommands>().Undo();
            // One Undo takes the zoom back to 30.
            Assert.Equal(30f, camera.CameraZoom);
        }

        /// <summary>
        /// Drags the camera's focus target one metre along z with the move tool and checks that the
        /// camera's focus distance follows.
        /// </summary>
        [Fact]
        public void DraggingAFocusTargetAlongItsAxisSetsTheCameraFocusDistance()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            person.Run("click buttonAddObjectVirtualCamera");
            program.Frames(5);
            DataObjectVirtualCamera camera = program.Get<ManagerObjectsVirtualCameras>().VirtualCameras.Single();
            DataObject target = program.Get<ManagerObjects>().GetDataObject(camera.DataObjectTargetId);
            // The camera's target object is selected so that the move tool appears on it.
            program.Get<ManagerObjects>().DataObjectSelectedId = target.Id;
            person.Run("click buttonViewLeft");
            // Thirty frames let the view move to the left view before the drag.
            program.Frames(30);

            // Seen from the left, one metre further along z is 187 pixels to the left.
            GameObject handle = target.GameObject.GetComponentInChildren<TransformToolMove>().transform.Find("handleZ").gameObject;
            // Dragging from x 400 to x 213 covers 187 pixels, one metre, which moves the focus
            // distance from 3 to 4.
            UserPointer.Drag(handle, new Vector2(400, 540), new Vector2(213, 540));

            // Compared to two decimal places, as is the undone value.
            Assert.Equal(4f, camera.GetFocusDistance(), 2);
            program.Get<ManagerCommands>().Undo();
            Assert.Equal(3f, camera.GetFocusDistance(), 2);
        }

        #endregion

        #region Dolly playback

        /// <summary>
        /// Plays a dolly cart from a command line and checks that the control panel's pause keeps
        /// it in place and stop sends it back to the start.
        /// </summary>
        [Fact]
        public void ADollyLinePlaysTheCartThatTheControlPanelTransportPausesAndStops()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddObject(typeof(DataObjectDolly)));
            program.Frames(5);
            CinemachineDollyCartCustom cart = program.Get<ManagerObjectsDolly>().Dollys.Single().CinemachineDollyCartCustom;

            // A new dolly's cart runs at its speed property: stopped first, it stays at the start until played.
            program.Get<ManagerCommands>().ProcessCommandLine("dolly: 0 stop");
            program.Frames(10);
            Assert.Equal(0f, cart.m_Position);
            program.Get<ManagerCommands>().ProcessCommandLine("dolly: 0 play");
            program.Frames(60);
            // After 60 frames of play, the cart's position lies between 0.04 and 0.06.
            Assert.InRange(cart.m_Position, 0.04f, 0.06f);
            Assert.True(cart.transform.position.z > 1f);

            person.Run("click buttonControlPanelWindow");
            program.Frames(2);
            // The pause toggle freezes the position, and ten more frames do not move it.
            person.Run("type togglePause true");
            float paused = cart.m_Position;
            program.Frames(10);
            Assert.Equal(paused, cart.m_Position);
            person.Run("type toggleStop true");
            // Stop puts the cart back at position 0 without a frame passing.
            Assert.Equal(0f, cart.m_Position);
        }

        /// <summary>
        /// Checks that next and previous jump to positions 1 and 0, that a missing dolly is
        /// ignored, and the status messages for a bad number and a bad action.
        /// </summary>
        [Fact]
        public void DollyLinesJumpToTheEndsAndRefuseUnknownDolliesAndActions()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            commands.AddCommand(new ManagerCommands.AddObject(typeof(DataObjectDolly)));
            program.Frames(5);
            CinemachineDollyCartCustom cart = program.Get<ManagerObjectsDolly>().Dollys.Single().CinemachineDollyCartCustom;

            commands.ProcessCommandLine("dolly: 0 stop");
            commands.ProcessCommandLine("dolly: 0 next");
            // Next sets the cart to 1 and previous to 0 without a frame passing.
            Assert.Equal(1f, cart.m_Position);
            commands.ProcessCommandLine("dolly: 0 previous");
            Assert.Equal(0f, cart.m_Position);

            // Only dolly 0 exists, so this line leaves the cart's speed at 0.
            commands.ProcessCommandLine("dolly: 1 play");
            Assert.Equal(0f, cart.m_Speed);
            commands.ProcessCommandLine("dolly: one play");
            Assert.Equal("DOLLY - Failed to parse dolly number", program.Status);
            commands.ProcessCommandLine("dolly: 0 rewind");
            Assert.Equal("DOLLY - failed to parse dolly action", program.Status);
            // After all three refused lines, the cart's speed is still 0.
            Assert.Equal(0f, cart.m_Speed);
        }

        #endregion

        #region Actor animation

        /// <summary>
        /// Sends an actor line and checks that the actor's animator crossfades to the named state
        /// and takes the given speed.
        /// </summary>
        [Fact]
        public void AnActorLineCrossFadesTheActorsAnimatorAndSetsItsSpeed()
        {
            using Program program = new Program().Start();
            GameObject actor = Actor("Actor2");
            program.Frames(2);

            // The fields are the actor number, the state name, the transition duration and the
            // speed; number 2 names the object Actor2.
            program.Get<ManagerCommands>().ProcessCommandLine("actor: 2 Walk 0.5 1.5");

            Assert.True(actor.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Walk"));
            Assert.Equal(1.5f, actor.GetComponent<Animator>().speed);
            // texteu's text reads "Actor2 2" after the line.
            Assert.Equal("Actor2 2", program.Get<ManagerCommands>().texteu.text);
        }

        /// <summary>
        /// Sends an actor line for a missing actor, one without a duration and one with a bad
        /// speed, and checks each status message and what the animator ends with.
        /// </summary>
        [Fact]
        public void ActorLinesForAMissingActorOrWithoutADurationLeaveTheAnimatorAlone()
        {
            using Program program = new Program().Start();
            GameObject actor = Actor("Actor2");
            program.Frames(2);
            ManagerCommands commands = program.Get<ManagerCommands>();

            commands.ProcessCommandLine("actor: 3 Walk 0.5");
            // The actor is looked up as "Actor" plus its number, so number 3 reports Actor3 as not
            // found.
            Assert.Equal("ANIMATION - Character not found with tag: Actor3", program.Status);
            commands.ProcessCommandLine("actor: 2 Walk");
            Assert.Equal("ACTOR - Failed to parse transition duration", program.Status);
            commands.ProcessCommandLine("actor: 2 Run 0.2 fast");
            Assert.Equal("ACTOR - Failed to parse speed", program.Status);

            // The line with an unparsable speed still moves the animator to Run, while its speed
            // stays at 1.
            Assert.True(actor.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Run"));
            Assert.Equal(1f, actor.GetComponent<Animator>().speed);
        }

        #endregion

        #region Actor creators

        /// <summary>
        /// Dresses an actor, saves it, destroys it and builds a new one with the same name, which
        /// loads its saved look.
        /// </summary>
        [Fact]
        public void AnActorDressedAndSavedIsDressedAgainWhenTheSceneLoadsIt()
        {
            using Program program = new Program().Start();
            // The project is saved first so that Save has a Data folder to write into.
            string directory = SaveProject(program);
            Person person = new Person(Console.Out);
            GameObject actor = Actor("Actor2");
            program.Frames(2);

            person.Run("click Actor2/jacket");
            person.Run("type Actor2/elder true");
            person.Run("type Actor2/joypad true");
            // Turning the joypad on enables the actor's third-person controller.
            Assert.True(actor.GetComponent<StarterAssets.ThirdPersonController>().enabled);
            person.Run("click Actor2/Save");
            // The file is named after the actor's object, Actor2.
            Assert.True(File.Exists(Path.Combine(directory, "Data", "Actor2.xml")));
            UnityEngine.Object.Destroy(actor);
            // One frame lets Destroy take effect, so the old actor is gone before a new one with
            // its name is built.
            program.Frames(1);

            GameObject again = Actor("Actor2");
            ToonPeople.TPFemalePrefabMaker maker = again.GetComponent<ToonPeople.TPFemalePrefabMaker>();
            // The saved look loads over frames, so the test waits for elder before checking the
            // jacket and the UI toggle.
            program.RunUntil(() => maker.elder);
            Assert.True(maker.jacketactive);
            Assert.True(Person.Find("Actor2/elder").GetComponent<UnityEngine.UI.Toggle>().isOn);
        }

        /// <summary>
        /// Sets a robot's head, arms and weapon, saves them, and checks that a new robot loads the
        /// same parts.
        /// </summary>
        [Fact]
        public void TheRobotCreatorSavesItsPartsAndLoadsThemBack()
        {
            using Program program = new Program().Start();
            string directory = SaveProject(program);
            Person person = new Person(Console.Out);
            // Builds the robot as a scene would hold it, inactive while menubody, menuanimations,
            // the controller and ActorCreatorR are added and linked; Garms is set after
            // activation, from the creator's ARMS_ fields as they are then.
            ActorCreatorR robot()
            {
                GameObject go = new GameObject("ActorRobot");
                go.SetActive(false);
                menubody body = go.AddComponent<menubody>();
                go.AddComponent<menuanimations>();
                go.AddComponent<StarterAssets.ThirdPersonController>();
                ActorCreatorR creator = go.AddComponent<ActorCreatorR>();
                creator.Robot = go;
                creator._menubody = body;
                go.SetActive(true);
                body.Garms = new[] { creator.ARMS_A, creator.ARMS_B, creator.ARMS_H, creator.ARMS_L, creator.ARMS_S, creator.ARMS_W };
                return creator;
            }
            ActorCreatorR first = robot();
            program.Frames(2);

            person.Run("click ActorRobot/Head");
            person.Run("click ActorRobot/Arms");
            person.Run("click ActorRobot/Wapon");
            person.Run("click ActorRobot/Save_R");
            // The parts are saved as ActorRobot.xml, named after the robot's object.
            Assert.True(File.Exists(Path.Combine(directory, "Data", "ActorRobot.xml")));
            UnityEngine.Object.Destroy(first.gameObject);
            program.Frames(1);

            ActorCreatorR second = robot();
            menubody body = second.GetComponent<menubody>();
            // Loading happens over frames, so the test waits for the head before checking arms,
            // the active ARMS_B part and the weapon.
            program.RunUntil(() => body.head == 1);
            Assert.Equal(1, body.arms);
            Assert.True(second.ARMS_B.activeSelf);
            Assert.Equal(1, second.GetComponent<menuanimations>().weapon);
        }

        #endregion

        #region Camera shake

        /// <summary>
        /// Sets a shaker's amount and speed, checks that the shoulder camera sways within bounds,
        /// saves, and checks that a second shaker loads the values.
        /// </summary>
        [Fact]
        public void TheShakerSwaysTheCameraByItsFieldsAndTheProjectKeepsThem()
        {
            using Program program = new Program().Start();
            string directory = SaveProject(program);
            Person person = new Person(Console.Out);
            // Builds a shaker with a "Shoulder camera" child to move; both shakers use the file
            // name Shaker.xml, which is how the second reads what the first saved.
            ShakerCreator shaker(string name)
            {
                GameObject go = new GameObject(name);
                go.SetActive(false);
                ShoulderCameraMovement movement = new GameObject("Shoulder camera").AddComponent<ShoulderCameraMovement>();
                movement.transform.SetParent(go.transform, false);
                ShakerCreator creator = go.AddComponent<ShakerCreator>();
                creator._shoulderCameraMovement = movement;
                creator.fileName = "Shaker.xml";
                go.SetActive(true);
                return creator;
            }
            ShakerCreator first = shaker("Shaker");
            program.Frames(2);

            person.Run("type Shaker/amount 0.5");
            person.Run("type Shaker/speed 2");
            Transform camera = first._shoulderCameraMovement.transform;
            float farthest = 0;
            // Over sixty frames, the largest distance of the camera from its local origin is kept.
            for (int i = 0; i < 60; i++)
            {
                program.Frames(1);
                farthest = Math.Max(farthest, camera.localPosition.magnitude);
            }
            // The upper bound, 0.5·√2 ≈ 0.707, is the length of a vector whose two components are
            // 0.5 each.
            Assert.InRange(farthest, 0.01f, 0.5f * (float)Math.Sqrt(2));

            person.Run("click Shaker/Save");
            Assert.True(File.Exists(Path.Combine(directory, "Data", "Shaker.xml")));
            ShakerCreator second = shaker("Shaker 2");
            // The second shaker loads over frames; once its speed is 2, its amount and its amount
            // field must read 0.5.
            program.RunUntil(() => second._shoulderCameraMovement.swaySpeed == 2f);
            Assert.Equal(0.5f, second._shoulderCameraMovement.swayAmount);
            Assert.Equal("0.5", second.amount.text);
        }

        #endregion

        #region DMX fixtures

        /// <summary>
        /// Sets an RGB spot's channels through the inspector and checks the HDRP light's colour and
        /// intensity.
        /// </summary>
        [Fact]
        public void ADmxSpotTakesItsColourAndDimmerFromItsInspectorChannels()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddObject(typeof(RGBSpot), Vector3.one, Vector3.one, 0, 1));
            program.Frames(5);
            DataObjectLightFixture spot = program.Get<ManagerObjects>().GetDataObjectSelected() as DataObjectLightFixture;

            person.Run("click \"DMX channels/showContent/toggleShowContent\"");
            person.Run("type \"Ch 1 - R/sliderIntWithInputField/inputField\" 255");
            person.Run("type \"Ch 3 - B/sliderIntWithInputField/inputField\" 51");
            // Channels: red 255, blue 51 and dimmer 102; green stays 0.
            person.Run("type \"Ch 4 - Dimmer/sliderIntWithInputField/inputField\" 102");
            program.Frames(2);

            HDAdditionalLightData light = spot.GameObject.GetComponentInChildren<HDAdditionalLightData>();
            // Each channel is scaled by 255: 255/255 = 1, 0 and 51/255 = 0.2.
            Assert.Equal(new[] { 1f, 0f, 0.2f }, new[] { light.color.r, light.color.g, light.color.b });
            // The dimmer gives 102/255 = 0.4 of 3000, so 1200, compared to one decimal place.
            Assert.Equal(3000f * 0.4f, light.intensity, 1);
        }

        /// <summary>
        /// Sets a moving head's pan, colour wheel and dimmer channels through commands, then undoes
        /// the last two.
        /// </summary>
        [Fact]
        public void AMovingHeadPansByItsCoarseAndFineChannelsAndPicksItsColourWheelFilter()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            commands.AddCommand(new ManagerCommands.AddObject(typeof(Sharpy), Vector3.one, Vector3.one, 0, 1));
            program.Frames(5);
            DataObjectLightFixture sharpy = program.Get<ManagerObjects>().GetDataObjectSelected() as DataObjectLightFixture;

            commands.AddCommand(new ManagerCommands.SetObjectProperty(sharpy.Id, new DataParameterInt("Ch 10 - Pan", 255)));
            commands.AddCommand(new ManagerCommands.SetObjectProperty(sharpy.Id, new DataParameterInt("Ch 11 - Pan fine", 255)));
            commands.AddCommand(new ManagerCommands.SetObjectProperty(sharpy.Id, new DataParameterInt("Ch 1 - Color wheel", 70)));
            commands.AddCommand(new ManagerCommands.SetObjectProperty(sharpy.Id, new DataParameterInt("Ch 3 - Dimmer", 255)));
            program.Frames(2);

            // With pan and fine pan both at 255 the expected pan is 270 + 540/255 ≈ 272.118,
            // compared to three decimals.
            Assert.Equal(270f + 540f / 255, sharpy.LightFixture.Pan, 3);
            // Colour wheel value 70 gives a yellow light.
            Assert.Equal(Color.yellow, sharpy.GameObject.GetComponentInChildren<HDAdditionalLightData>().color);
            // The two Undos revert the dimmer, then the colour wheel, so two frames later the
            // light is white again while the pan channels stay set.
            commands.Undo();
            commands.Undo();
            program.Frames(2);
            Assert.Equal(Color.white, sharpy.GameObject.GetComponentInChildren<HDAdditionalLightData>().color);
        }

        #endregion
    }
}
