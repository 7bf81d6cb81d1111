using System;
using System.IO;
using System.Linq;
using TalteTix;
using Xunit;

namespace TalteTix.Tests
{
    public class ProjectTests
    {
        [Fact]
        public void AnAnimationSavedWithTheProjectReadsBackWithItsKeyFrames()
        {
            using Program program = new Program().Start();
            ManagerAnimations animations = program.Get<ManagerAnimations>();
            ManagerObjects objects = program.Get<ManagerObjects>();
            DataObject plane = objects.AddDataObject(typeof(DataObjectMeshCameraFacingPlane));
            objects.LoadObject(plane, loaded => { });
            program.RunUntil(() => plane.Loaded);
            DataAnimation animation = animations.AddAnimation(plane.Id);
            animations.AddKeyFrame(animation.Id, "position", plane.Id, 0f);
            animations.AddKeyFrame(animation.Id, "position", plane.Id, 2.5f);

            string directory = Path.Combine(program.Home, "Saved Project");
            bool saved = false;
            program.Get<ManagerProject>().SaveProjectAs(directory, () => saved = true);
            program.RunUntil(() => saved);
            program.Get<ManagerProject>().LoadProject(directory);
            program.RunUntil(() => animations.Animations.Count == 1 && program.Get<ManagerProject>().Initialized);

            DataAnimation read = animations.Animations[0];
            Assert.Equal(animation.Id, read.Id);
            Assert.Equal(new[] { 0f, 2.5f }, read.GetAnimatedProperty("position").KeyFrames.Select(k => k.GetTime()));
        }
    }
}
