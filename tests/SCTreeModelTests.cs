/*
 * Checks the tree shown in the Data view of a coupling setup. Show builds a workspace, registers
 * an SCTreeModel for the host's Setup container on it, and adds a "Data" TableView whose table
 * model is an SCTreeTableAdapter over that same tree model and context. Each test first places
 * participants, regions, transfers and setting values straight into the coupling data. It then
 * renders the view with TestHost.Rows, where icon names appear in brackets, validation messages in
 * braces, and the Beta, struck and colour marks after the label.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.Tests
{
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants;
    using Melmedex.Addins.Infrastructure.StaticHelpers;
    using Melmedex.Core.Commands;
    using Melmedex.MultiphysicsCoupling.Core;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
    using Melmedex.MultiphysicsCoupling.GUI.Models;
    using Melmedex.UI.Views;
    using Melmedex.UI.Workspaces;
    using Xunit;

    /// <summary>
    /// The tests cover the order and filtering of the rows, and how validation states and marks
    /// pass from a child entity up to its folders and to Setup.
    /// </summary>
    public class SCTreeModelTests
    {
        private static TableView Show(TestHost host)
        {
            var workspace = new Workspace("ASim");
            var model = new SCTreeModel { ContainerReference = host.Setup };
            // The same model object is registered on the workspace and also set on the adapter,
            // with the Setup reference as the adapter's tree context.
            SCTreeModel.SetSCTreeModel(workspace, model);
            var view = (TableView)workspace.AddView(new TableView("Data"));
            view.TableModel = new SCTreeTableAdapter { TreeModel = model, TreeContext = host.Setup };
            return view;
        }

        /// <summary>
        /// With withTarget false the target participant, region and variable stay unset. These
        /// three are the fields named in the "has no target" messages.
        /// </summary>
        private static DataTransferEntity AddTransfer(TestHost host, string name, bool withTarget)
        {
            var objects = CouplingData.Get(host.Project, host.Setup);
            var settings = objects.Add(new DataTransferSettingsEntity { DisplayText = name + " settings" });
            // The participant reference from GetParticipant is resolved to the participant object,
            // and the region is then looked up through that object's own reference.
            var fluid = QueryHelper.GetDataObjectFromReference<Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses.SystemCouplingParticipant>(
                CurrentContext.AsQueryContext, Core.Queries.GetParticipant.InvokeAndWait(CurrentContext.AsQueryContext, host.Setup, "Fluid"));
            var source = Core.Queries.GetRegion.InvokeAndWait(CurrentContext.AsQueryContext, fluid.GetDataReference(), "wall");
            var transfer = new DataTransferEntity
            {
                DisplayText = name,
                TransferSettings = settings.GetDataReference(),
                SourceParticipant = fluid.GetDataReference(),
                SourceRegion = source,
                SourceVariable = Core.Queries.GetVariable.InvokeAndWait(CurrentContext.AsQueryContext, source, "Force"),
            };
            if (withTarget)
            {
                // The target is filled in order. The region lookup needs the participant just set,
                // and the variable lookup needs that region.
                transfer.TargetParticipant = Core.Queries.GetParticipant.InvokeAndWait(CurrentContext.AsQueryContext, host.Setup, "Solid");
                transfer.TargetRegion = Core.Queries.GetRegion.InvokeAndWait(CurrentContext.AsQueryContext, transfer.TargetParticipant, "wall");
                transfer.TargetVariable = Core.Queries.GetVariable.InvokeAndWait(CurrentContext.AsQueryContext, transfer.TargetRegion, "Force");
            }
            return objects.Add(transfer);
        }

        [Fact]
        public void TreeShowsSetupAndSolutionWithRegionsSortedAndInvalidTopologiesLeftOut()
        {
            var host = new TestHost().WithTwoParticipants();
            // inlet is added after wall but is listed first under Fluid's regions, so regions are
            // sorted by name.
            CouplingSystems.AddRegion(host.Project, host.Setup, "Fluid", "inlet", TopologyType.Face);
            // probe has Point topology and does not appear anywhere in the expected tree.
            CouplingSystems.AddRegion(host.Project, host.Setup, "Fluid", "probe", TopologyType.Point);
            AddTransfer(host, "Force Transfer", true);

            string rows = TestHost.Rows(Show(host));

            Assert.Equal(
                "System Coupling\n" +
                "  Setup [UpToDate24x16]\n" +
                "    Analysis Settings\n" +
                "    Participants (Beta)\n" +
                "      Fluid\n" +
                "        Regions\n" +
                "          inlet\n" +
                "          wall\n" +
                "      Solid\n" +
                "        Regions\n" +
                "          wall\n" +
                "    Data Transfers\n" +
                "      Force Transfer\n" +
                "    Execution Control\n" +
                "      Participant Sequence\n" +
                "      Expert Settings\n" +
                "      Intermediate Restart Data Output\n" +
                "  Solution [UpdateRequired24x16]\n" +
                "    Solution Information\n" +
                "      Solution Information\n" +
                "    Chart Monitors\n",
                rows);
        }

        [Fact]
        public void StatesAndMarksFollowTheRules()
        {
            // With SteadyStaticData participants the folder is labelled "Participants" without
            // "(Beta)", as the last assertion checks.
            var host = new TestHost().WithTwoParticipants("SteadyStaticData");
            AddTransfer(host, "Open", false);
            var suppressed = AddTransfer(host, "Held", false);
            // Held has the same gap as Open, but because it is suppressed it gets the Suppress
            // icon and the struck mark. Only Open's message is carried up to Data Transfers and
            // Setup.
            suppressed.IsSuppressed = true;
            // ToStatic is complete, so it gets no attention icon. It only carries the Beta mark
            // and its message, because its target participant is static data.
            AddTransfer(host, "ToStatic", true);

            string rows = TestHost.Rows(Show(host));

            Assert.Contains("  Setup [AttentionRequired24x16] {Open has no target participant, target region, target variable.}\n", rows);
            Assert.Contains("    Data Transfers [AttentionRequired24x16] {Open has no target participant, target region, target variable.}\n", rows);
            Assert.Contains("      Open [AttentionRequired24x16] {Open has no target participant, target region, target variable.}\n", rows);
            Assert.Contains("      Held [Suppress24x16] (struck) {Held has no target participant, target region, target variable.}\n", rows);
            Assert.Contains("      ToStatic (Beta) {Transfers to a static data participant are a Beta feature.}\n", rows);
            Assert.Contains("    Participants\n", rows);
        }

        [Fact]
        public void SettingsThatBreakTheRulesMarkTheirRowsAndTheSetup()
        {
            var host = new TestHost().WithTwoParticipants();
            AddTransfer(host, "Force Transfer", true);
            var objects = CouplingData.Get(host.Project, host.Setup);
            // A maximum of 0 iterations falls below the minimum iterations, which makes Analysis
            // Settings invalid.
            objects.GetDataObjectsByType<AnalysisSettingsEntity>()[0].MaximumIteration = 0;
            var output = objects.GetDataObjectsByType<IntermediateResultFilesOutputControls>()[0];
            output.OutputFrequency = OutputFrequencyType.StepInterval;
            // A step-interval output frequency with an interval of 0 breaks the rule that the
            // interval must be at least 1.
            output.StepInterval = 0;

            string rows = TestHost.Rows(Show(host));

            // Setup joins its children's messages with "; ", with the Analysis Settings message
            // before the Execution Control one. Data Transfers stays unmarked because its single
            // transfer is complete.
            Assert.Contains("  Setup [AttentionRequired24x16] {Maximum Iterations must not be less than Minimum Iterations.; The Step Interval must be at least 1.}\n", rows);
            Assert.Contains("    Analysis Settings [AttentionRequired24x16] {Maximum Iterations must not be less than Minimum Iterations.}\n", rows);
            Assert.Contains("    Execution Control [AttentionRequired24x16] {The Step Interval must be at least 1.}\n", rows);
            Assert.Contains("      Intermediate Restart Data Output [AttentionRequired24x16] {The Step Interval must be at least 1.}\n", rows);
            Assert.Contains("    Data Transfers\n", rows);
        }
    }
}
