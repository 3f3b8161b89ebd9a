/*
 * Checks how the log monitor follows a growing log file. A temp file is bound to the solution's
 * only information entry, and the monitor subscribes to the model. Each Refresh(true) or Reset
 * then pushes the file's text into the monitor, until the monitor unsubscribes.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.Tests
{
    using System.IO;
    using System.Linq;
    using Melmedex.MultiphysicsCoupling.Core;
    using Melmedex.MultiphysicsCoupling.Core.Core;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
    using Xunit;

    public class SolutionInformationLogTests
    {
        /// <summary>
        /// Builds numbered lines starting at 'from'; for example, Lines(51, 10) gives Iteration 51
        /// through Iteration 60, each ending in a newline.
        /// </summary>
        private static string Lines(int from, int count)
        {
            return string.Concat(Enumerable.Range(from, count).Select(i => "Iteration " + i + "\n"));
        }

        [Fact]
        public void LogFollowsNewTextAtTheBottomKeepsTheReadersPlaceAndResets()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, Lines(1, 50));
            var host = new TestHost();
            var model = SolutionInformationModel.GetInstance(host.Solution);
            var entry = CouplingData.Get(host.Project, host.Solution).GetDataObjectsByType<SolutionInformationEntity>().Single();
            entry.FilePath = path;
            model.SolutionInformation = entry;
            var monitor = new SCFileMonitor();
            monitor.SubscribeToLog(model);

            // The first refresh loads all 50 lines and leaves the view scrolled to the bottom.
            model.Refresh(true);
            Assert.Equal(Lines(1, 50), monitor.Text);
            Assert.Equal(monitor.VerticalScrollBarMaximumValue, monitor.VerticalScrollBarValue);

            File.AppendAllText(path, Lines(51, 10));
            model.Refresh(true);
            Assert.EndsWith("Iteration 60\n", monitor.Text);
            Assert.Equal(monitor.VerticalScrollBarMaximumValue, monitor.VerticalScrollBarValue);

            // With the reader scrolled away from the bottom, appended text must not move the
            // scroll position.
            monitor.ScrollTo(5);
            File.AppendAllText(path, Lines(61, 10));
            model.Refresh(true);
            Assert.EndsWith("Iteration 70\n", monitor.Text);
            Assert.Equal(5, monitor.VerticalScrollBarValue);

            // The file shrinks to three lines, and Reset replaces the monitor's text rather than
            // appending to it.
            File.WriteAllText(path, Lines(1, 3));
            model.Reset();
            Assert.Equal(Lines(1, 3), monitor.Text);

            // After Unsubscribe, a refresh no longer reaches the monitor, so its text stays at
            // three lines.
            monitor.Unsubscribe();
            File.AppendAllText(path, Lines(4, 1));
            model.Refresh(true);
            Assert.Equal(Lines(1, 3), monitor.Text);
            File.Delete(path);
        }
    }
}
