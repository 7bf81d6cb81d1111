/*
 * Starts and restarts the Program to check the boot sequence. Every Manager on the system object
 * comes up, a temporary project is opened and the common files are written. The quit-and-restart
 * tests edit Settings.xml or UILayouts.xml between two starts of the same Program, then check what
 * the next start reads back.
 */
using System.IO;
using System.Linq;
using TalteTix;
using Xunit;

namespace TalteTix.Tests
{
    public class BootTests
    {
        [Fact]
        public void StartsEveryManagerAndATemporaryProject()
        {
            using Program program = new Program().Start();

            // ManagerRemote, ManagerTrackings and ManagerObjectsLightFixtures never set Initialized themselves
            Manager[] managers = program.System.GetComponents<Manager>();
            // Exactly 27 managers are expected on the system object, so adding or removing one
            // fails here.
            Assert.Equal(27, managers.Length);
            Assert.All(managers.Where(m => !(m is ManagerRemote || m is ManagerTrackings || m is ManagerObjectsLightFixtures)), m => Assert.True(m.Initialized, m.GetType().Name));
            // ManagerRemote is skipped by the check above, so its start is checked through Started
            // instead.
            Assert.True(program.Get<ManagerRemote>().Started);
            Assert.True(program.Get<ManagerProject>().DataProject.TempProject);
            // The first start has already written the UI layouts file into the common file path.
            Assert.True(File.Exists(Path.Combine(program.Get<ManagerApplication>().CommonFilePath, "UILayouts.xml")));
        }

        [Fact]
        public void SettingsSavedAtQuitAreReadAtTheNextStart()
        {
            using Program program = new Program().Start();
            // Changed here so that the restart can show the value was saved at quit.
            program.Get<ManagerApplication>().DataApplication.GetSettingRemotePort().Value = 7123;
            string layouts = Path.Combine(program.Get<ManagerApplication>().CommonFilePath, "UILayouts.xml");
            program.Quit();
            // UI layouts that cannot be read give way to a new one
            File.WriteAllText(layouts, "not a layout");

            // The same Program instance starts again, so it reads the files the quit wrote and the
            // test altered.
            program.Start();
            Assert.Equal(7123, program.Get<ManagerApplication>().DataApplication.GetRemotePort());
            // A current layout still exists even though the file on disk could not be read.
            Assert.NotNull(program.Get<ManagerUI>().GetCurrentLayout());
        }

        [Fact]
        public void StaysUnlicensedWhateverTheSettingsFileHolds()
        {
            using Program program = new Program().Start();
            ManagerApplication managerApplication = program.Get<ManagerApplication>();
            string settings = Path.Combine(managerApplication.CommonFilePath, "Settings.xml");
            program.Quit();
            string written = File.ReadAllText(settings);
            // The file written at quit holds demo mode on and animation off.
            Assert.Contains("<DemoMode>true</DemoMode>", written);
            Assert.Contains("<AnimationEnable>false</AnimationEnable>", written);
            // Flipping both flags in the file must have no effect on the next start.
            File.WriteAllText(settings, written
                .Replace("<DemoMode>true</DemoMode>", "<DemoMode>false</DemoMode>")
                .Replace("<AnimationEnable>false</AnimationEnable>", "<AnimationEnable>true</AnimationEnable>"));

            program.Start();
            DataApplication dataApplication = program.Get<ManagerApplication>().DataApplication;
            Assert.True(dataApplication.DemoMode);
            Assert.False(dataApplication.AnimationEnable);
        }
    }
}
