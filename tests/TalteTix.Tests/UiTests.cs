using System.Linq;
using TalteTix;
using TalteTix.Player;
using UnityEngine;
using Xunit;

namespace TalteTix.Tests
{
    public class UiTests
    {
        [Fact]
        public void TheMenuAddsAPlaneThatTheInspectorSizeSliderResizes()
        {
            using Program program = new Program().Start();
            Person person = new Person(System.Console.Out);
            person.Run("click buttonAddObjectMeshCameraFacingPlane");
            program.Frames(5);
            DataObjectMeshCameraFacingPlane plane = program.Get<ManagerObjects>().GetDataObjects().OfType<DataObjectMeshCameraFacingPlane>().Single();
            Assert.Equal(plane, program.Get<ManagerObjects>().GetDataObjectSelected());

            ParameterEditorFloatSlider size = Object.FindObjectsOfType<ParameterEditorFloatSlider>().Single(e => e.name == "Size");
            person.Run("type \"" + Person.PathOf(size.GetComponentInChildren<TMPro.TMP_InputField>().transform) + "\" 5");
            program.Frames(60);

            Assert.Equal(5f, (plane.GetProperty("size") as DataParameterFloat).Value);
            program.Get<ManagerCommands>().Undo();
            Assert.Equal(3.2f, (plane.GetProperty("size") as DataParameterFloat).Value);
        }
    }
}
