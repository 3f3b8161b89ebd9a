/*
 * Drives the setup jobs on data transfers through ShellSession: creating, editing, renaming,
 * duplicating, suppressing and deleting them, and highlighting the rows linked to a selection.
 * Coupled defines two transient co-simulation participants whose walls exchange force and
 * displacement, and ends by opening the setup for editing. WithTransfers adds the two-wall
 * selection and Create Data Transfer, and ComponentJobTests reuses it as its own starting point.
 * Select commands take slash-separated tree paths, and several rows are joined with "; ".
 * Assertions compare pieces of the transcript cut at a command.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.Tests
{
    using System.Linq;
    using Xunit;

    /// <summary>Setup jobs through the shell: data transfers, their settings, names, and the rules' states.</summary>
    public class SetupJobTests
    {
        /// <summary>
        /// These paths include the "(Beta)" folder label that the transient co-simulation setup
        /// shows. The static-participant test spells out its paths without it.
        /// </summary>
        private const string Transfers = "System Coupling/Setup/Data Transfers";

        private const string FluidWall = "System Coupling/Setup/Participants (Beta)/Fluid/Regions/wall";

        private const string SolidWall = "System Coupling/Setup/Participants (Beta)/Solid/Regions/wall";

        /// <summary>Two transient co-simulation participants whose walls send and receive force and displacement, opened for editing.</summary>
        internal static readonly string[] Coupled =
        {
            "participant Fluid TransientCoSimulation",
            "participant Solid TransientCoSimulation",
            "region Fluid wall Face",
            "region Solid wall Face",
            "variable Fluid wall Force output Force",
            "variable Fluid wall Displacement input Displacement",
            "variable Solid wall Force input Force",
            "variable Solid wall Displacement output Displacement",
            "select System Coupling/Setup",
            "click Edit...",
        };

        /// <summary>The coupled setup with its two transfers made from the two walls.</summary>
        internal static readonly string[] WithTransfers = Coupled.Concat(new[] { "select " + FluidWall + "; " + SolidWall, "click Create Data Transfer" }).ToArray();

        /// <summary>
        /// The chosen setup commands run before the test's commands, all within one shell session.
        /// </summary>
        private static string Run(string[] setup, params string[] commands)
        {
            return ShellSession.Run(setup.Concat(commands).ToArray());
        }

        [Fact]
        public void CreateDataTransferOnTheFolderAddsTransfersThatNeedAttention()
        {
            // Creating on the folder twice makes empty transfers, and the second one is named with
            // the suffix " 2".
            string output = Run(Coupled, "select " + Transfers, "click Create Data Transfer", "click Create Data Transfer", "show Data");

            string tree = ShellSession.After(output, "show Data");
            // A transfer created from the folder has all six source and target fields unset, so
            // all six are named, and the attention state reaches Setup.
            Assert.Contains("        Data Transfer [AttentionRequired24x16] {Data Transfer has no source participant, source region, source variable, target participant, target region, target variable.}\n", tree);
            Assert.Contains("        Data Transfer 2 [AttentionRequired24x16]", tree);
            Assert.Contains("    Setup [AttentionRequired24x16]", tree);
        }

        [Fact]
        public void CreateDataTransferOnTwoRegionsPairsMatchingVariablesBothWays()
        {
            // The two walls yield one transfer in each direction. Data Transfer sends Fluid's
            // Force output to Solid's Force input, and Data Transfer 2 sends Solid's Displacement
            // output to Fluid's Displacement input.
            string output = Run(WithTransfers, "show Data", "select " + Transfers + "/Data Transfer", "view Property", "show Property",
                "view Data", "select " + Transfers + "/Data Transfer; " + Transfers + "/Data Transfer 2", "view Property", "show Property");

            string properties = ShellSession.First(output, "show Property");
            Assert.Contains("Source | \n    Participant | Fluid <Fluid, Solid> (editable)\n    Region | wall <wall> (editable)\n    Variable | Force <Force> (editable)\n", properties);
            Assert.Contains("Target | \n    Participant | Solid <Solid> (editable)\n    Region | wall <wall> (editable)\n    Variable | Force <Force> (editable)\n", properties);
            Assert.Contains("      Data Transfers\n        Data Transfer\n        Data Transfer 2\n      Execution Control\n", ShellSession.After(output, "show Data"));
            // With both transfers selected, the Property view groups the rows under each
            // transfer's name, and Data Transfer 2's source is Solid.
            Assert.Contains("  Data Transfer 2 | \n    Source | \n      Participant | Solid <Fluid, Solid> (editable)\n", ShellSession.After(output, "show Property"));
        }

        [Fact]
        public void CreateDataTransferOnOneRegionMakesTheTransfersItCanTakePartIn()
        {
            // Fluid wall has both an input and an output, so creating from it makes two transfers.
            // In one the wall is the target and the target variable is missing, and in the other
            // the wall is the source and the source variable is missing. inlet has only an output,
            // so it adds a third transfer as a source.
            string output = Run(Coupled, "region Fluid inlet Face", "variable Fluid inlet Heat output Temperature", "select " + FluidWall, "click Create Data Transfer",
                "select System Coupling/Setup/Participants (Beta)/Fluid/Regions/inlet", "click Create Data Transfer", "show Data");

            string tree = ShellSession.After(output, "show Data");
            Assert.Contains("        Data Transfer [AttentionRequired24x16] {Data Transfer has no source participant, source region, source variable, target variable.}\n", tree);
            Assert.Contains("        Data Transfer 2 [AttentionRequired24x16] {Data Transfer 2 has no source variable, target participant, target region, target variable.}\n", tree);
            Assert.Contains("        Data Transfer 3 [AttentionRequired24x16] {Data Transfer 3 has no source variable, target participant, target region, target variable.}\n", tree);
        }

        [Fact]
        public void CreateDataTransferRefusesRegionsWithoutMatchesAndTwoStaticParticipants()
        {
            // A and B are static-data participants and C is transient. A's top region outputs
            // Temperature and C's top region takes Force as input.
            string output = ShellSession.RunWith(
                true,
                "participant A SteadyStaticData", "participant B SteadyStaticData", "participant C TransientCoSimulation",
                "region A top Face", "region A side Face", "region B top Face", "region C top Face",
                "variable A top Heat output Temperature", "variable C top Force input Force",
                "select System Coupling/Setup", "click Edit...",
                "select System Coupling/Setup/Participants/A/Regions/top; System Coupling/Setup/Participants/B/Regions/top", "menu",
                "select System Coupling/Setup/Participants/A/Regions/top; System Coupling/Setup/Participants/C/Regions/top", "click Create Data Transfer",
                "select System Coupling/Setup/Participants/A/Regions/side; System Coupling/Setup/Participants/A/Regions/top; System Coupling/Setup/Participants/B/Regions/top",
                "click Create Data Transfer (Beta)");

            // Selecting the top regions of the two static participants A and B leaves Create Data
            // Transfer off the menu altogether.
            Assert.DoesNotContain("Create Data Transfer", ShellSession.After(output, "menu"));
            // Temperature from A and Force into C share nothing, so no transfer is created and the
            // error names the (participant,region) pair.
            Assert.Equal("error: No matching source and target variables exist between (A,top) and (C,top). No data transfers created\n", ShellSession.After(output, "click Create Data Transfer"));
            // With three regions that include two static participants, the item is labelled
            // "(Beta)", and clicking it gives an error instead of creating transfers.
            Assert.Equal("error: Auto-creation of data transfers for two static participants is not supported.\n", ShellSession.After(output, "click Create Data Transfer (Beta)"));
        }

        [Fact]
        public void CreateDataTransferFromAVariableRowOfTheProperties()
        {
            // Creating from a variable row of the region's properties fills the whole source side,
            // so only the target fields are reported missing.
            string output = Run(Coupled, "select " + FluidWall, "view Property", "select Output/Physical Type", "menu", "click Create Data Transfer", "show Data");

            Assert.Equal("  Create Data Transfer\n", ShellSession.After(output, "menu"));
            Assert.Contains("        Data Transfer [AttentionRequired24x16] {Data Transfer has no target participant, target region, target variable.}\n", ShellSession.After(output, "show Data"));
        }

        [Fact]
        public void EditingATransfersPropertiesFollowsTheRules()
        {
            // Changing the target variable to Displacement while the source stays Force produces a
            // physical-type mismatch. Under Relaxation Factor takes 0.5 as a plain edit.
            string output = Run(WithTransfers, "select " + Transfers + "/Data Transfer", "view Property",
                "set Target/Variable = Displacement", "set Data Transfer Control/Under Relaxation Factor = 0.5", "show Property",
                "view Data", "show Data", "select " + Transfers + "/Data Transfer", "menu", "click Display Validation Failure");

            Assert.Contains("    Variable | Displacement <Force, Displacement> (editable)\n", ShellSession.After(output, "show Property"));
            Assert.Contains("    Under Relaxation Factor | 0.5 (editable)\n", ShellSession.After(output, "show Property"));
            // The mismatch shows as a message and the changed mark "*" on the row, without an
            // attention icon.
            Assert.Contains("        Data Transfer {Data Transfer: the source variable 'Force' and the target variable 'Displacement' are of different physical types.} *\n", ShellSession.After(output, "show Data"));
            Assert.StartsWith("  Display Validation Failure\n", ShellSession.After(output, "menu"));
            Assert.Equal("dialog: Info: System Coupling Validation: Data Transfer: the source variable 'Force' and the target variable 'Displacement' are of different physical types.\n",
                ShellSession.After(output, "click Display Validation Failure"));
        }

        [Fact]
        public void RenamingATransferRefusesDuplicateAndEmptyNames()
        {
            // The name already in use and the empty name are both refused with errors. "Heat" is
            // accepted, and Rename with the queued answer "Load" renames it again.
            string output = Run(WithTransfers, "set " + Transfers + "/Data Transfer 2 = Data Transfer", "set " + Transfers + "/Data Transfer 2 = ",
                "set " + Transfers + "/Data Transfer 2 = Heat", "select " + Transfers + "/Heat", "answer Load", "click Rename",
                "select System Coupling/Setup", "menu", "show Data");

            Assert.Contains("error: The name 'Data Transfer' is already in use.\n", output);
            Assert.Contains("error: The name must not be empty.\n", output);
            // Setup itself offers no Rename item on its menu.
            Assert.DoesNotContain("Rename", ShellSession.After(output, "menu"));
            Assert.Contains("        Data Transfer\n        Load\n", ShellSession.After(output, "show Data"));
        }

        [Fact]
        public void DuplicateSuppressAndDeleteActOnSeveralTransfers()
        {
            string both = "select " + Transfers + "/Data Transfer; " + Transfers + "/Data Transfer 2";
            // Duplicating both transfers adds Data Transfer 3 and 4, and both originals are then
            // suppressed. One copy is removed with the delete key and the other with the Delete
            // item, which leaves only suppressed transfers.
            string output = Run(WithTransfers, both, "click Duplicate", both, "click Suppress", "menu", "show Data",
                "select " + Transfers + "/Data Transfer 3", "key delete", "select " + Transfers + "/Data Transfer 4", "click Delete", "show Data");

            Assert.Contains("  Unsuppress\n", ShellSession.After(output, "menu"));
            Assert.Contains("      Data Transfers\n        Data Transfer [Suppress24x16] (struck out) *\n        Data Transfer 2 [Suppress24x16] (struck out) *\n        Data Transfer 3\n        Data Transfer 4\n",
                ShellSession.First(output, "show Data"));
            // The suppressed transfers do not count as defined, so the folder asks for at least
            // one data transfer once both copies are gone.
            Assert.Contains("      Data Transfers [AttentionRequired24x16] {At least one data transfer must be defined.}\n        Data Transfer [Suppress24x16] (struck out)\n        Data Transfer 2 [Suppress24x16] (struck out)\n      Execution Control\n",
                ShellSession.After(output, "show Data"));
        }

        [Fact]
        public void DeletingATransferThatAChartPlotsAsksFirst()
        {
            // The chart gets a variable built on Data Transfer's RMS change. Deleting that
            // transfer therefore warns first and takes effect only on the second Delete, the one
            // answered "yes".
            string output = Run(WithTransfers, "select System Coupling/Solution/Chart Monitors", "click Create Chart",
                "select System Coupling/Solution/Chart Monitors/Chart", "click Add Variable/Solid/Data Transfer/RMS Change",
                "select " + Transfers + "/Data Transfer", "click Delete", "show Data", "answer yes", "click Delete", "show Data");

            Assert.Contains("dialog: Warning: Delete Data Transfer: Deleting a data transfer will also delete related chart variables", output);
            Assert.Contains("        Data Transfer *\n", ShellSession.First(output, "show Data"));
            string after = ShellSession.After(output, "show Data");
            Assert.DoesNotContain("        Data Transfer\n", after);
            // After the delete the chart itself remains as the last row under Chart Monitors.
            Assert.EndsWith("      Chart Monitors\n        Chart\n", after);
        }

        [Fact]
        public void SelectionsColourLinkedRowsUntilHighlightingIsStopped()
        {
            // Selecting a transfer colours its linked wall rows, and selecting Solid colours both
            // transfers. After highlighting is stopped from Setup, selecting the transfer again
            // colours nothing.
            string output = Run(WithTransfers, "select " + Transfers + "/Data Transfer", "show Data",
                "select System Coupling/Setup/Participants (Beta)/Solid", "show Data",
                "select System Coupling/Setup", "click Stop highlighting linked nodes", "menu",
                "select " + Transfers + "/Data Transfer", "show Data");

            // The wall row with the deeper indent is a participant's region, coloured because it
            // is linked to the selected transfer.
            Assert.Contains("            wall (colour #FFC8C8)\n", ShellSession.First(output, "show Data"));
            Assert.Contains("        Data Transfer (colour #FFC8C8)\n        Data Transfer 2 (colour #FFC8C8)\n", output.Split("> show Data")[2]);
            // Once highlighting has been stopped, the menu offers to start it again.
            Assert.Contains("  Start highlighting linked nodes\n", ShellSession.After(output, "menu"));
            Assert.DoesNotContain("colour", ShellSession.After(output, "show Data"));
        }
    }
}
