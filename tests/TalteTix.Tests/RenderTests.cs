using TalteTix;
using UnityEngine.Rendering.HighDefinition;
using Xunit;

namespace TalteTix.Tests
{
    public class RenderTests
    {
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
    }
}
