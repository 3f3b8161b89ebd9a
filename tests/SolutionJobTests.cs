/*
 * Drives solution jobs through the shell process and checks what it prints. The tests cover chart
 * creation and naming, the menus that add and remove chart variables, chart and series properties,
 * deletion, the View menu toggle, solution information entries with the beta log feature, and
 * renaming. Each test's commands run after a shared prefix that ends with one chart created. The
 * assertions cut the output per command with ShellSession.First or ShellSession.After.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.Tests
{
    using System.IO;
    using System.Linq;
    using Xunit;

    /// <summary>Solution jobs through the shell: convergence charts, their variables and the solution information entries.</summary>
    public class SolutionJobTests
    {
        /// <summary>
        /// Slash-separated tree paths that the shell's select and set commands take, from the
        /// system down.
        /// </summary>
        private const string Charts = "System Coupling/Solution/Chart Monitors";

        private const string Logs = "System Coupling/Solution/Solution Information";

        /// <summary>
        /// Prepends the shared transfer setup, an update and the creation of a chart, so every test
        /// starts with one chart named Chart in Chart Monitors.
        /// </summary>
        private static string Run(params string[] commands)
        {
            return ShellSession.Run(SetupJobTests.WithTransfers.Concat(new[] { "click Update", "select " + Charts, "click Create Chart" }).Concat(commands).ToArray());
        }

        [Fact]
        public void CreateChartNamesChartsAndSelectingOneBindsTheChartView()
        {
            string output = Run("click Create Chart", "select " + Charts + "/Chart", "show Data", "show SystemCoupling.Scene");

            // A second Create Chart yields Chart 2. The chart last selected carries the asterisk,
            // and the chart view names that chart.
            Assert.EndsWith("      Chart Monitors\n        Chart *\n        Chart 2\n", ShellSession.After(output, "show Data"));
            Assert.Equal("[SystemCoupling.Scene] System Coupling Chart Monitor : Chart\n  chart: Chart; x: Iteration (Linear); y: Value (Linear)\n", ShellSession.After(output, "show SystemCoupling.Scene"));
        }

        [Fact]
        public void AddAndRemoveVariableMenusFollowTheChartsVariables()
        {
            string output = Run("select " + Charts + "/Chart", "menu", "click Add Variable/Solid/Data Transfer/RMS Change", "show Data", "menu",
                "click Remove Variable/Solid:Data Transfer:RMS Change", "show Data");

            // Before adding, RMS Change is offered under Solid's Data Transfer. After adding, it
            // leaves that menu and appears under Remove Variable as Participant:Transfer:Variable,
            // the same name its tree row uses.
            Assert.StartsWith("  Add Variable\n    Fluid\n      Data Transfer 2\n        RMS Change\n        Sum\n    Solid\n      Data Transfer\n        RMS Change\n        Sum\n  Remove Variable\n",
                ShellSession.First(output, "menu"));
            Assert.StartsWith("  Add Variable\n    Fluid\n      Data Transfer 2\n        RMS Change\n        Sum\n    Solid\n      Data Transfer\n        Sum\n  Remove Variable\n    Solid:Data Transfer:RMS Change\n",
                ShellSession.After(output, "menu"));
            Assert.EndsWith("        Chart *\n          Solid:Data Transfer:RMS Change\n", ShellSession.First(output, "show Data"));
            Assert.EndsWith("        Chart *\n", ShellSession.After(output, "show Data"));
        }

        [Fact]
        public void AddVariableIsDisabledWhileAllDesignPointsUpdate()
        {
            // Starting a design point update disables Add Variable and each item beneath it.
            string output = Run("select " + Charts + "/Chart", "update-design-points begin", "menu");

            Assert.StartsWith("  Add Variable (disabled)\n    Fluid (disabled)\n      Data Transfer 2 (disabled)\n        RMS Change (disabled)\n", ShellSession.After(output, "menu"));
        }

        [Fact]
        public void ChartsAndTheirVariablesAreEditedInTheProperties()
        {
            string output = Run("select " + Charts + "/Chart", "click Add Variable/Solid/Data Transfer/RMS Change", "view Property",
                "set Axis Y/Scale = Common Log", "set Axis Y/Automatic Range = False", "set Axis Y/Range Minimum = 5", "set Axis Y/Range Minimum = 0.1", "show Property",
                "view Data", "select " + Charts + "/Chart/Solid:Data Transfer:RMS Change", "view Property", "set Style/Line Width = 3", "set Style/Color = #0080FF", "show Property",
                "show SystemCoupling.Scene");

            // The minimum of 5, above the maximum of 1 listed below, leaves the property
            // unchanged, while the later 0.1 is accepted.
            Assert.Equal("not changed\n", ShellSession.After(output, "set Axis Y/Range Minimum = 5"));
            Assert.Contains("  Axis Y\n    Title | Value (editable)\n    Scale | Common Log <Linear, Common Log, Natural Log> (editable)\n    Automatic Range | False (editable)\n    Range Minimum | 0.1 (editable)\n    Range Maximum | 1 (editable)\n",
                ShellSession.First(output, "show Property"));
            Assert.Contains("  Style\n    Color | #0080FF (editable)\n    Line Width | 3 (editable)\n", ShellSession.After(output, "show Property"));
            // The chart view picks up the Common Log scale chosen above and plots the added
            // series.
            Assert.Contains("y: Value (CommonLog)\n  series Solid:Data Transfer:RMS Change: (1, 0.5) (2, 0.25) (3, 0.125) (4, 0.0625) (5, 0.03125)\n", ShellSession.After(output, "show SystemCoupling.Scene"));
        }

        [Fact]
        public void DeletingAChartClearsTheChartView()
        {
            // The variable is removed with the Delete menu item and the chart with the delete key,
            // leaving Chart Monitors empty and the chart view with no chart.
            string output = Run("select " + Charts + "/Chart", "click Add Variable/Solid/Data Transfer/RMS Change", "select " + Charts + "/Chart/Solid:Data Transfer:RMS Change",
                "click Delete", "select " + Charts + "/Chart", "key delete", "show Data", "show SystemCoupling.Scene");

            Assert.EndsWith("      Chart Monitors\n", ShellSession.After(output, "show Data"));
            Assert.Equal("[SystemCoupling.Scene] System Coupling Chart Monitor : No data\n  (no chart)\n", ShellSession.After(output, "show SystemCoupling.Scene"));
        }

        [Fact]
        public void TheViewMenuShowsAndTogglesTheChartView()
        {
            // The chart view starts checked in the View menu, and clicking the item unchecks it;
            // on the Project tab the menu prints nothing.
            string output = Run("menu View", "click View/System Coupling Chart", "menu View", "tab Project", "menu View");

            Assert.Equal("  System Coupling Chart (checked)\n", ShellSession.First(output, "menu View"));
            // The second of three runs has neither First nor After, so the output is split at that
            // prompt and cut at the next one.
            Assert.Equal("  System Coupling Chart\n", output.Split("> menu View\n")[2].Split("> ")[0]);
            Assert.Equal(string.Empty, ShellSession.After(output, "menu View"));
        }

        [Fact]
        public void SelectingASolutionInformationEntryShowsItsLog()
        {
            // Selecting the default entry shows its run log, and its menu offers no Delete.
            string output = Run("select " + Logs + "/Solution Information", "show Solution Information", "menu");

            Assert.StartsWith("[Solution Information] Solution Information : Solution Information\nSystem Coupling run:", ShellSession.After(output, "show Solution Information"));
            Assert.DoesNotContain("Delete", ShellSession.After(output, "menu"));
        }

        [Fact]
        public void CreateSolutionInformationIsABetaFeatureThatShowsAChosenLog()
        {
            string log = Path.GetTempFileName();
            File.WriteAllText(log, "line one\nline two\n");
            // The path is given to the answer command before the menu item is clicked, so the
            // created entry shows this file's two lines.
            string[] commands = SetupJobTests.Coupled.Concat(new[] { "select " + Logs, "menu", "answer " + log, "click Create Solution Information (Beta)",
                "select " + Logs + "/Solution Information 2", "show Solution Information", "click Delete", "show Data" }).ToArray();

            // The same commands run with the beta flag off and on. With it off the menu is empty,
            // so only that first menu is checked.
            string off = ShellSession.Run(commands);
            string on = ShellSession.RunWith(true, commands);

            Assert.Equal(string.Empty, ShellSession.First(off, "menu"));
            Assert.Equal("  Create Solution Information (Beta)\n", ShellSession.First(on, "menu"));
            Assert.Equal("[Solution Information] Solution Information : Solution Information 2\nline one\nline two\n", ShellSession.After(on, "show Solution Information"));
            // After Delete, only the default entry remains.
            Assert.EndsWith("      Solution Information\n        Solution Information\n      Chart Monitors\n", ShellSession.After(on, "show Data"));
            File.Delete(log);
        }

        [Fact]
        public void ChartsVariablesAndLogsAreRenamedUnlessTheNameIsTaken()
        {
            // Renaming Chart 2 to the taken name Chart prints an error and keeps the old name, so
            // the next set still finds Chart 2. Charts, variables and logs each take a free new
            // name.
            string output = Run("click Create Chart", "set " + Charts + "/Chart 2 = Chart", "set " + Charts + "/Chart 2 = Forces",
                "select " + Charts + "/Forces", "click Add Variable/Solid/Data Transfer/RMS Change", "set " + Charts + "/Forces/Solid:Data Transfer:RMS Change = Force RMS",
                "set " + Logs + "/Solution Information = Run Log", "show Data");

            Assert.Equal("error: The name 'Chart' is already in use.\n", ShellSession.After(output, "set " + Charts + "/Chart 2 = Chart"));
            Assert.EndsWith("      Solution Information\n        Run Log\n      Chart Monitors\n        Chart\n        Forces *\n          Force RMS\n", ShellSession.After(output, "show Data"));
        }
    }
}
