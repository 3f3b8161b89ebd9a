// Stand-in for the coupling core's commands on a run's output and the Solution's entries: restart points, export, charts and solution information.
namespace Melmedex.MultiphysicsCoupling.Core.Commands
{
    using System.IO;
    using System.Linq;
    using System.Text;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.Core.ProgressMonitoring;
    using Melmedex.MultiphysicsCoupling.Core.Chart.DataObjects;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
    using Melmedex.ProjectSchematic;

    public static class ReadRestartPoints
    {
        /// <summary>The restart points of the run's output become the Initialization options; the Solution must be updated again.</summary>
        public static void InvokeAndWait(ICommandContext context, DataContainerReference setup)
        {
            var solution = CommandUtilities.GetOtherCouplingContainer(setup, "Solution");
            var settings = CouplingData.Get(context.Project, setup).GetDataObjectsByType<AnalysisSettingsEntity>().Single();
            settings.RestartStepTime.Clear();
            foreach (var point in CouplingRun.ReadRestartPoints(context.Project, solution))
            {
                settings.RestartStepTime[point.Key] = point.Value;
            }
            context.Project.RaiseDataEvent("EntityModified", new[] { settings.GetDataReference() }, new[] { "RestartStepTime" });
            CouplingRun.SetState(context, solution, State.Pending);
        }
    }

    public static class ExportSystemCouplingSetup
    {
        public const string FileName = "SystemCouplingSetup.txt";

        /// <summary>Writes the setup, as its entities hold it, into the folder.</summary>
        public static void InvokeAndWait(ICommandContext context, IProgressMonitor monitor, DataContainerReference setup, string folder)
        {
            var project = context.Project;
            var objects = CouplingData.Get(project, setup);
            var settings = objects.GetDataObjectsByType<AnalysisSettingsEntity>().Single();
            var text = new StringBuilder();
            text.Append("AnalysisType = ").Append(settings.AnalysisType).Append('\n');
            text.Append("Initialization = ").Append(settings.Initialization).Append('\n');
            text.Append("NumberOfSteps = ").Append(settings.GetStepCount()).Append('\n');
            if (settings.AnalysisType == CoupledAnalysisType.Transient)
            {
                text.Append("StepSize = ").Append(settings.StepSize).Append('\n');
            }
            text.Append("MinimumIterations = ").Append(settings.MinimumIteration).Append('\n');
            text.Append("MaximumIterations = ").Append(settings.MaximumIteration).Append('\n');
            foreach (var participant in objects.GetDataObjectsByType<SystemCouplingParticipant>())
            {
                text.Append("Participant ").Append(participant.DisplayText).Append(" (").Append(participant.GetType().Name).Append(")\n");
                foreach (var region in participant.Regions)
                {
                    text.Append("  Region ").Append(region.DisplayText).Append(" (").Append(region.Topology).Append(")");
                    text.Append(" inputs: ").Append(string.Join(", ", region.InputVariables.Select(project.TryBind<SystemCouplingVariable>).Select(v => v.DisplayText)));
                    text.Append("; outputs: ").Append(string.Join(", ", region.OutputVariables.Select(project.TryBind<SystemCouplingVariable>).Select(v => v.DisplayText))).Append('\n');
                }
            }
            foreach (var transfer in objects.GetDataObjectsByType<DataTransferEntity>().Where(transfer => !transfer.IsSuppressed))
            {
                var transferSettings = project.TryBind<DataTransferSettingsEntity>(transfer.TransferSettings);
                text.Append("DataTransfer ").Append(transfer.DisplayText).Append(": ").Append(CouplingRun.Describe(project, transfer))
                    .Append(", under-relaxation ").Append(transferSettings?.UnderRelaxationFactor).Append(", convergence target ").Append(transferSettings?.ConvergenceTarget).Append('\n');
            }
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, FileName), text.ToString());
        }
    }

    public static class CreateConvergenceChart
    {
        /// <summary>A chart plotting against the iteration, with no variables yet.</summary>
        public static DataReference InvokeAndWait(ICommandContext context, DataContainerReference solution, string displayName)
        {
            var objects = CouplingData.Get(context.Project, solution);
            var x = objects.Add(new AxisContinuousEntity { DisplayText = displayName + " Axis X", QuantityName = "Iteration" });
            var y = objects.Add(new AxisContinuousEntity { DisplayText = displayName + " Axis Y", Title = "Value" });
            return objects.Add(new ConvergenceChartEntity { Name = displayName, DisplayText = displayName, AxisX = x.GetDataReference(), AxisY = y.GetDataReference() }).GetDataReference();
        }
    }

    public static class CreateSolutionInformation
    {
        /// <summary>An entry that shows the log file.</summary>
        public static DataReference InvokeAndWait(ICommandContext context, DataContainerReference solution, string displayName, string filePath)
        {
            var entry = CouplingData.Get(context.Project, solution).Add(new SolutionInformationEntity { Name = displayName, DisplayText = displayName });
            entry.FilePath = filePath;
            return entry.GetDataReference();
        }
    }
}
