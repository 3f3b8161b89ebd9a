/*
 * Checks startup and the workpage through the shell: the load messages, the empty views before
 * editing, and opening the coupling tree with Edit.... It also covers tab reuse, region
 * properties, renaming, closing and design point updates. Most tests prepend a two-participant
 * setup with one Force transfer. The attribute makes the assembly's tests run one at a time.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Melmedex.MultiphysicsCoupling.GUI.Tests
{
    using Xunit;

    /// <summary>The start: the host loads the add-in, and its workpage opens from the schematic.</summary>
    public class StartTests
    {
        /// <summary>
        /// Fluid and Solid each get a Face region named wall; Fluid's Force is an output and
        /// Solid's is the matching input.
        /// </summary>
        private static readonly string[] Setup =
        {
            "participant Fluid CoSimulation",
            "participant Solid SteadyStaticData",
            "region Fluid wall Face",
            "region Solid wall Face",
            "variable Fluid wall Force output Force",
            "variable Solid wall Force input Force",
        };

        private static string Run(params string[] commands)
        {
            return ShellSession.Run(Concat(Setup, commands));
        }

        /// <summary>
        /// Copies both arrays into one, first then second, keeping the command order.
        /// </summary>
        private static string[] Concat(string[] first, string[] second)
        {
            var all = new string[first.Length + second.Length];
            first.CopyTo(all, 0);
            second.CopyTo(all, first.Length);
            return all;
        }

        [Fact]
        public void StartLoadsTheAddinAndItsViews()
        {
            // No setup is run here, so the views have nothing to show yet.
            string output = ShellSession.Run("show Solution Information", "show SystemCoupling.Scene");

            // The output must begin with these four load lines in this order: the Melviren load
            // completes before IDefineGui.Load starts.
            Assert.StartsWith("Melviren.MultiphysicsCoupling.GUI: Load Started\nMelviren.MultiphysicsCoupling.GUI: Load Finished\n"
                + "Melmedex.MultiphysicsCoupling.GUI: IDefineGui.Load Started\nMelmedex.MultiphysicsCoupling.GUI: IDefineGui.Load Finished\n", output);
            Assert.Equal("[Solution Information] Solution Information\n  (no log)\n", ShellSession.After(output, "show Solution Information"));
            Assert.Equal("[SystemCoupling.Scene] SystemCoupling.Scene\n  (no chart)\n", ShellSession.After(output, "show SystemCoupling.Scene"));
        }

        [Fact]
        public void EditSetupOpensTheWorkpageWithTheCouplingTree()
        {
            string output = Run("select System Coupling/Setup", "menu", "click Edit...", "show TabContext", "show Data");

            Assert.StartsWith("  Edit...\n", ShellSession.After(output, "menu"));
            // The asterisk marks the active tab, which Edit... opens for system A.
            Assert.Equal("[TabContext] TabContext\n    Project\n  * A:System Coupling\n", ShellSession.After(output, "show TabContext"));
            string tree = ShellSession.After(output, "show Data");
            // Setup is marked as needing attention and Solution as needing an update, shown as
            // bracketed state images.
            Assert.Contains("  label: Schematic A: System Coupling\n  System Coupling\n    Setup [AttentionRequired24x16]", tree);
            Assert.Contains("      Participants\n        Fluid\n          Regions\n            wall\n        Solid\n", tree);
            Assert.Contains("    Solution [UpdateRequired24x16]\n      Solution Information\n        Solution Information\n      Chart Monitors\n", tree);
        }

        [Fact]
        public void EditSolutionReusesTheTabOfItsSetup()
        {
            // Editing the Solution after the Setup brings back the same A tab instead of adding
            // another.
            string output = Run("select System Coupling/Setup", "click Edit...", "tab Project", "select System Coupling/Solution", "click Edit...", "show TabContext");

            Assert.Equal("[TabContext] TabContext\n    Project\n  * A:System Coupling\n", ShellSession.After(output, "show TabContext"));
        }

        [Fact]
        public void SelectingARegionShowsItsProperties()
        {
            string output = Run("select System Coupling/Setup", "click Edit...", "select System Coupling/Setup/Participants/Fluid/Regions/wall", "show Property");

            // The region's properties nest the output variable's Physical Type one level below its
            // Output row.
            Assert.Equal("[Property] Property\n  label: Region : wall\n  columns: Property | Value\n  Topology | Surface\n  Output | Force\n    Physical Type | Force\n",
                ShellSession.After(output, "show Property"));
        }

        [Fact]
        public void RenamingRetitlesLeavingEndsEditingAndReopeningWorks()
        {
            string output = Run("select System Coupling/Setup", "click Edit...", "rename-system Coupling", "show TabContext",
                "tab Project", "show Data", "tab A:Coupling", "show Property", "show Data");

            Assert.Equal("[TabContext] TabContext\n    Project\n  * A:Coupling\n", ShellSession.After(output, "show TabContext"));
            // The first show Data runs on the Project tab; 12 is the length of the prompt line and
            // 22 the length of the expected text.
            Assert.Equal("[Data] Data\n  (empty)\n", output.Substring(output.IndexOf("> show Data\n") + 12, 22));
            // Returning to the renamed tab rebuilds the tree with the new name in its label.
            Assert.StartsWith("[Data] Data\n  label: Schematic A: Coupling\n  System Coupling\n", ShellSession.After(output, "show Data"));
        }

        [Fact]
        public void ClosingTheWorkspaceEndsEditing()
        {
            // Closing the workspace empties the Data view.
            string output = Run("select System Coupling/Setup", "click Edit...", "close", "show Data");

            Assert.Equal("[Data] Data\n  (empty)\n", ShellSession.After(output, "show Data"));
        }

        [Fact]
        public void UpdatingAllDesignPointsRebuildsTheWorkpageWhenItEnds()
        {
            string output = Run("select System Coupling/Setup", "click Edit...", "select System Coupling/Setup/Analysis Settings",
                "update-design-points begin", "view Property", "update-design-points end", "show Data");

            // After the update ends, the tree is rebuilt with its label.
            Assert.StartsWith("[Data] Data\n  label: Schematic A: System Coupling\n", ShellSession.After(output, "show Data"));
        }
    }
}
