// Stand-in for the coupled run, an engine that is not rebuilt: it computes a run's log, values and restart points from the setup, and cleans them away.
namespace Melmedex.MultiphysicsCoupling.Core
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.Core.Events;
    using Melmedex.Core.Units;
    using Melmedex.MultiphysicsCoupling.Core.Chart;
    using Melmedex.MultiphysicsCoupling.Core.Core;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
    using Melmedex.ParameterManager.Queries;
    using Melmedex.ProjectSchematic;
    using Melmedex.UI;

    public static class CouplingRun
    {
        public const string EventSource = "EventSourceMultiphysicsCoupling";

        private const string RestartPrefix = "Restart_step";

        /// <summary>The working folder of the project's one design point.</summary>
        public static string DesignPointDirectory(Project project)
        {
            return Path.Combine(project.FileManager.ProjectDirectory, "dp0");
        }

        /// <summary>The folder the run writes its log and restart points into.</summary>
        public static string WorkingDirectory(Project project, DataContainerReference solution)
        {
            return Path.Combine(DesignPointDirectory(project), project.GetUniqueSystemDirectoryName(solution), "SC");
        }

        /// <summary>The last coupling step the run completed; 0 before a run.</summary>
        public static int LastStep(DataContainerReference solution)
        {
            var records = ConvergenceHistory.Get(solution);
            return records.Count == 0 ? 0 : records.Max(record => record.Step);
        }

        /// <summary>Runs the coupled analysis: from the first step, or on from the last step run.</summary>
        public static void Update(ICommandContext context, DataContainerReference solution, bool continueRun)
        {
            var project = context.Project;
            var setup = Commands.CommandUtilities.GetOtherCouplingContainer(solution, "Setup");
            var objects = CouplingData.Get(project, setup);
            var settings = objects.GetDataObjectsByType<AnalysisSettingsEntity>().Single();
            var transfers = objects.GetDataObjectsByType<DataTransferEntity>().Where(transfer => !transfer.IsSuppressed && transfer.Errors.Count == 0).ToList();
            string directory = WorkingDirectory(project, solution);
            var history = ConvergenceHistory.Get(solution);
            if (!continueRun)
            {
                if (Directory.Exists(directory))
                {
                    Directory.Delete(directory, true);
                }
                history.Clear();
            }
            Directory.CreateDirectory(directory);
            int firstStep = LastStep(solution) + 1;
            int lastStep = settings.GetStepCount();
            int iteration = history.Count == 0 ? 0 : history.Max(record => record.Iteration);
            bool transient = settings.AnalysisType == CoupledAnalysisType.Transient;

            var log = new StringBuilder();
            if (firstStep == 1)
            {
                log.Append("System Coupling run: ").Append(settings.AnalysisType).Append(" analysis, ").Append(lastStep).Append(lastStep == 1 ? " step" : " steps")
                    .Append(", ").Append(settings.MinimumIteration).Append(" to ").Append(settings.MaximumIteration).Append(" iterations a step\n");
                foreach (var participant in objects.GetDataObjectsByType<SystemCouplingParticipant>())
                {
                    log.Append("Participant: ").Append(participant.DisplayText).Append(" (").Append(participant.GetType().Name).Append(")\n");
                }
                foreach (var transfer in transfers)
                {
                    log.Append("Data transfer: ").Append(transfer.DisplayText).Append(" (").Append(Describe(project, transfer)).Append(")\n");
                }
            }
            else
            {
                log.Append("Continuing from step ").Append(firstStep - 1).Append('\n');
            }
            for (int step = firstStep; step <= lastStep; step++)
            {
                double time = settings.StartTime.Value + (step * settings.StepSize.Value);
                log.Append("Step ").Append(step);
                if (transient)
                {
                    log.Append(" Time ").Append(time.ToString("G6", CultureInfo.InvariantCulture));
                }
                log.Append('\n');
                for (int stepIteration = 1; stepIteration <= settings.MaximumIteration; stepIteration++)
                {
                    iteration++;
                    var line = new StringBuilder("  Iteration ").Append(iteration);
                    bool converged = stepIteration >= settings.MinimumIteration;
                    foreach (var transfer in transfers)
                    {
                        var transferSettings = project.TryBind<DataTransferSettingsEntity>(transfer.TransferSettings);
                        double relaxation = transferSettings?.UnderRelaxationFactor ?? 1.0;
                        double target = transferSettings?.ConvergenceTarget ?? 0.01;
                        double rms = Math.Pow(1.0 - (0.5 * relaxation), stepIteration) / step;
                        double sum = 100.0 * step * (1.0 - rms);
                        converged &= rms < target;
                        history.Add(new ConvergenceRecord { DataTransfer = transfer.GetDataReference(), Step = step, Iteration = iteration, RmsChange = rms, Sum = sum });
                        line.Append(", ").Append(transfer.DisplayText).Append(" RMS Change ").Append(rms.ToString("E3", CultureInfo.InvariantCulture));
                    }
                    log.Append(line).Append(converged ? ", converged\n" : "\n");
                    if (converged)
                    {
                        break;
                    }
                }
                File.WriteAllText(Path.Combine(directory, RestartPrefix + step + ".rst"), transient ? time.ToString("R", CultureInfo.InvariantCulture) : string.Empty);
            }
            log.Append("Run completed at step ").Append(lastStep).Append('\n');
            File.AppendAllText(Path.Combine(directory, "scLog.scl"), log.ToString());

            SetState(context, solution, State.UpToDate);
            UIManager.Instance.EventManager.Raise(new Event("Update", "AddinMonitorFilesUpdated", EventSource)
                .With("CommandContext", context)
                .With("WorkingDirectories", new Dictionary<DataReference, string> { { GetActiveDesignPointQuery.InvokeAndWait(), DesignPointDirectory(project) } }));
            UIManager.Instance.EventManager.Raise(new Event("Update", "UpdateCompleted", EventSource).With("Container", solution));
            Raise("EventTopicResetPlotsAndLogs", "EventNameMakeChartModelDirty", solution);
        }

        /// <summary>The restart points the run wrote: step, and the time it ended at.</summary>
        public static SortedDictionary<int, Quantity> ReadRestartPoints(Project project, DataContainerReference solution)
        {
            var points = new SortedDictionary<int, Quantity>();
            string directory = WorkingDirectory(project, solution);
            if (Directory.Exists(directory))
            {
                foreach (string file in Directory.GetFiles(directory, RestartPrefix + "*.rst"))
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    string text = File.ReadAllText(file);
                    points[int.Parse(name.Substring(RestartPrefix.Length), CultureInfo.InvariantCulture)] =
                        new Quantity(text.Length == 0 ? 0.0 : double.Parse(text, CultureInfo.InvariantCulture), "s");
                }
            }
            return points;
        }

        /// <summary>What the Solution shows: Dirty while it waits for upstream data, SolveRequired while more steps are asked for than were run.</summary>
        public static State DisplayState(DataContainerReference solution)
        {
            var project = CurrentContext.AsQueryContext.Project;
            var component = Schematic.GetComponent(project, solution);
            if (component.State == State.RefreshRequired)
            {
                return State.Dirty;
            }
            var setup = Commands.CommandUtilities.GetOtherCouplingContainer(solution, "Setup");
            int lastStep = LastStep(solution);
            if (lastStep > 0 && CouplingData.Get(project, setup).GetDataObjectsByType<AnalysisSettingsEntity>().Single().GetStepCount() > lastStep)
            {
                return State.SolveRequired;
            }
            return component.State;
        }

        /// <summary>Deletes the log, the recorded values and the restart points; the Solution must be updated again.</summary>
        public static void Clean(ICommandContext context, DataContainerReference solution)
        {
            string directory = WorkingDirectory(context.Project, solution);
            if (Directory.Exists(directory))
            {
                Directory.Delete(directory, true);
            }
            ConvergenceHistory.Get(solution).Clear();
            var setup = Commands.CommandUtilities.GetOtherCouplingContainer(solution, "Setup");
            foreach (var settings in CouplingData.Get(context.Project, setup).GetDataObjectsByType<AnalysisSettingsEntity>())
            {
                settings.RestartStepTime.Clear();
                settings.Initialization = InitializationType.FromInput;
            }
            SetState(context, solution, State.Pending);
            SolutionInformationModel.GetInstance(solution).Reset();
            Raise("ClearGeneratedData", "ClearGeneratedDataForSolution", solution);
            Raise("EventTopicResetPlotsAndLogs", "EventNameMakeChartModelDirty", solution);
        }

        /// <summary>Cleans the Solution and tells the views it was reset.</summary>
        public static void Reset(ICommandContext context, DataContainerReference solution)
        {
            Clean(context, solution);
            Raise("SCSolutionReset", "SCSolutionReset", solution);
        }

        public static void Raise(string topic, string name, DataContainerReference container)
        {
            UIManager.Instance.EventManager.Raise(new Event(topic, name, EventSource).With("Container", container));
        }

        public static void SetState(ICommandContext context, DataContainerReference container, State state)
        {
            var component = Schematic.GetComponent(context.Project, container);
            if (component != null && component.State != state)
            {
                component.State = state;
                context.Project.RaiseDataEvent("EntityModified", new[] { component.GetDataReference() });
            }
        }

        /// <summary>The transfer's ends by name, "participant:region:variable to participant:region:variable"; a missing end reads "?".</summary>
        public static string Describe(Project project, DataTransferEntity transfer)
        {
            string Name(DataReference reference) => project.TryBind<Melmedex.Core.DataModel.DataObjects.DataObject>(reference)?.Name ?? "?";
            return Name(transfer.SourceParticipant) + ":" + Name(transfer.SourceRegion) + ":" + Name(transfer.SourceVariable) + " to "
                + Name(transfer.TargetParticipant) + ":" + Name(transfer.TargetRegion) + ":" + Name(transfer.TargetVariable);
        }
    }
}
