/*
 * Tests that start the program and check its rendering presets, the Volume components in the
 * scene, the HDRP overrides on each volume profile and the editor camera. Most steps are driven
 * through a Person, which runs scripted "click" and "type" commands on named UI objects; a few go
 * straight through ManagerCommands. After each change the tests call Undo and Redo and check that
 * the state comes back. program.Frames(1) lets the UI rebuild before a widget is read, and
 * RunUntil waits for changes that the program applies over later frames. Each test disposes its
 * Program through using.
 */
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
        /// <summary>
        /// Finds every loaded, active Volume in the scene. The tests compare it with a one-element
        /// array, so they expect exactly one volume at a time, that of the active preset.
        /// </summary>
        static Volume[] ActiveVolumes() => Object.FindObjectsOfType<Volume>();

        static DataVolumeProfile AddCustomPreset(Program program)
        {
            ManagerRenderSettings renderSettings = program.Get<ManagerRenderSettings>();
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.CreateCustomRenderingPresetFromPreset(renderSettings.DataRenderSettings.RenderingPresets[0]));
            // Assumes the copy command makes the new preset active, so the active preset is the
            // copy and not RenderingPresets[0].
            return renderSettings.DataRenderSettings.GetActiveRenderingPreset();
        }

        // A custom preset with a fog override whose base height is set to 42.
        static (DataVolumeProfile, DataVolumeOverride) AddFog(Program program)
        {
            DataVolumeProfile preset = AddCustomPreset(program);
            ManagerCommands commands = program.Get<ManagerCommands>();
            commands.AddCommand(new ManagerCommands.AddVolumeOverride(preset, DataVolumeOverrideFog.Name));
            DataVolumeOverride fog = preset.GetDataVolumeOverride(DataVolumeOverrideFog.Name);
            // The as-cast yields null if baseHeight is not a DataParameterFloat, and the next line
            // would then throw. The edited clone is applied through SetVolumeOverrideProperty
            // instead of being set on the override directly.
            DataParameterFloat baseHeight = fog.GetProperty("baseHeight").Clone() as DataParameterFloat;
            baseHeight.Value = 42f;
            commands.AddCommand(new ManagerCommands.SetVolumeOverrideProperty(preset, fog, baseHeight));
            return (preset, fog);
        }

        /// <summary>
        /// Gives NaN when the profile has no Fog override. NaN never equals 42f or 0f, so a missing
        /// override fails the assertions and RunUntil keeps waiting.
        /// </summary>
        static float FogBaseHeight(VolumeProfile profile) => profile.TryGet(out Fog fog) ? fog.baseHeight.value : float.NaN;

        // The Rendering window, opened from the menu bar, with a custom preset copied from the default one
        static Person OpenRenderingWindowWithACustomPreset(Program program)
        {
            Person person = new Person(System.Console.Out);
            person.Run("click buttonRenderingWindow");
            person.Run("click buttonCopyPreset");
            return person;
        }

        [Fact]
        public void TheRenderingWindowCopiesRenamesSelectsAndDeletesPresetsAndUndoTakesEachBack()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            DataRenderSettings renderSettings = program.Get<ManagerRenderSettings>().DataRenderSettings;
            DataVolumeProfile preset = renderSettings.RenderingPresets[0];
            Person person = OpenRenderingWindowWithACustomPreset(program);
            DataVolumeProfile custom = renderSettings.GetActiveRenderingPreset();
            // Clicking buttonCopyPreset makes the copy the active preset in place of the default.
            Assert.NotSame(preset, custom);
            Assert.Equal(new[] { custom.Volume }, ActiveVolumes());

            person.Run("type Preset/parametersEditorBuilder/ListContent/Name/inputField Night");
            Assert.Equal("Night", custom.GetName());
            // One frame lets the dropdown rebuild its option labels after the rename, before
            // option 0 is chosen.
            program.Frames(1);
            // Option 0 is the default preset. Choosing it swaps the scene's volume, and deleting
            // is then disabled.
            person.Run("type Preset/dropdown 0");
            Assert.Equal(new[] { preset.Volume }, ActiveVolumes());
            Assert.False(Person.Find("buttonDeletePreset").GetComponent<UnityEngine.UI.Button>().interactable);
            // Undoing the selection makes the renamed custom preset active again, and the dropdown
            // shows "Night" after one frame.
            commands.Undo();
            Assert.Equal(new[] { custom.Volume }, ActiveVolumes());
            program.Frames(1);
            TMPro.TMP_Dropdown presets = Person.Find("Preset/dropdown").GetComponent<TMPro.TMP_Dropdown>();
            Assert.Equal("Night", presets.options[presets.value].text);

            person.Run("click buttonDeletePreset");
            program.Frames(1);
            // Deleting the custom preset leaves only the default in the list.
            Assert.Equal(new[] { preset }, renderSettings.RenderingPresets);
            commands.Undo();
            Assert.Equal(new[] { custom.Volume }, ActiveVolumes());
            // The undo order runs: delete, then rename, which brings back the generated name, then
            // copy, which makes the default active again.
            commands.Undo();
            program.Frames(1);
            Assert.Equal("Custom preset from Default Rendering Preset", Person.Find("Preset/parametersEditorBuilder/ListContent/Name/inputField").GetComponent<TMPro.TMP_InputField>().text);
            commands.Undo();
            program.Frames(1);
            Assert.Equal(new[] { preset.Volume }, ActiveVolumes());
            commands.Redo();
            // Redo repeats the copy, so the preset at index 1 is the new active one.
            Assert.Equal(new[] { renderSettings.RenderingPresets[1].Volume }, ActiveVolumes());
        }

        [Fact]
        public void ADeletedCustomPresetComesBackActiveWithItsOverridesOnUndo()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            (DataVolumeProfile custom, _) = AddFog(program);

            // Deletion goes by the preset's Id. One frame then lets the scene update before the
            // list is counted.
            commands.AddCommand(new ManagerCommands.DeleteCustomRenderingPreset(custom.Id));
            program.Frames(1);
            Assert.Single(program.Get<ManagerRenderSettings>().DataRenderSettings.RenderingPresets);
            commands.Undo();

            // After the undo the same DataVolumeProfile object and its Volume are restored. The
            // fog value of 42 is kept, not reset.
            Volume volume = Assert.Single(ActiveVolumes());
            Assert.Same(custom.Volume, volume);
            Assert.Equal(42f, FogBaseHeight(volume.profile));
        }

        [Fact]
        public void TheRenderingWindowAddsSetsResetsAndRemovesOverridesOfTheCustomPresetAndUndoTakesEachBack()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            Person person = OpenRenderingWindowWithACustomPreset(program);
            DataVolumeProfile custom = program.Get<ManagerRenderSettings>().DataRenderSettings.GetActiveRenderingPreset();
            person.Run("click Overrides/buttonAdd");
            person.Run("click Fog/button");
            // Adding Fog a second time is refused, and the program status reads "Command
            // cancelled".
            person.Run("click Overrides/buttonAdd");
            person.Run("click Fog/button");
            Assert.Equal("Command cancelled", program.Status);
            person.Run("click Fog/showContent/toggleShowContent");
            TMPro.TMP_InputField baseHeight = Person.Find("Base Height/sliderWithInputField/inputField").GetComponent<TMPro.TMP_InputField>();

            person.Run("type \"Base Height/sliderWithInputField/inputField\" 42");
            // The typed value reaches the volume profile after a few frames, so the test waits for
            // it instead of checking at once.
            program.RunUntil(() => FogBaseHeight(custom.VolumeProfile) == 42f);
            person.Run("click Fog/buttonReset");
            // Reset sets base height to 0 and updates the input field as well.
            Assert.Equal(0f, FogBaseHeight(custom.VolumeProfile));
            Assert.Equal("0", baseHeight.text);
            commands.Undo();
            Assert.Equal(42f, FogBaseHeight(custom.VolumeProfile));
            Assert.Equal("42", baseHeight.text);

            person.Run("click Fog/buttonRemove");
            Assert.False(custom.VolumeProfile.TryGet(out Fog _));
            Assert.Empty(custom.DataVolumeOverrides);
            // Undoing the removal restores the Fog override with its 42 value. After one frame its
            // Remove button is shown again.
            commands.Undo();
            Assert.Equal(42f, FogBaseHeight(custom.VolumeProfile));
            program.Frames(1);
            Assert.True(Person.Find("Fog/buttonRemove").activeInHierarchy);
            // These two undos take back setting 42 and then adding Fog; the undone reset and
            // removal no longer count. No Fog is left.
            commands.Undo();
            commands.Undo();
            Assert.False(custom.VolumeProfile.TryGet(out Fog _));

            // Ray tracing shows its own parameters, the layer mask among them, which has no editor
            person.Run("click Overrides/buttonAdd");
            person.Run("click \"" + DataVolumeOverrideAmbientOcclusion.Name + "/button\"");
            person.Run("click \"" + DataVolumeOverrideAmbientOcclusion.Name + "/showContent/toggleShowContent\"");
            person.Run("type \"Ray Tracing/toggleValue\" true");
            // The "Ray Length" row only shows once ray tracing is turned on.
            Assert.True(Person.Find("Ray Length").activeInHierarchy);
        }

        [Fact]
        public void TheRenderQualitySetInTheRenderingWindowScalesTheDynamicResolution()
        {
            using Program program = new Program().Start();
            Person person = new Person(System.Console.Out);
            person.Run("click buttonRenderingWindow");

            person.Run("type \"Render Quality/sliderIntWithInputField/slider\" 50");
            // A render quality of 50 gives a dynamic resolution scale of 0.5.
            program.RunUntil(() => DynamicResolutionHandler.scaler() == 0.5f);
            program.Get<ManagerCommands>().Undo();
            // Undo brings the scale back to 1 and the slider back to 100.
            Assert.Equal(1f, DynamicResolutionHandler.scaler());
            Assert.Equal(100f, Person.Find("Render Quality/sliderIntWithInputField/slider").GetComponent<UnityEngine.UI.Slider>().value);
        }

        [Fact]
        public void TheMenuBarViewButtonsAndQualityTogglesDriveOnlyTheEditorCamera()
        {
            using Program program = new Program().Start();
            Person person = new Person(System.Console.Out);
            Camera editorCamera = program.Get<ManagerUI>().EditorCamera;

            person.Run("click buttonViewTop");
            // The top view looks straight down, so forward is -Y, within a 0.001 tolerance.
            Assert.True(Vector3.Distance(-Vector3.up, editorCamera.transform.forward) < 0.001f);
            person.Run("click buttonViewLeft");
            // The left view looks along +X.
            Assert.True(Vector3.Distance(Vector3.right, editorCamera.transform.forward) < 0.001f);
            person.Run("type toggleIsometricView true");
            Assert.True(editorCamera.orthographic);

            person.Run("type toggleEditorQualityDraft true");
            // In draft quality the camera's volume layer mask is 0, so no volume layer is picked
            // up.
            Assert.Equal(0, (int)editorCamera.GetComponent<HDAdditionalCameraData>().volumeLayerMask);
            person.Run("type toggleEditorQualityOff true");
            // The Off setting disables the camera. Full enables it again and sets the mask to ~0,
            // meaning all layers.
            Assert.False(editorCamera.enabled);
            person.Run("type toggleEditorQualityFull true");
            Assert.True(editorCamera.enabled);
            Assert.Equal(~0, (int)editorCamera.GetComponent<HDAdditionalCameraData>().volumeLayerMask);
        }

        [Fact]
        public void TheRenderingWindowSwitchTurnsTheVisualEnvironmentOfTheActivePresetOffAndOn()
        {
            using Program program = new Program().Start();
            Person person = OpenRenderingWindowWithACustomPreset(program);
            DataVolumeProfile custom = program.Get<ManagerRenderSettings>().DataRenderSettings.GetActiveRenderingPreset();
            person.Run("click Overrides/buttonAdd");
            person.Run("click \"" + DataVolumeOverrideVisualEnvironment.Name + "/button\"");
            // Adding the override puts a VisualEnvironment into the preset's HDRP profile.
            Assert.True(custom.VolumeProfile.TryGet(out VisualEnvironment visualEnvironment));

            person.Run("type toggleVisualEnvironment false");
            // The toggle turns that component's active flag off and on.
            Assert.False(visualEnvironment.active);
            person.Run("type toggleVisualEnvironment true");
            Assert.True(visualEnvironment.active);
            // a copy keeps its sky
            person.Run("click buttonCopyPreset");
            Assert.True(program.Get<ManagerRenderSettings>().DataRenderSettings.GetActiveRenderingPreset().VolumeProfile.TryGet(out VisualEnvironment copied));
            // The copy's VisualEnvironment has the same sky type as the original.
            Assert.Equal(visualEnvironment.skyType.value, copied.skyType.value);
        }
    }
}
