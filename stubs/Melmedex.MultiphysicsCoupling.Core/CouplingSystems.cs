// Stand-in for what the host and the upstream systems do to a coupling system: create it, and connect participants with their regions and variables.
namespace Melmedex.MultiphysicsCoupling.Core
{
    using System;
    using System.Linq;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
    using Melmedex.ProjectSchematic;
    using Melmedex.UI;

    public static class CouplingSystems
    {
        private static readonly SolutionStateListener StateListener = new SolutionStateListener();

        /// <summary>A System Coupling system with its Setup and Solution cells and their default entities.</summary>
        public static SchematicSystem Create(Project project, string displayText)
        {
            var system = Schematic.CreateSystem(project, displayText, "System Coupling", "system_coupling",
                ("Setup", SCConstants.SetupContainerType), ("Solution", SCConstants.SolutionContainerType));
            var setup = project.GetContainersByType(SCConstants.SetupContainerType).Last();
            var solution = project.GetContainersByType(SCConstants.SolutionContainerType).Last();
            var setupObjects = CouplingData.Get(project, setup);
            setupObjects.Add(new AnalysisSettingsEntity { DisplayText = "Analysis Settings" });
            setupObjects.Add(new ParticipantConnectionsDataObject { DisplayText = "Participants" });
            setupObjects.Add(new ExecutionControlSettingsEntity { DisplayText = "Execution Control" });
            setupObjects.Add(new SequenceControlEntity { DisplayText = "Participant Sequence" });
            setupObjects.Add(new ExpertSettingsEntity { DisplayText = "Expert Settings" });
            setupObjects.Add(new IntermediateResultFilesOutputControls { DisplayText = "Intermediate Restart Data Output" });
            CouplingData.Get(project, solution).Add(new SolutionInformationEntity { DisplayText = "Solution Information", IsDefault = true });
            CouplingData.Get(project, solution).Add(new SolutionConnectionsDataObject { DisplayText = "Solution Connections" });
            CouplingData.Get(project, solution).Add(new SolutionComponentPropertiesEntity { DisplayText = "Solution Properties" });
            foreach (var reference in system.Components)
            {
                var component = project.TryBind<SchematicComponent>(reference);
                component.State = component.ComponentName == "Setup" ? State.UpToDate : State.Pending;
            }
            Schematic.GetComponent(project, solution).Sources.Add(setup);
            Schematic.Handlers[SCConstants.SolutionContainerType] = new ComponentHandler
            {
                Update = CouplingRun.Update,
                Reset = CouplingRun.Reset,
                Clean = CouplingRun.Clean,
                DisplayState = CouplingRun.DisplayState,
                CanUpdate = solution => Addin.GetComponentState(Commands.CommandUtilities.GetOtherCouplingContainer(solution, "Setup")) != State.AttentionRequired,
            };
            if (!UIManager.Instance.EventManager.IsObserverSubscribed(StateListener, StateListener))
            {
                UIManager.Instance.EventManager.Subscribe(StateListener, StateListener);
            }
            return system;
        }

        /// <summary>An upstream system that provides a participant of the given kind, connected to the coupling Setup.</summary>
        public static SystemCouplingParticipant AddParticipant(Project project, DataContainerReference setup, string name, string kind)
        {
            string typeName = "Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.ConcreteClasses.SystemCoupling" + kind + "Participant";
            Type type = typeof(SystemCouplingParticipant).Assembly.GetType(typeName)
                ?? throw new ArgumentException("Unknown participant kind " + kind + ".");
            var system = Schematic.CreateSystem(project, name, kind, kind.ToLowerInvariant(), ("Setup", "Upstream:" + kind));
            var objects = CouplingData.Get(project, setup);
            var participant = (SystemCouplingParticipant)Activator.CreateInstance(type);
            participant.DisplayText = name;
            participant.Name = name;
            objects.Add(participant);
            objects.GetDataObjectsByType<ParticipantConnectionsDataObject>().Single().SystemRecords[participant.GetDataReference()] = system.GetDataReference();
            var participantCell = project.TryBind<SchematicComponent>(system.Components[0]);
            participantCell.State = State.UpToDate;
            Schematic.GetComponent(project, setup).Sources.Add(participantCell.DataContainer);
            project.RaiseDataEvent("EntityModified", new[] { objects.GetDataObjectsByType<ParticipantConnectionsDataObject>().Single().GetDataReference() });
            return participant;
        }

        public static SystemCouplingRegion AddRegion(Project project, DataContainerReference setup, string participantName, string name, TopologyType topology)
        {
            var objects = CouplingData.Get(project, setup);
            var participant = FindParticipant(project, setup, participantName);
            var region = objects.Add(new SystemCouplingRegion { DisplayText = name, Name = name, Topology = topology, Participant = participant.GetDataReference() });
            participant.RegionReferences.Add(region.GetDataReference());
            return region;
        }

        public static SystemCouplingVariable AddVariable(Project project, DataContainerReference setup, string participantName, string regionName, string name, InputOutput direction, string physicalType)
        {
            var participant = FindParticipant(project, setup, participantName);
            var region = participant.Regions.FirstOrDefault(r => r.DisplayText == regionName)
                ?? throw new ArgumentException("The participant " + participantName + " has no region " + regionName + ".");
            var variable = CouplingData.Get(project, setup).Add(new SystemCouplingVariable { DisplayText = name, Name = name, PhysicalType = physicalType, Region = region.GetDataReference() });
            (direction == InputOutput.input ? region.InputVariables : region.OutputVariables).Add(variable.GetDataReference());
            return variable;
        }

        private static SystemCouplingParticipant FindParticipant(Project project, DataContainerReference setup, string name)
        {
            return CouplingData.Get(project, setup).GetDataObjectsByType<SystemCouplingParticipant>().FirstOrDefault(p => p.DisplayText == name)
                ?? throw new ArgumentException("There is no participant " + name + ".");
        }
    }
}

namespace Melmedex.MultiphysicsCoupling.Core
{
    using System.Linq;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses;
    using Melmedex.Core.Commands;
    using Melmedex.Core.Events;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
    using Melmedex.ProjectSchematic;

    /// <summary>The core's rules for the Solution's state: upstream data that changes after a run makes it wait for a refresh, and an edited setup makes it out of date.</summary>
    internal class SolutionStateListener : IEventObserver, IEventFilter
    {
        public bool IsMatch(IEvent eventInformation)
        {
            return eventInformation.Topic == "Data";
        }

        public void Receive(IEvent eventInformation)
        {
            var project = CurrentContext.AsQueryContext.Project;
            foreach (var reference in ((StandardDataEvent)eventInformation).GetDataEntities().Where(r => r.Container.Type == SCConstants.SetupContainerType))
            {
                var solution = Commands.CommandUtilities.GetOtherCouplingContainer(reference.Container, "Solution");
                var component = Schematic.GetComponent(project, solution);
                bool upstream = reference.Type == nameof(SystemCouplingRegion) || reference.Type == nameof(SystemCouplingVariable) || reference.Type == "CouplingPartcipantConnectionsDataObject";
                if (upstream && CouplingRun.LastStep(solution) > 0 && component.State != State.RefreshRequired)
                {
                    CouplingRun.SetState(CurrentContext.AsCommandContext, solution, State.RefreshRequired);
                }
                else if (!upstream && component.State == State.UpToDate)
                {
                    CouplingRun.SetState(CurrentContext.AsCommandContext, solution, State.Pending);
                }
            }
        }
    }
}
