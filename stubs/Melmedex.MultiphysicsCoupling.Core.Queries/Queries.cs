// Stand-in for the coupling core's queries: participants, regions, variables and analysis settings of a Setup, found by name.
namespace Melmedex.MultiphysicsCoupling.Core.Queries
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;

    public static class GetVariables
    {
        /// <summary>The variables a region receives (input) or sends (output).</summary>
        public static DataReferenceSet InvokeAndWait(IQueryContext context, DataReference region, InputOutput direction)
        {
            var entity = context.Project.Bind<SystemCouplingRegion>(region);
            return new DataReferenceSet((direction == InputOutput.input ? entity.InputVariables : entity.OutputVariables).Where(variable => variable.IsAlive));
        }
    }

    public static class GetVariable
    {
        /// <summary>The region's variable of that name or display name; throws when there is none.</summary>
        public static DataReference InvokeAndWait(IQueryContext context, DataReference region, string name)
        {
            var entity = context.Project.Bind<SystemCouplingRegion>(region);
            return entity.InputVariables.Concat(entity.OutputVariables)
                .FirstOrDefault(variable => variable.Name == name || context.Project.TryBind<SystemCouplingVariable>(variable)?.DisplayText == name)
                ?? throw new InvalidOperationException("The region " + entity.DisplayText + " has no variable " + name + ".");
        }
    }

    public static class GetRegion
    {
        public static DataReference InvokeAndWait(IQueryContext context, DataReference participant, string name)
        {
            var entity = context.Project.Bind<SystemCouplingParticipant>(participant);
            return entity.Regions.FirstOrDefault(region => region.DisplayText == name)?.GetDataReference()
                ?? throw new InvalidOperationException("The participant " + entity.DisplayText + " has no region " + name + ".");
        }
    }

    public static class GetParticipant
    {
        public static DataReference InvokeAndWait(IQueryContext context, DataContainerReference setup, string name)
        {
            return CouplingData.Get(context.Project, setup).GetDataObjectsByType<SystemCouplingParticipant>()
                .FirstOrDefault(participant => participant.DisplayText == name)?.GetDataReference()
                ?? throw new InvalidOperationException("There is no participant " + name + ".");
        }
    }

    public static class GetAnalysisSettings
    {
        public static DataReference InvokeAndWait(IQueryContext context, DataContainerReference setup)
        {
            return CouplingData.Get(context.Project, setup).GetDataObjectsByType<AnalysisSettingsEntity>().FirstOrDefault()?.GetDataReference();
        }
    }
}
