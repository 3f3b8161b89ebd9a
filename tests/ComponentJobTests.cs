/*
 * Drives component jobs of the coupling system through scripted shell sessions and checks the text
 * each session prints. Every test appends its own commands to SetupJobTests.WithTransfers, so it
 * starts from two coupled participants that already hold two data transfers. Run joins those setup
 * commands with the test's commands and hands the whole array to ShellSession.Run in one call. The
 * assertions then cut the returned transcript at a command with ShellSession.First or
 * ShellSession.After and compare pieces of it: toolbar and menu items with their "(disabled)"
 * marks, tree rows with icon names in brackets, dialog and status lines, and solution log lines.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.Tests
{
    using System.IO;
    using System.Linq;
    using Xunit;

    /// <summary>Component jobs through the shell: the run, its continuation, refresh, reset and cleaning, restart points and export.</summary>
    public class ComponentJobTests
    {
        /// <summary>
        /// The shared setup always comes first, so the test's commands act on a project whose
        /// transfers already exist and which has been opened for editing.
        /// </summary>
        private static string Run(params string[] commands)
        {
            return ShellSession.Run(SetupJobTests.WithTransfers.Concat(commands).ToArray());
        }

        [Fact]
        public void UpdateRunsTheSolutionAndShowsItsLog()
        {
            // Update is clicked a second time after the log has been shown once, and the last
            // assertion compares the two logs. So a repeated Update on an up-to-date solution must
            // print the same log text.
            string output = Run("toolbar", "click Update", "show Data", "show Solution Information", "click Update", "show Solution Information");

            // Before any run has finished, the toolbar offers Update but shows Continue
            // Calculation as disabled.
            Assert.Equal("  Update\n  Continue Calculation (disabled)\n", ShellSession.After(output, "toolbar"));
            Assert.Contains("    Solution [UpToDate24x16]\n", ShellSession.After(output, "show Data"));
            string log = ShellSession.First(output, "show Solution Information");
            Assert.StartsWith("[Solution Information] Solution Information : Solution Information\nSystem Coupling run: General analysis, 1 step, 1 to 5 iterations a step\n", log);
            Assert.Contains("Data transfer: Data Transfer (Fluid:wall:Force to Solid:wall:Force)\n", log);
            // Iteration 5 ends step 1 with both transfers' RMS change at 3.125E-002, which is
            // 0.03125 written with three decimals and a signed three-digit exponent.
            Assert.Contains("  Iteration 5, Data Transfer RMS Change 3.125E-002, Data Transfer 2 RMS Change 3.125E-002\nRun completed at step 1\n", log);
            Assert.Equal(log, ShellSession.After(output, "show Solution Information"));
        }

        [Fact]
        public void UpdateItemsAreDisabledWhileAllDesignPointsUpdate()
        {
            // The toolbar and the menu are read between "update-design-points begin" and "end",
            // while the design-point update is under way. The tree is shown only after "end".
            string output = Run("select System Coupling/Solution", "update-design-points begin", "toolbar", "menu", "update-design-points end", "show Data");

            Assert.StartsWith("  Update (disabled)\n", ShellSession.After(output, "toolbar"));
            Assert.StartsWith("  Update (disabled)\n", ShellSession.After(output, "menu"));
            Assert.Contains("    Solution [UpToDate24x16]\n", ShellSession.After(output, "show Data"));
        }

        [Fact]
        public void ContinueCalculationRunsOnWhenMoreStepsAreAskedFor()
        {
            // The menu on Solution is read twice. The first time is just after a one-step run, and
            // the second is after Number Of Steps has been raised to 2 in the Property view, which
            // is what enables Continue Calculation.
            string output = Run("click Update", "select System Coupling/Solution", "menu",
                "select System Coupling/Setup/Analysis Settings", "view Property", "set Duration Controls/Number Of Steps = 2",
                "view Data", "select System Coupling/Solution", "menu", "click Continue Calculation", "show Solution Information");

            Assert.Contains("  Continue Calculation (disabled)\n", ShellSession.First(output, "menu"));
            Assert.Contains("  Continue Calculation\n", ShellSession.After(output, "menu"));
            // The continued run keeps counting iterations from 6 instead of restarting, and within
            // step 2 each RMS change is half the one before: 0.25, 0.125, 0.0625, 0.03125, then
            // 0.015625, printed as 1.562E-002.
            Assert.EndsWith("Run completed at step 1\nContinuing from step 1\nStep 2\n  Iteration 6, Data Transfer RMS Change 2.500E-001, Data Transfer 2 RMS Change 2.500E-001\n"
                + "  Iteration 7, Data Transfer RMS Change 1.250E-001, Data Transfer 2 RMS Change 1.250E-001\n  Iteration 8, Data Transfer RMS Change 6.250E-002, Data Transfer 2 RMS Change 6.250E-002\n"
                + "  Iteration 9, Data Transfer RMS Change 3.125E-002, Data Transfer 2 RMS Change 3.125E-002\n  Iteration 10, Data Transfer RMS Change 1.562E-002, Data Transfer 2 RMS Change 1.562E-002\n"
                + "Run completed at step 2\n", ShellSession.After(output, "show Solution Information"));
        }

        [Fact]
        public void RefreshIsOfferedWhenUpstreamDataChangedAfterARun()
        {
            // Adding the Fluid inlet region after the run changes the data upstream of the
            // solution. That is what enables Refresh and leaves Solution marked UpdateRequired
            // with a trailing star.
            string output = Run("click Update", "select System Coupling/Solution", "menu", "region Fluid inlet Face", "menu", "click Refresh", "show Data");

            Assert.Contains("  Refresh (disabled)\n", ShellSession.First(output, "menu"));
            Assert.Contains("  Refresh\n", ShellSession.After(output, "menu"));
            Assert.Contains("    Solution [UpdateRequired24x16] *\n", ShellSession.After(output, "show Data"));
        }

        [Fact]
        public void ResetAndClearGeneratedDataAskFirst()
        {
            // Each "answer" command is placed just before the click whose dialog it replies to.
            // The first Reset has none and so only warns. "ok" lets the second Reset clear the
            // log, "no" keeps the data through Clear Generated Data, and "yes" clears it.
            string output = Run("click Update", "select System Coupling/Solution", "click Reset", "show Data",
                "answer ok", "click Reset", "show Solution Information", "click Update", "answer no", "click Clear Generated Data", "show Data",
                "answer yes", "click Clear Generated Data", "show Data");

            // Without a queued answer, the whole output of the first Reset is the warning dialog,
            // and the tree that follows still shows the solution as up to date.
            Assert.Equal("dialog: Warning: This operation will delete the component's local and generated data.\n", ShellSession.First(output, "click Reset"));
            Assert.Contains("    Solution [UpToDate24x16] *\n", ShellSession.First(output, "show Data"));
            Assert.Equal("[Solution Information] Solution Information : Solution Information\n  (no log)\n", ShellSession.After(output, "show Solution Information"));
            // Splitting on the echoed prompt "> show Data" puts the text between the second and
            // third listings at index 2. This is the tree after Clear Generated Data was answered
            // "no".
            Assert.Contains("    Solution [UpToDate24x16] *\n", output.Split("> show Data")[2]);
            Assert.Contains("    Solution [UpdateRequired24x16] *\n", ShellSession.After(output, "show Data"));
        }

        [Fact]
        public void ReadRestartPointsListsThemAsInitializationOptions()
        {
            // Number Of Steps is raised to 2 before Update, so the run leaves two steps whose
            // restart points can be read afterwards.
            string output = Run("select System Coupling/Setup/Analysis Settings", "view Property", "set Duration Controls/Number Of Steps = 2",
                "view Data", "click Update", "view Property", "select Initialization Controls/Coupling Initialization", "menu",
                "click Read restart points", "show Property", "answer ok", "click Read restart points", "show Property");

            Assert.Equal("  Read restart points\n", ShellSession.After(output, "menu"));
            // On the first click no answer is queued, so the Coupling Initialization choices hold
            // only Program Controlled.
            Assert.Contains("    Coupling Initialization | Program Controlled <Program Controlled> (editable)", ShellSession.First(output, "show Property"));
            // After the click answered "ok", one entry is listed for each step that was run, here
            // Step 1 and Step 2, following Program Controlled.
            Assert.Contains("    Coupling Initialization | Program Controlled <Program Controlled, Step 1, Step 2> (editable)", ShellSession.After(output, "show Property"));
        }

        [Fact]
        public void ExportWritesTheSetupIntoTheChosenFolder()
        {
            // The Guid's "N" format gives 32 hex digits with no hyphens, so each run exports into
            // a new, unused folder under the temp path.
            string folder = Path.Combine(Path.GetTempPath(), "export-" + System.Guid.NewGuid().ToString("N"));
            // The first Export click has no folder answer queued. The second click follows
            // "answer" with the folder, and only that click writes the setup file.
            string output = Run("select System Coupling/Setup", "menu", "click Export System Coupling Setup", "answer " + folder, "click Export System Coupling Setup");

            Assert.StartsWith("  Export System Coupling Setup\n", ShellSession.After(output, "menu"));
            Assert.Contains("status: Exporting SystemCoupling Project...\n", ShellSession.After(output, "click Export System Coupling Setup"));
            // The first click prints no status line, which shows that nothing is exported until a
            // folder has been given.
            Assert.DoesNotContain("status:", ShellSession.First(output, "click Export System Coupling Setup"));
            string setup = File.ReadAllText(Path.Combine(folder, "SystemCouplingSetup.txt"));
            // The exported text lists each participant with its type, and each region with its
            // topology and its input and output variables.
            Assert.Contains("Participant Fluid (SystemCouplingTransientCoSimulationParticipant)\n  Region wall (Surface) inputs: Displacement; outputs: Force\n", setup);
            Assert.Contains("DataTransfer Data Transfer 2: Solid:wall:Displacement to Fluid:wall:Displacement, under-relaxation 1, convergence target 0.01\n", setup);
            Directory.Delete(folder, true);
        }
    }
}
