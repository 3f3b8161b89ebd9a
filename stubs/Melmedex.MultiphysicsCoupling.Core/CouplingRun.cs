// Stand-in for the coupled run, an engine that is not rebuilt: what a run leaves in the project, and how it is cleaned away.
namespace Melmedex.MultiphysicsCoupling.Core
{
    using System.IO;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.Core.Events;
    using Melmedex.MultiphysicsCoupling.Core.Chart;
    using Melmedex.MultiphysicsCoupling.Core.Core;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
    using Melmedex.ProjectSchematic;
    using Melmedex.UI;

    public static class CouplingRun
    {
        public const string EventSource = "EventSourceMultiphysicsCoupling";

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
            var component = Schematic.GetComponent(context.Project, solution);
            if (component != null && component.State != State.Pending)
            {
                component.State = State.Pending;
                context.Project.RaiseDataEvent("EntityModified", new[] { component.GetDataReference() });
            }
            SolutionInformationModel.GetInstance(solution).Reset();
            Raise("ClearGeneratedData", "ClearGeneratedDataForSolution", solution);
            Raise("EventTopicResetPlotsAndLogs", "EventNameMakeChartModelDirty", solution);
        }

        public static void Raise(string topic, string name, DataContainerReference container)
        {
            UIManager.Instance.EventManager.Raise(new Event(topic, name, EventSource).With("Container", container));
        }
    }
}
