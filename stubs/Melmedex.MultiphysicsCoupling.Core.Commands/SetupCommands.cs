// Stand-in for the coupling core's Setup commands: participant sequence, expert parameters and static target variables.
namespace Melmedex.MultiphysicsCoupling.Core.Commands
{
    using System.Linq;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;

    public static class SetSequence
    {
        /// <summary>Moves the participant to the place; the participant that held it takes the mover's old place.</summary>
        public static void InvokeAndWait(ICommandContext context, DataReference sequenceControl, DataReference participant, int place)
        {
            var sequence = context.Project.Bind<SequenceControlEntity>(sequenceControl).Sequence;
            int old = sequence[participant];
            var holder = sequence.FirstOrDefault(entry => entry.Value == place).Key;
            if (holder != null)
            {
                sequence[holder] = old;
            }
            sequence[participant] = place;
            context.Project.RaiseDataEvent("EntityModified", new[] { sequenceControl });
        }
    }

    public static class SetPropertyValue
    {
        /// <summary>Sets an expert parameter's value.</summary>
        public static void InvokeAndWait(ICommandContext context, DataReference expertSettings, string parameter, string value)
        {
            context.Project.Bind<ExpertSettingsEntity>(expertSettings).Settings[parameter] = value;
            context.Project.RaiseDataEvent("EntityModified", new[] { expertSettings });
        }
    }

    public static class AddProperty
    {
        /// <summary>Adds an expert parameter with its default value.</summary>
        public static void InvokeAndWait(ICommandContext context, DataReference expertSettings, string parameter)
        {
            context.Project.Bind<ExpertSettingsEntity>(expertSettings).Settings[parameter] = ExpertSettingsEntity.GetDefaultValue(parameter);
            context.Project.RaiseDataEvent("EntityModified", new[] { expertSettings });
        }
    }

    public static class RemoveProperty
    {
        public static void InvokeAndWait(ICommandContext context, DataReference expertSettings, string parameter)
        {
            context.Project.Bind<ExpertSettingsEntity>(expertSettings).Settings.Remove(parameter);
            context.Project.RaiseDataEvent("EntityModified", new[] { expertSettings });
        }
    }

    public static class ManageStaticTargetVariables
    {
        /// <summary>A static participant's region takes whatever is sent to it: it gets an input variable like the source variable when it has none of that name.</summary>
        public static void InvokeAndWait(DataContainerReference setup, DataReference targetParticipant, DataReference targetRegion, DataReference sourceVariable)
        {
            var project = CurrentContext.AsQueryContext.Project;
            var region = project.Bind<SystemCouplingRegion>(targetRegion);
            var source = project.Bind<SystemCouplingVariable>(sourceVariable);
            if (region.InputVariables.Any(variable => variable.Name == source.Name))
            {
                return;
            }
            var variable = CouplingData.Get(project, setup).Add(new SystemCouplingVariable { Name = source.Name, DisplayText = source.DisplayText, PhysicalType = source.PhysicalType, Region = targetRegion });
            region.InputVariables.Add(variable.GetDataReference());
        }
    }
}
