/*
 * Drives the running player end to end and checks mixers, trackings, response curves, delays, an
 * error message and charts. The player is driven through a scripted Person that clicks, types and
 * presses keys by object path, through a TCP connection to the remote port, and through FreeD UDP
 * packets on loopback. Each test starts its own Program and advances it with Frames or RunUntil
 * before asserting, because the effects it checks are awaited over frames. The FreeD helpers build
 * 29-byte D1 packets with 24-bit big-endian fields and a checksum. Ports come from binding to port
 * 0 and then releasing the socket, so the player can take that number.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TalteTix.Player;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace TalteTix.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void OneRemoteMessageOfSeveralLinesReachesEachCommandFamily()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            // A virtual camera is added through the UI so that the setpreview line and
            // VirtualCameras[0] have one to find.
            new Person(Console.Out).Run("click buttonAddObjectVirtualCamera");
            // The mixer and the dolly are added before the message so that the lines naming them
            // have a target; Mixers[0] and Dollys[0] read them back later.
            commands.AddCommand(new ManagerCommands.AddMixer());
            commands.AddCommand(new ManagerCommands.AddObject(typeof(DataObjectDolly)));
            DataObject plane = program.Get<ManagerObjects>().AddDataObject(typeof(DataObjectMeshCameraFacingPlane));
            // AddDataObject only creates the plane. LoadObject loads it with an empty callback,
            // and RunUntil waits on Loaded because plane.GameObject is used below.
            program.Get<ManagerObjects>().LoadObject(plane, loaded => { });
            program.RunUntil(() => plane.Loaded);
            // Animation is enabled in the application data before AddAnimation, and before the
            // remote's animation line asks to play it.
            program.Get<ManagerApplication>().DataApplication.AnimationEnable = true;
            commands.AddCommand(new ManagerCommands.AddAnimation(plane.Id));
            // The player is taken before the message so that IsPaused can show that "animation: 0
            // play" left it running.
            AnimationPlayer player = plane.GameObject.GetComponent<AnimationPlayer>();
            // A bare GameObject named Actor1 carries the Animator that the message's actor line is
            // expected to reach; a speed of 2 on it is the sign that the line was handled.
            Animator actor = new GameObject("Actor1").AddComponent<Animator>();
            // the remote moves to the port the settings give it
            int port = FreeTcpPort();
            // No frame runs between this assignment and the TcpClient connect, so the test depends
            // on the new port being listened on as soon as it is set; the TcpClient constructor
            // throws if the connection is refused.
            program.Get<ManagerApplication>().DataApplication.GetSettingRemotePort().Value = port;

            DataObjectDolly dolly = program.Get<ManagerObjectsDolly>().Dollys[0];
            using TcpClient client = new TcpClient("127.0.0.1", port);
            // All five commands travel in one write, separated by newlines, and the test expects a
            // single three-byte ack for the whole message, not one reply per line.
            Assert.Equal("ack", Send(client, "setpreview: 0 virtualcamera 0\ndotransition: 0 cut\nanimation: 0 play\ndolly: 0 stop\nactor: 1 Walk 0.5 2\n"));
            DataMixer mixer = program.Get<ManagerMixers>().Mixers[0];
            // The test waits for the effect of the last line before it asserts on the others.
            program.RunUntil(() => actor.speed == 2f);

            Guid camera = program.Get<ManagerObjectsVirtualCameras>().VirtualCameras[0].Id;
            // After preview is set to the virtual camera and a cut runs, preview and program both
            // carry that camera's id.
            Assert.Equal((camera, camera), (mixer.GetPreviewSourceId(), mixer.GetProgramSourceId()));
            Assert.False(player.IsPaused);
            // The dolly stop leaves the cart at speed 0 and position 0.
            Assert.Equal((0f, 0f), (dolly.CinemachineDollyCartCustom.m_Speed, dolly.CinemachineDollyCartCustom.m_Position));
            Assert.True(actor.GetCurrentAnimatorStateInfo(0).IsName("Walk"));
        }

        [Fact]
        public void TheTrackingTabAddsFreeDAndAntilatencyTrackingsToAVirtualCamera()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            // Tracking has to be enabled in the application data before the add pop-up offers
            // tracking types; the test without it gets an info text and no type buttons.
            program.Get<ManagerApplication>().DataApplication.TrackingEnable = true;
            person.Run("click buttonAddObjectVirtualCamera");
            person.Run("click toggleTracking");
            foreach (string button in new[] { "buttonAddFreeD", "buttonAddLitAntilatency" })
            {
                // Each pass reopens the pop-up from the tracking header's add button and picks one
                // type, then runs two frames so the new tracking and its header appear.
                person.Run("click \"tabTracking/Content/ParameterEditorHeader(Clone)/buttonAdd\"");
                person.Run("click " + button);
                program.Frames(2);
            }

            ManagerTrackings trackings = program.Get<ManagerTrackings>();
            Guid camera = program.Get<ManagerObjectsVirtualCameras>().VirtualCameras[0].Id;
            // The types come back in the order they were added: FreeD first, then Antilatency.
            Assert.Equal(new[] { typeof(DataTrackingFreeD), typeof(DataTrackingAntilatency) }, trackings.GetObjectDataTrackings(camera).Select(t => t.GetType()));
            // The first three header labels are the tab's own Tracking header, followed by one
            // header per new tracking under its default name.
            Assert.Equal(new[] { "Tracking", "New FreeD Tracking", "New Antilatency Tracking" }, Object.FindObjectsOfType<ParameterEditorHeader>().Select(Label).Take(3));
            // no Antilatency tracker here
            Assert.Equal("Not connected", trackings.GetTrackingStatus(trackings.Trackings[1].Id));
        }

        [Fact]
        public void WithoutTheTrackingLicenceThePopUpOffersNoTracking()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            // TrackingEnable is left unset here, unlike in the other tracking tests.
            person.Run("click buttonAddObjectVirtualCamera");
            person.Run("click toggleTracking");
            person.Run("click \"tabTracking/Content/ParameterEditorHeader(Clone)/buttonAdd\"");

            Assert.Equal("Tracking not include in this license", Person.Find("PopUpAddTracking(Clone)/textInfo").GetComponent<TMP_Text>().text);
            // Person.Find throws ArgumentException for a path it cannot resolve, so these two
            // lines show that the type buttons were never created.
            Assert.Throws<ArgumentException>(() => Person.Find("buttonAddFreeD"));
            Assert.Throws<ArgumentException>(() => Person.Find("buttonAddLitAntilatency"));
        }

        [Fact]
        public void TheTrackingHeaderDisablesAndDeletesATrackingAndUndoRestoresAWorkingOne()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            (DataObjectVirtualCamera camera, int port) = AddVirtualCameraTrackedByFreeD(program, person);
            ManagerTrackings trackings = program.Get<ManagerTrackings>();
            Guid tracking = trackings.Trackings[0].Id;

            // toggleIsActive flips the tracking's enable flag; one frame later the status reads
            // Not connected while it is off.
            person.Run("click toggleIsActive");
            program.Frames(1);
            Assert.False(trackings.Trackings[0].GetEnable());
            Assert.Equal("Not connected", trackings.GetTrackingStatus(tracking));
            // The tracking is switched back on before it is removed, so the tracking that Undo
            // restores is an enabled one.
            person.Run("click toggleIsActive");
            person.Run("click buttonRemove");
            Assert.Empty(trackings.Trackings);
            // Undo reverses the removal, and one frame runs before a packet is sent to the
            // restored tracking.
            program.Get<ManagerCommands>().Undo();
            program.Frames(1);

            // x = 64000 is 1 m, so a local x above 0.5 shows that the packet was applied. The
            // status then names camera 0, the id byte that FreeD leaves at zero.
            SendFreeD(port, FreeD(0, 0, 64000, 0, 0));
            program.RunUntil(() => camera.GameObject.transform.localPosition.x > 0.5f);
            Assert.Equal("Receiving camera 0", trackings.GetTrackingStatus(tracking));
            Assert.Equal(new[] { "Tracking", "New FreeD Tracking" }, Object.FindObjectsOfType<ParameterEditorHeader>().Select(Label).Take(2));
        }

        [Fact]
        public void AResponseCurvePointAddedAndMovedInTheTabBendsTheTrackedAxis()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            (DataObjectVirtualCamera camera, int port) = AddVirtualCameraTrackedByFreeD(program, person);
            // The header is found by its label text. Its content is opened through
            // toggleShowContent before its editors are typed into.
            Transform positionX = Object.FindObjectsOfType<ParameterEditorHeader>().Single(h => Label(h) == "Position X").transform;
            UserPointer.Click(positionX.Find("showContent/toggleShowContent").gameObject);
            // editors is the path prefix of the parameter editors under that header; PathOf turns
            // the transform into the form that Person.Run accepts.
            string editors = Person.PathOf(positionX) + "/parametersEditorBuilder/ListContent/";
            // Choosing Add point creates a point, and its X and Y are then set to 2 and 5 through
            // the Values fields.
            person.Run("type \"" + editors + "Response curve point/dropdown\" \"Add point\"");
            person.Run("type \"" + editors + "Values/inputFieldX\" 2");
            person.Run("type \"" + editors + "Values/inputFieldY\" 5");

            // X = 2 m now gives 5, and the axis is linear again once the point is deleted
            Transform transform = camera.GameObject.transform;
            // 128000 / 64000 = 2 m, which is the X of the new point, so the output should be its Y
            // of 5. Waiting for a value past 1 keeps the assert from reading the value from before
            // the packet.
            SendFreeD(port, FreeD(0, 0, 128000, 0, 0));
            program.RunUntil(() => transform.localPosition.x > 1f);
            Assert.Equal(5f, transform.localPosition.x, 3);
            person.Run("type \"" + editors + "Response curve point/dropdown\" \"Delete current point\"");
            // The same 2 m packet is sent again after the deletion. Waiting for x under 4 catches
            // the move away from 5, and the linear axis gives 2 again.
            SendFreeD(port, FreeD(0, 0, 128000, 0, 0));
            program.RunUntil(() => transform.localPosition.x < 4f);
            Assert.Equal(2f, transform.localPosition.x, 3);
        }

        [Fact]
        public void AFreeDPacketOverLoopbackMovesTheTrackedVirtualCamera()
        {
            using Program program = new Program().Start();
            (DataObjectVirtualCamera camera, int port) = AddVirtualCameraTrackedByFreeD(program, new Person(Console.Out));
            Transform transform = camera.GameObject.transform;

            // Worked values: pan -90 × 32768 = -90°, tilt 45 × 32768 = 45°, x 64000 = 1 m, z
            // -128000 = -2 m. The Y field is never written, so y stays 0.
            SendFreeD(port, FreeD(-90 * 32768, 45 * 32768, 64000, -128000, 8192));
            program.RunUntil(() => transform.localPosition.x > 0.5f);

            // Rounding to three decimals absorbs the float error of the 1/64000 conversion.
            Assert.Equal((1f, 0f, -2f), (MathF.Round(transform.localPosition.x, 3), MathF.Round(transform.localPosition.y, 3), MathF.Round(transform.localPosition.z, 3)));
            // The rotation is compared by the absolute dot product because q and -q are the same
            // rotation. Tilt lands on the Euler x angle and pan on y.
            Assert.True(Mathf.Abs(Quaternion.Dot(transform.localRotation, Quaternion.Euler(45, -90, 0))) > 0.99999f);
            Assert.Equal(85.7f, camera.CameraZoom, 3);
        }

        [Fact]
        public void TheDelaySettingHoldsTheTrackedMoveBackThatManyFrames()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            (DataObjectVirtualCamera camera, int port) = AddVirtualCameraTrackedByFreeD(program, person);
            DataTracking tracking = program.Get<ManagerTrackings>().Trackings[0];
            // The delay is typed into the slider's input field. RunUntil waits until the tracking
            // has taken it, and five more frames pass before the packet is sent.
            person.Run("type Delay/sliderIntWithInputField/inputField 3");
            program.RunUntil(() => tracking.GetDelay() == 3);
            program.Frames(5);
            DataTracking.TrackingParameter positionX = tracking.GetTrackingParameter("positionX");

            SendFreeD(port, FreeD(0, 0, 64000, 0, 0));
            // TrackingValue is the received 1 m before any delay is applied; waiting on it fixes
            // the frame the packet arrived, so counting starts there.
            program.RunUntil(() => positionX.TrackingValue == 1f);
            int frames = 0;
            // Frames are counted until the transform follows, with a cap of 10 so that a move that
            // never comes still ends the loop; with a delay of 3 the move shows after exactly 3
            // frames.
            for (; camera.GameObject.transform.localPosition.x < 0.5f && frames < 10; frames++) program.Frames(1);
            Assert.Equal(3, frames);
        }

        [Fact]
        public void TheAiGeneratorButtonSaysTheAiEngineIsMissingThenTheMessageGoes()
        {
            using Program program = new Program().Start();
            new Person(Console.Out).Run("click buttonAIGenratorlWindow");

            Assert.Equal("Don't forget to install AI Engine in your C: drive", Person.Find("ErrorText").GetComponent<TMP_Text>().text);
            // The message is expected to remove itself; RunUntil waits for ErrorText to disappear,
            // with 2000 as its bound.
            program.RunUntil(() => GameObject.Find("ErrorText") == null, 2000);
        }

        [Fact]
        public void F4AndF3BuildTheChartsFromTheirFilesUnderTheGroupsRenamedBarAndPieF5UpdatesThemF6HidesTheBars()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            // The working directory is process-wide, so it is saved here and restored in finally
            // even when an assert fails.
            string workingDirectory = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(program.Home);
            try
            {
                // file:///c:/TalteTixCharts/<name> is the file named c:\TalteTixCharts\<name> in the working directory here
                void Data(string bar, string pie)
                {
                    // Each file holds one value. The bar value has category Sales and group 2024
                    // and shows under the label Sales 2024; the pie value has category North.
                    File.WriteAllText("c:\\TalteTixCharts\\TalteTixBarChartData.xml", "<Chart><Value category=\"Sales\" group=\"2024\">" + bar + "</Value></Chart>");
                    File.WriteAllText("c:\\TalteTixCharts\\TalteTixPieChartData.xml", "<Chart><Value category=\"North\">" + pie + "</Value></Chart>");
                }
                Data("20", "40");
                person.Run("click buttonInspectorWindow");
                // Two groups are added and renamed Bar and Pie through the inspector's input
                // field; the charts are later found as children of these names.
                foreach (string name in new[] { "Bar", "Pie" })
                {
                    person.Run("click buttonAddObjectGroup");
                    program.Frames(5);
                    person.Run("type ParameterEditorInputField(Clone)/inputField " + name);
                }
                // Pressing f3 before any mixer exists builds no pie chart under Pie.
                person.Run("key f3");
                program.Frames(2);
                Assert.Empty(Person.Find("Pie").GetComponentsInChildren<ChartAndGraph.WorldSpacePieChart>());

                // A mixer is added, and then f4 and f3 build the charts; the bar chart's
                // TextCamera is the new mixer's camera.
                person.Run("click buttonMixersWindow");
                person.Run("click buttonAddMixer");
                program.Frames(5);
                person.Run("key f4");
                program.Frames(2);
                person.Run("key f3");
                program.Frames(2);

                GameObject bars = Person.Find("Bar/ChartBarMesh(Clone)(Clone)");
                Assert.Equal("Camera Mixer Mixer 1", bars.GetComponent<ChartAndGraph.WorldSpaceBarChart>().TextCamera.name);
                // GameObject.Find searches all active objects, so this shows that no
                // ChartBarMesh(Clone) is active anywhere; the chart in use is its clone under Bar.
                Assert.Null(GameObject.Find("ChartBarMesh(Clone)"));
                Assert.Equal("20", Person.Find("Bar/ChartBarMesh(Clone)(Clone)/Sales 2024").GetComponent<TMP_Text>().text);
                Assert.Equal("40", Person.Find("Pie/ChartPieMesh(Clone)(Clone)/North").GetComponent<TMP_Text>().text);

                // New values are written, and f5 reloads both files into the existing charts.
                Data("35", "65");
                person.Run("key f5");
                program.Frames(2);
                Assert.Equal("35", Person.Find("Bar/ChartBarMesh(Clone)(Clone)/Sales 2024").GetComponent<TMP_Text>().text);
                Assert.Equal("65", Person.Find("Pie/ChartPieMesh(Clone)(Clone)/North").GetComponent<TMP_Text>().text);

                // f6 deactivates only the bar chart. bars still holds the same GameObject, so
                // activeSelf reads its current state.
                person.Run("key f6");
                program.Frames(1);
                Assert.False(bars.activeSelf);
                Assert.True(Person.Find("Pie/ChartPieMesh(Clone)(Clone)").activeSelf);
            }
            finally { Directory.SetCurrentDirectory(workingDirectory); }
        }

        /// <summary>
        /// Enables tracking, adds a virtual camera with a FreeD tracking, opens its content and
        /// types a free UDP port, then runs two frames so the port takes effect. It returns
        /// VirtualCameras[0], so callers add no virtual camera before it.
        /// </summary>
        static (DataObjectVirtualCamera, int) AddVirtualCameraTrackedByFreeD(Program program, Person person)
        {
            program.Get<ManagerApplication>().DataApplication.TrackingEnable = true;
            person.Run("click buttonAddObjectVirtualCamera");
            person.Run("click toggleTracking");
            person.Run("click \"tabTracking/Content/ParameterEditorHeader(Clone)/buttonAdd\"");
            person.Run("click buttonAddFreeD");
            person.Run("click toggleShowContent");
            int port;
            // Binding a UdpClient to port 0 lets the system pick a free port. The socket is
            // disposed before the player is given the number, so the player can bind it.
            using (UdpClient free = new UdpClient(0)) port = ((IPEndPoint)free.Client.LocalEndPoint).Port;
            person.Run("type Port/inputField " + port);
            program.Frames(2);
            return (program.Get<ManagerObjectsVirtualCameras>().VirtualCameras[0], port);
        }

        /// <summary>
        /// Reads the text of the header's child named label. Transform.Find returns null for a
        /// missing child, and the GetComponent call then throws.
        /// </summary>
        static string Label(ParameterEditorHeader header) => header.transform.Find("label").GetComponent<TMP_Text>().text;

        /// <summary>
        /// Starts a loopback listener on port 0 to learn a port the system reports as free, then
        /// stops it so the caller can hand that port on.
        /// </summary>
        internal static int FreeTcpPort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Writes the message as UTF-8 and blocks until exactly three reply bytes arrive.
        /// ReadExactly throws EndOfStreamException if the stream closes first, and any bytes after
        /// the third are left unread.
        /// </summary>
        static string Send(TcpClient client, string message)
        {
            client.GetStream().Write(Encoding.UTF8.GetBytes(message));
            byte[] reply = new byte[3];
            client.GetStream().ReadExactly(reply);
            return Encoding.UTF8.GetString(reply);
        }

        // A FreeD D1 packet from camera 0: angles in 1/32768 degree, positions in 1/64000 m
        static byte[] FreeD(int pan, int tilt, int x, int z, int zoom)
        {
            // The 0xD1 header sits at byte 0 and the camera id at byte 1 stays 0. The roll, Y and
            // focus fields and the two spare bytes are never written and stay zero.
            byte[] packet = new byte[29];
            packet[0] = 0xD1;
            Put(packet, 2, pan);
            Put(packet, 5, tilt);
            Put(packet, 11, x);
            Put(packet, 17, z);
            Put(packet, 20, zoom);
            // The checksum byte is 0x40 minus the sum of bytes 0 to 27, cut to a byte. For a
            // packet that is all zeros apart from the 0xD1 header, 0x40 - 0xD1 = -0x91, which is
            // stored as 0x6F.
            int sum = 0;
            for (int i = 0; i < 28; i++) sum += packet[i];
            packet[28] = (byte)(0x40 - sum);
            return packet;
        }

        static void SendFreeD(int port, byte[] packet)
        {
            using UdpClient sender = new UdpClient();
            // A fresh socket sends one datagram to loopback. Nothing waits for the player to read
            // it, so callers poll with RunUntil.
            sender.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, port));
        }

        static void Put(byte[] packet, int offset, int value)
        {
            // Writes the low 24 bits big-endian. Negative values come out as 24-bit two's
            // complement: -128000 is 0xFE0C00, written as FE 0C 00. Any bits above the low 24 are
            // dropped.
            packet[offset] = (byte)(value >> 16);
            packet[offset + 1] = (byte)(value >> 8);
            packet[offset + 2] = (byte)value;
        }
    }
}
