using System.Linq;
using TalteTix;
using TalteTix.Player;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using Xunit;

namespace TalteTix.Tests
{
    public class RenderTests
    {
        static Volume[] ActiveVolumes() => Object.FindObjectsOfType<Volume>();

        static DataVolumeProfile AddCustomPreset(Program program)
        {
            ManagerRenderSettings renderSettings = program.Get<ManagerRenderSettings>();
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.CreateCustomRenderingPresetFromPreset(renderSettings.DataRenderSettings.RenderingPresets[0]));
            return renderSettings.DataRenderSettings.GetActiveRenderingPreset();
        }

        // A custom preset with a fog override whose base height is set to 42.
        static (DataVolumeProfile, DataVolumeOverride) AddFog(Program program)
        {
            DataVolumeProfile preset = AddCustomPreset(program);
            ManagerCommands commands = program.Get<ManagerCommands>();
            commands.AddCommand(new ManagerCommands.AddVolumeOverride(preset, DataVolumeOverrideFog.Name));
            DataVolumeOverride fog = preset.GetDataVolumeOverride(DataVolumeOverrideFog.Name);
            DataParameterFloat baseHeight = fog.GetProperty("baseHeight").Clone() as DataParameterFloat;
            baseHeight.Value = 42f;
            commands.AddCommand(new ManagerCommands.SetVolumeOverrideProperty(preset, fog, baseHeight));
            return (preset, fog);
        }

        static float FogBaseHeight(VolumeProfile profile) => profile.TryGet(out Fog fog) ? fog.baseHeight.value : float.NaN;

        [Fact]
        public void AVolumeOverrideSetThroughItsDataReachesTheActiveProfile()
        {
            using Program program = new Program().Start();
            ManagerRenderSettings renderSettings = program.Get<ManagerRenderSettings>();
            DataVolumeProfile preset = renderSettings.CreateCustomRenderingPresetFromPreset(renderSettings.DataRenderSettings.RenderingPresets[0]);
            ManagerCommands commands = program.Get<ManagerCommands>();
            commands.AddCommand(new ManagerCommands.AddVolumeOverride(preset, DataVolumeOverrideFog.Name));
            DataVolumeOverride fog = preset.GetDataVolumeOverride(DataVolumeOverrideFog.Name);
            DataParameterFloat baseHeight = fog.GetProperty("baseHeight").Clone() as DataParameterFloat;
            baseHeight.Value = 42f;

            commands.AddCommand(new ManagerCommands.SetVolumeOverrideProperty(preset, fog, baseHeight));

            Assert.True(preset.VolumeProfile.TryGet(out Fog profileFog));
            Assert.Equal(42f, profileFog.baseHeight.value);
            Assert.True(profileFog.baseHeight.overrideState);
            commands.Undo();
            Assert.Equal(0f, profileFog.baseHeight.value);
        }

        [Fact]
        public void ACustomPresetIsTheOnlyActiveVolumeThroughSelectRenameUndoAndRedo()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            DataVolumeProfile preset = program.Get<ManagerRenderSettings>().DataRenderSettings.RenderingPresets[0];
            DataVolumeProfile custom = AddCustomPreset(program);
            Assert.Equal(new[] { custom.Volume }, ActiveVolumes());

            commands.AddCommand(new ManagerCommands.SetRenderingPresetName(custom.Id, "Night"));
            Assert.Equal("Night", custom.GetName());
            commands.AddCommand(new ManagerCommands.SetRenderingPreset(preset.Id));
            Assert.Equal(new[] { preset.Volume }, ActiveVolumes());
            commands.Undo();
            Assert.Equal(new[] { custom.Volume }, ActiveVolumes());

            commands.Undo();
            commands.Undo();
            program.Frames(1);
            Assert.Equal(new[] { preset.Volume }, ActiveVolumes());
            commands.Redo();
            Assert.Equal(new[] { program.Get<ManagerRenderSettings>().DataRenderSettings.RenderingPresets[1].Volume }, ActiveVolumes());
        }

        [Fact]
        public void ADeletedCustomPresetComesBackActiveWithItsOverridesOnUndo()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            (DataVolumeProfile custom, _) = AddFog(program);

            commands.AddCommand(new ManagerCommands.DeleteCustomRenderingPreset(custom.Id));
            program.Frames(1);
            Assert.Single(program.Get<ManagerRenderSettings>().DataRenderSettings.RenderingPresets);
            commands.Undo();

            Volume volume = Assert.Single(ActiveVolumes());
            Assert.Same(custom.Volume, volume);
            Assert.Equal(42f, FogBaseHeight(volume.profile));
        }

        [Fact]
        public void AnOverrideRemovedOrResetComesBackWithItsValuesOnUndo()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            (DataVolumeProfile custom, DataVolumeOverride fog) = AddFog(program);

            commands.AddCommand(new ManagerCommands.RemoveVolumeOverride(custom, fog));
            Assert.False(custom.VolumeProfile.TryGet(out Fog _));
            commands.Undo();
            Assert.Equal(42f, FogBaseHeight(custom.VolumeProfile));

            commands.AddCommand(new ManagerCommands.ResetCustomRenderingPresetOverrideProperties(custom, fog));
            Assert.Equal(0f, FogBaseHeight(custom.VolumeProfile));
            commands.Undo();
            Assert.Equal(42f, FogBaseHeight(custom.VolumeProfile));
        }

        [Fact]
        public void TheRenderQualitySettingScalesTheDynamicResolution()
        {
            using Program program = new Program().Start();
            DataParameterInt quality = program.Get<ManagerRenderSettings>().DataRenderSettings.GetSettingRenderQuality().Clone() as DataParameterInt;
            quality.Value = 50;

            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.SetRenderSetting(quality));

            Assert.Equal(0.5f, DynamicResolutionHandler.scaler());
            program.Get<ManagerCommands>().Undo();
            Assert.Equal(1f, DynamicResolutionHandler.scaler());
        }

        [Fact]
        public void TheMenuBarViewButtonsAndQualityTogglesDriveOnlyTheEditorCamera()
        {
            using Program program = new Program().Start();
            Person person = new Person(System.Console.Out);
            Camera editorCamera = program.Get<ManagerUI>().EditorCamera;

            person.Run("click buttonViewTop");
            Assert.True(Vector3.Distance(-Vector3.up, editorCamera.transform.forward) < 0.001f);
            person.Run("click buttonViewLeft");
            Assert.True(Vector3.Distance(Vector3.right, editorCamera.transform.forward) < 0.001f);
            person.Run("type toggleIsometricView true");
            Assert.True(editorCamera.orthographic);

            person.Run("type toggleEditorQualityDraft true");
            Assert.Equal(0, (int)editorCamera.GetComponent<HDAdditionalCameraData>().volumeLayerMask);
            person.Run("type toggleEditorQualityOff true");
            Assert.False(editorCamera.enabled);
            person.Run("type toggleEditorQualityFull true");
            Assert.True(editorCamera.enabled);
            Assert.Equal(~0, (int)editorCamera.GetComponent<HDAdditionalCameraData>().volumeLayerMask);
        }

        [Fact]
        public void TheVisualEnvironmentOfTheActivePresetIsTurnedOffAndOn()
        {
            using Program program = new Program().Start();
            DataVolumeProfile custom = AddCustomPreset(program);
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddVolumeOverride(custom, DataVolumeOverrideVisualEnvironment.Name));
            Assert.True(custom.VolumeProfile.TryGet(out VisualEnvironment visualEnvironment));
            DisableVisualEnvironment switcher = new GameObject("Visual environment switch").AddComponent<DisableVisualEnvironment>();

            switcher.TurnOffVisualEnvironment();
            Assert.False(visualEnvironment.active);
            switcher.TurnOnVisualEnvironment();
            Assert.True(visualEnvironment.active);
        }
    }
}
