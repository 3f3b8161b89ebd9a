/*
 * Exercises SCDetailModel, the Property view's table model, directly in a TestHost built by
 * WithTwoParticipants("SteadyStaticData"), with no shell involved. Show wraps one data reference
 * in a new model and a TableView named "Property". TestHost.Rows flattens that view into text
 * lines of the form "label | value <choices>". The editing tests write cells with SetCellData and
 * then read the entity's own properties to see whether each edit landed or was refused.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.Tests
{
    using System.Linq;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;
    using Melmedex.MultiphysicsCoupling.Core;
    using Melmedex.MultiphysicsCoupling.Core.Chart.DataObjects;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
    using Melmedex.MultiphysicsCoupling.Core.Queries;
    using Melmedex.UI.Views;
    using Xunit;

    /// <summary>The Property view's rules: the rows each selection yields, and the edits it takes or refuses.</summary>
    public class SCDetailModelTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test gets its own host
        /// and its own coupling data.
        /// </summary>
        private readonly TestHost host = new TestHost().WithTwoParticipants("SteadyStaticData");

        /// <summary>
        /// A new model is built on every call, so the rows show the entity as it is at that moment.
        /// The analysis-settings test calls Show both before and after changing the entity.
        /// </summary>
        private TableView Show(DataReference selected)
        {
            var model = new SCDetailModel();
            model.EntityReferences.Add(selected);
            var view = new TableView("Property");
            view.TableModel = model;
            return view;
        }

        /// <summary>
        /// Single throws unless exactly one row carries the label, so this helper is used only for
        /// labels that appear once in the view.
        /// </summary>
        private static TreeNodeInfo Row(TableView view, string text)
        {
            return view.Nodes.Single(node => node.DisplayText == text);
        }

        /// <summary>
        /// Single requires the setup to hold exactly one entity of type T, as it does for the
        /// analysis settings.
        /// </summary>
        private T Setup<T>()
            where T : CouplingEntity
        {
            return CouplingData.Get(this.host.Project, this.host.Setup).GetDataObjectsByType<T>().Single();
        }

        /// <summary>
        /// The transfer gets a new settings entity and a complete source of Fluid, wall and Force.
        /// Its target is left for each test to fill in or leave empty.
        /// </summary>
        private DataTransferEntity Transfer()
        {
            var objects = CouplingData.Get(this.host.Project, this.host.Setup);
            var settings = objects.Add(new DataTransferSettingsEntity());
            var fluid = GetParticipant.InvokeAndWait(CurrentContext.AsQueryContext, this.host.Setup, "Fluid");
            var region = GetRegion.InvokeAndWait(CurrentContext.AsQueryContext, fluid, "wall");
            return objects.Add(new DataTransferEntity
            {
                DisplayText = "Transfer",
                TransferSettings = settings.GetDataReference(),
                SourceParticipant = fluid,
                SourceRegion = region,
                SourceVariable = GetVariable.InvokeAndWait(CurrentContext.AsQueryContext, region, "Force"),
            });
        }

        [Fact]
        public void DataTransferRowsOfferTheSetupsParticipantsRegionsAndVariables()
        {
            var transfer = this.Transfer();
            transfer.TargetParticipant = GetParticipant.InvokeAndWait(CurrentContext.AsQueryContext, this.host.Setup, "Solid");
            string rows = TestHost.Rows(this.Show(transfer.GetDataReference()));

            // The source participant may be either participant, but the target list offers only
            // Solid, the one that is not the source. The region and variable lists follow the
            // participant chosen.
            Assert.Contains("Source | \n  Participant | Fluid <Fluid, Solid>\n  Region | wall <wall>\n  Variable | Force <Force>\n", rows);
            // With only the target participant set, Region is blank but offers wall, and Variable
            // is blank with no choices at all.
            Assert.Contains("Target | \n  Participant | Solid <Solid>\n  Region |  <wall>\n  Variable |  <>\n", rows);
            Assert.Contains("  Transfer At | StartOfIteration <Start Of Iteration, Start Of Step>\n", rows);
        }

        [Fact]
        public void AnalysisSettingsRowsFollowAnalysisTypeAndDuration()
        {
            var settings = this.Setup<AnalysisSettingsEntity>();
            string general = TestHost.Rows(this.Show(settings.GetDataReference()));
            // Switching to Transient with the duration given by end time adds the Step Size and
            // End Time rows and removes Number Of Steps.
            settings.AnalysisType = CoupledAnalysisType.Transient;
            settings.DurationDefinedBy = DurationType.EndTime;
            string transient = TestHost.Rows(this.Show(settings.GetDataReference()));

            Assert.DoesNotContain("Step Size", general);
            Assert.DoesNotContain("End Time [s]", general);
            Assert.Contains("Step Size [s] | 0.1", transient);
            Assert.Contains("End Time [s] | 1", transient);
            Assert.DoesNotContain("Number Of Steps |", transient);
        }

        [Fact]
        public void ValuesTypedInTheViewReachTheEntityInTheirOwnType()
        {
            var settings = this.Setup<AnalysisSettingsEntity>();
            var view = this.Show(settings.GetDataReference());

            // Cell values arrive as text. "7" becomes the integer 7 and "Transient" becomes the
            // enum value, so the entity keeps its own property types.
            view.Model.SetCellData(Row(view, "Maximum Iterations"), 1, "7");
            view.Model.SetCellData(Row(view, "Analysis Type"), 1, "Transient");

            Assert.Equal(7, settings.MaximumIteration);
            Assert.Equal(CoupledAnalysisType.Transient, settings.AnalysisType);
            // The displayed label "General (Beta)" is accepted as well and is mapped back to
            // CoupledAnalysisType.General.
            view.Model.SetCellData(Row(view, "Analysis Type"), 1, "General (Beta)");
            Assert.Equal(CoupledAnalysisType.General, settings.AnalysisType);
        }

        [Fact]
        public void AnAxisRangeMinimumNotBelowItsMaximumIsRefused()
        {
            var objects = CouplingData.Get(this.host.Project, this.host.Solution);
            // Both axes have a fixed range of 0 to 10, with automatic ranging turned off.
            var x = objects.Add(new AxisContinuousEntity { DisplayText = "Axis X", QuantityName = "Iteration", AutomaticRange = false, RangeMinimum = 0, RangeMaximum = 10 });
            var y = objects.Add(new AxisContinuousEntity { DisplayText = "Axis Y", AutomaticRange = false, RangeMinimum = 0, RangeMaximum = 10 });
            var chart = objects.Add(new ConvergenceChartEntity { DisplayText = "Chart", AxisX = x.GetDataReference(), AxisY = y.GetDataReference() });
            var view = this.Show(chart.GetDataReference());
            // Both axes yield a Range Minimum row, so First is used. The assertions below show
            // that the first such row belongs to axis X.
            var minimum = view.Nodes.First(node => node.DisplayText == "Range Minimum");

            // 10 equals the maximum, so SetCellData returns false and the minimum stays at 0. The
            // value 2.5, which is below 10, is accepted.
            Assert.False(view.Model.SetCellData(minimum, 1, "10"));
            Assert.Equal(0, x.RangeMinimum);
            Assert.True(view.Model.SetCellData(minimum, 1, "2.5"));
            Assert.Equal(2.5, x.RangeMinimum);
        }
    }
}
