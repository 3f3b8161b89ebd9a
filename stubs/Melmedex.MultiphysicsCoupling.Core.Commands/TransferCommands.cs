// Stand-in for the coupling core's data transfer commands: create, duplicate and suppress.
namespace Melmedex.MultiphysicsCoupling.Core.Commands
{
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;

    public static class CreateDataTransfer
    {
        /// <summary>A transfer between the given ends (any may be missing), with default settings.</summary>
        public static DataReference InvokeAndWait(IProtectedContext context, DataContainerReference setup, string name, DataReference sourceParticipant, DataReference sourceRegion,
            DataReference sourceVariable, DataReference targetParticipant, DataReference targetRegion, DataReference targetVariable)
        {
            var objects = CouplingData.Get(context.Project, setup);
            var settings = objects.Add(new DataTransferSettingsEntity { DisplayText = name });
            return objects.Add(new DataTransferEntity
            {
                Name = name,
                DisplayText = name,
                SourceParticipant = sourceParticipant,
                SourceRegion = sourceRegion,
                SourceVariable = sourceVariable,
                TargetParticipant = targetParticipant,
                TargetRegion = targetRegion,
                TargetVariable = targetVariable,
                TransferSettings = settings.GetDataReference(),
            }).GetDataReference();
        }
    }

    public static class DuplicateDataTransfer
    {
        /// <summary>A copy of the transfer and its settings, under the next free "Data Transfer N".</summary>
        public static DataReference InvokeAndWait(ICommandContext context, DataReference transferReference)
        {
            var transfer = context.Project.Bind<DataTransferEntity>(transferReference);
            var settings = context.Project.TryBind<DataTransferSettingsEntity>(transfer.TransferSettings);
            string name = DataTransferEntity.BuildUniqueDisplayName(transfer.Container, "Data Transfer");
            var copySettings = transfer.Container.Add(new DataTransferSettingsEntity
            {
                DisplayText = name,
                TransferAt = settings?.TransferAt ?? TransferAtType.StartOfIteration,
                UnderRelaxationFactor = settings?.UnderRelaxationFactor ?? 1.0,
                ConvergenceTarget = settings?.ConvergenceTarget ?? 0.01,
                Ramping = settings?.Ramping ?? RampingType.None,
            });
            return transfer.Container.Add(new DataTransferEntity
            {
                Name = name,
                DisplayText = name,
                SourceParticipant = transfer.SourceParticipant,
                SourceRegion = transfer.SourceRegion,
                SourceVariable = transfer.SourceVariable,
                TargetParticipant = transfer.TargetParticipant,
                TargetRegion = transfer.TargetRegion,
                TargetVariable = transfer.TargetVariable,
                IsSuppressed = transfer.IsSuppressed,
                TransferSettings = copySettings.GetDataReference(),
            }).GetDataReference();
        }
    }

    public static class SetSuppression
    {
        public static void InvokeAndWait(ICommandContext context, DataReference transfer, bool suppressed)
        {
            context.Project.Bind<DataTransferEntity>(transfer).IsSuppressed = suppressed;
            context.Project.RaiseDataEvent("EntityModified", new[] { transfer }, new[] { "IsSuppressed" });
        }
    }
}
