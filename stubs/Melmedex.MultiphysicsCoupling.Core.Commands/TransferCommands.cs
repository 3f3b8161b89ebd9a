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
            var copyReference = CreateDataTransfer.InvokeAndWait(context, transferReference.Container, name, transfer.SourceParticipant, transfer.SourceRegion,
                transfer.SourceVariable, transfer.TargetParticipant, transfer.TargetRegion, transfer.TargetVariable);
            var copy = context.Project.Bind<DataTransferEntity>(copyReference);
            copy.IsSuppressed = transfer.IsSuppressed;
            var copySettings = context.Project.Bind<DataTransferSettingsEntity>(copy.TransferSettings);
            if (settings != null)
            {
                copySettings.TransferAt = settings.TransferAt;
                copySettings.UnderRelaxationFactor = settings.UnderRelaxationFactor;
                copySettings.ConvergenceTarget = settings.ConvergenceTarget;
                copySettings.Ramping = settings.Ramping;
            }
            return copyReference;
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
