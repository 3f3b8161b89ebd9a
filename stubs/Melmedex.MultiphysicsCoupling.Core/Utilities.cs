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

        public static DataReference GetParticipantReferenceForRegion(DataReference region)
        {
            return CurrentContext.AsQueryContext.Project.TryBind<SystemCouplingRegion>(region)?.Participant;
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
