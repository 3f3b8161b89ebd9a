// Stand-in for the host application's component commands.
namespace Melmedex.ProjectSchematic.Commands
{
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;

    public static class RefreshComponentCommand
    {
        /// <summary>Reads the upstream data again: the component is up to date with its sources.</summary>
        public static void InvokeAndWait(ICommandContext context, DataReference component)
        {
            var entity = context.Project.Bind<SchematicComponent>(component);
            if (entity.State == State.RefreshRequired || entity.State == State.StateOutOfDate || entity.State == State.Dirty)
            {
                entity.State = entity.ComponentName == "Setup" ? State.UpToDate : State.Pending;
                context.Project.RaiseDataEvent("EntityModified", new[] { component });
            }
        }
    }
}
