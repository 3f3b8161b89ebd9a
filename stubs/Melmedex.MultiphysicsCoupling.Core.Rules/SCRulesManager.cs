// Stand-in for the coupling core's rules: states and messages computed from the Setup's data.
namespace Melmedex.MultiphysicsCoupling.Core.Rules
{
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel.DataObjects;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
    using Melmedex.ProjectSchematic;

    public class SCRulesManager
    {
        private static readonly SCRulesManager Instance = new SCRulesManager();

        public static SCRulesManager GetInstance()
        {
            return Instance;
        }

        /// <summary>Checks the entity against the rules again and lets the views show its state.</summary>
        public State Validate(Melmedex.Core.DataModel.DataReference entity)
        {
            var target = CurrentContext.AsQueryContext.Project.TryBind<CouplingEntity>(entity);
            if (target == null)
            {
                return State.None;
            }
            CurrentContext.AsQueryContext.Project.RaiseDataEvent("EntityModified", new[] { entity });
            return target.ObjectState;
        }

        /// <summary>Adds the messages of every Setup entity that needs attention; transfers and their settings are checked with the Data Transfers folder.</summary>
        public static void CheckSCSetupEntitiesStates(DataContainerReference container, List<string> messages, List<string> warnings)
        {
            var objects = CouplingData.Get(CurrentContext.AsQueryContext.Project, container);
            foreach (var entity in objects.GetDataObjects().OfType<CouplingEntity>().Where(entity => !(entity is DataTransferEntity) && !(entity is DataTransferSettingsEntity)))
            {
                messages.AddRange(entity.Errors.Values);
            }
            Instance.ValidateDataTransfers(container, messages, warnings);
        }

        /// <summary>The Data Transfers folder needs attention when there is no active transfer or one of them does.</summary>
        public State ValidateDataTransfers(DataContainerReference container, List<string> messages, List<string> warnings)
        {
            var objects = CouplingData.Get(CurrentContext.AsQueryContext.Project, container);
            var transfers = objects.GetDataObjectsByType<DataTransferEntity>().Where(transfer => !transfer.IsSuppressed).ToList();
            int before = messages.Count;
            if (transfers.Count == 0)
            {
                messages.Add("At least one data transfer must be defined.");
            }
            foreach (var transfer in transfers)
            {
                messages.AddRange(transfer.Errors.Values);
                warnings.AddRange(transfer.Messages.Values);
                var settings = objects.Project.TryBind<DataTransferSettingsEntity>(transfer.TransferSettings);
                if (settings != null)
                {
                    messages.AddRange(settings.Errors.Values);
                }
            }
            return messages.Count > before ? State.AttentionRequired : State.UpToDate;
        }
    }

    public static class UtilitiesRules
    {
        /// <summary>Pairs each output of the source region with an input of the target region of the same physical type.</summary>
        public static void MatchVariablesForRegions(Melmedex.Core.DataModel.DataReference sourceRegion, Melmedex.Core.DataModel.DataReference targetRegion,
            out Melmedex.Core.DataModel.DataReferenceSet sourceVariables, out Melmedex.Core.DataModel.DataReferenceSet targetVariables)
        {
            var project = CurrentContext.AsQueryContext.Project;
            var source = project.Bind<SystemCouplingRegion>(sourceRegion);
            var target = project.Bind<SystemCouplingRegion>(targetRegion);
            sourceVariables = new Melmedex.Core.DataModel.DataReferenceSet();
            targetVariables = new Melmedex.Core.DataModel.DataReferenceSet();
            foreach (var output in source.OutputVariables)
            {
                string type = project.TryBind<SystemCouplingVariable>(output)?.PhysicalType;
                var input = target.InputVariables.FirstOrDefault(candidate => project.TryBind<SystemCouplingVariable>(candidate)?.PhysicalType == type);
                if (input != null)
                {
                    sourceVariables.Add(output);
                    targetVariables.Add(input);
                }
            }
        }
    }

    public static class ValidationRules
    {
        /// <summary>A coupling of participants that all come from one kind of system (one solver) is a Beta feature.</summary>
        public static bool FluentOnlyParticipants(IEnumerable<SystemCouplingParticipant> participants)
        {
            var list = participants.ToList();
            if (list.Count < 2)
            {
                return false;
            }
            var project = CurrentContext.AsQueryContext.Project;
            var templates = list.Select(participant =>
            {
                var connections = participant.Container.GetDataObjectsByType<ParticipantConnectionsDataObject>().FirstOrDefault();
                var system = connections == null ? null : project.TryBind<SchematicSystem>(connections.SystemRecords[participant.GetDataReference()]);
                return system?.CreatedFromTemplate;
            }).ToList();
            return templates.All(template => template != null && template == templates[0]);
        }
    }
}
