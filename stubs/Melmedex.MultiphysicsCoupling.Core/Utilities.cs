// Stand-in for the coupling core's utilities: relations between the coupling's entities.
namespace Melmedex.MultiphysicsCoupling.Core
{
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.DataObjects;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.MultiphysicsCoupling.Core.Commands;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;

    public static class Utilities
    {
        /// <summary>Beta features are on when the setting MELMEDEX_SC_BETA is "1"; off by default.</summary>
        public static bool IsBeta()
        {
            return System.Environment.GetEnvironmentVariable("MELMEDEX_SC_BETA") == "1";
        }

        /// <summary>Alpha features are on when the setting MELMEDEX_SC_ALPHA is "1"; off by default.</summary>
        public static bool AlphaFeatures()
        {
            return System.Environment.GetEnvironmentVariable("MELMEDEX_SC_ALPHA") == "1";
        }

        /// <summary>The display name of the Setup's participant of that name.</summary>
        public static string GetParticipantDisplayName(DataContainerReference container, string name)
        {
            var setup = CommandUtilities.GetOtherCouplingContainer(container, "Setup");
            return CouplingData.Get(CurrentContext.AsQueryContext.Project, setup).GetDataObjectsByType<SystemCouplingParticipant>()
                .FirstOrDefault(participant => participant.Name == name)?.DisplayText ?? name;
        }

        /// <summary>The path from the folder to the file, e.g. "SC/scLog.scl".</summary>
        public static string GetRelativePath(string path, string folder)
        {
            return System.IO.Path.GetRelativePath(folder, path);
        }

        /// <summary>The system whose component holds the container.</summary>
        public static DataReference TryGetSystemReferenceFromContainerReference(DataContainerReference container)
        {
            return Melmedex.ProjectSchematic.Schematic.GetComponent(CurrentContext.AsQueryContext.Project, container)?.System;
        }

        /// <summary>The chart variables, in the paired Solution, that plot a data transfer.</summary>
        public static List<DataReference> GetDataTransferChartVariables(IQueryContext context, DataReference dataTransfer)
        {
            var solution = CommandUtilities.GetOtherCouplingContainer(dataTransfer.Container, "Solution");
            return CouplingData.Get(context.Project, solution).GetDataObjectsByType<ChartVariableEntity>()
                .Where(variable => variable.DataTransfer == dataTransfer)
                .Select(variable => variable.GetDataReference())
                .ToList();
        }
    }

    public static class DataTransferUtilities
    {
        public static IEnumerable<DataReference> GetAllDataTransfers(DataContainerReference container)
        {
            return CouplingData.Get(CurrentContext.AsQueryContext.Project, container).GetDataObjectsByType<DataTransferEntity>()
                .Select(transfer => transfer.GetDataReference())
                .ToList();
        }

        public static List<DataReference> GetAvailableSourceParticipants(DataContainerReference setup)
        {
            return Participants(setup).Select(participant => participant.GetDataReference()).ToList();
        }

        /// <summary>Any participant but the source.</summary>
        public static List<DataReference> GetAvailableTargetParticipants(DataContainerReference setup, DataReference sourceParticipant)
        {
            return Participants(setup).Select(participant => participant.GetDataReference()).Where(participant => participant != sourceParticipant).ToList();
        }

        /// <summary>The participant's regions that send a variable.</summary>
        public static List<DataReference> GetAvailableSourceRegions(DataReference participant)
        {
            return Regions(participant).Where(region => region.OutputVariables.Count > 0).Select(region => region.GetDataReference()).ToList();
        }

        /// <summary>The participant's regions that receive a variable of the source variable's type.</summary>
        public static List<DataReference> GetAvailableTargetRegions(DataReference participant, DataReference sourceVariable)
        {
            return Regions(participant).Where(region => Matching(region.InputVariables, sourceVariable).Any()).Select(region => region.GetDataReference()).ToList();
        }

        public static List<DataReference> GetAvailableSourceVariables(DataReference region)
        {
            var entity = CurrentContext.AsQueryContext.Project.TryBind<SystemCouplingRegion>(region);
            return entity == null ? new List<DataReference>() : entity.OutputVariables.ToList();
        }

        public static List<DataReference> GetAvailableTargetVariables(DataReference region, DataReference sourceVariable)
        {
            var entity = CurrentContext.AsQueryContext.Project.TryBind<SystemCouplingRegion>(region);
            return entity == null ? new List<DataReference>() : Matching(entity.InputVariables, sourceVariable).ToList();
        }

        public static DataReference GetParticipantReferenceForRegion(DataReference region)
        {
            return CurrentContext.AsQueryContext.Project.TryBind<SystemCouplingRegion>(region)?.Participant;
        }

        private static IEnumerable<SystemCouplingParticipant> Participants(DataContainerReference setup)
        {
            return CouplingData.Get(CurrentContext.AsQueryContext.Project, setup).GetDataObjectsByType<SystemCouplingParticipant>();
        }

        private static IEnumerable<SystemCouplingRegion> Regions(DataReference participant)
        {
            var entity = CurrentContext.AsQueryContext.Project.TryBind<SystemCouplingParticipant>(participant);
            return entity == null ? Enumerable.Empty<SystemCouplingRegion>() : entity.Regions.Where(CouplingUtilities.IsValidTopology);
        }

        /// <summary>Variables of the source variable's physical type; all of them when there is no source variable.</summary>
        private static IEnumerable<DataReference> Matching(IEnumerable<DataReference> variables, DataReference sourceVariable)
        {
            var project = CurrentContext.AsQueryContext.Project;
            var source = project.TryBind<SystemCouplingVariable>(sourceVariable);
            return variables.Where(variable => source == null || project.TryBind<SystemCouplingVariable>(variable)?.PhysicalType == source.PhysicalType);
        }
    }

    public static class CouplingUtilities
    {
        /// <summary>Only regions of a topology that data can be mapped on take part in the coupling.</summary>
        public static bool IsValidTopology(SystemCouplingRegion region)
        {
            return region.Topology == TopologyType.Face || region.Topology == TopologyType.Surface
                || region.Topology == TopologyType.Volume || region.Topology == TopologyType.Curve;
        }
    }

    /// <summary>The data objects a coupling container holds under the magic key.</summary>
    public static class CouplingData
    {
        public static DataObjectContainer Get(Project project, DataContainerReference container)
        {
            var objects = (DataObjectContainer)project.GetContainerObject(container, SCConstants.MagicKey);
            if (objects == null)
            {
                objects = new DataObjectContainer(project, container);
                project.SetContainerObject(container, SCConstants.MagicKey, objects);
            }
            return objects;
        }
    }
}
