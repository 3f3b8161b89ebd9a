// Stand-in for the host application's component commands: update, refresh, reset and clean, carried out by the add-in that owns the cell.
namespace Melmedex.ProjectSchematic.Commands
{
    using System.Collections.Generic;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.ProgressMonitoring;
    using Melmedex.UI;

    public static class RefreshComponentCommand
    {
        /// <summary>Reads the upstream data again: a cell waiting for it is then ready to update.</summary>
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

    /// <summary>A command that runs in the background; the shell waits for it.</summary>
    public class CommandHandle
    {
        private readonly System.Action work;

        public CommandHandle(System.Action work)
        {
            this.work = work;
        }

        public void WaitForSuspendOrComplete()
        {
            this.work();
        }

        public void WaitForSuspendOrComplete(ResumeWithinGuiOperation resume)
        {
            this.work();
        }
    }

    public static class UpdateComponentCommand
    {
        private static readonly HashSet<DataReference> Running = new HashSet<DataReference>();

        public static bool IsRunning(DataReference component)
        {
            return Running.Contains(component);
        }

        /// <summary>Updates the cell through its add-in; an up-to-date cell has nothing to do.</summary>
        public static CommandHandle InvokeAsync(ICommandContext context, IProgressMonitor monitor, DataReference component, bool updateDownstream = true, bool doContinueCalculation = false)
        {
            return new CommandHandle(() =>
            {
                var entity = context.Project.Bind<SchematicComponent>(component);
                if ((entity.State == State.UpToDate && !doContinueCalculation) || !Schematic.Handlers.TryGetValue(entity.DataContainer.Type, out var handler) || handler.Update == null)
                {
                    return;
                }
                Running.Add(component);
                try
                {
                    handler.Update(context, entity.DataContainer, doContinueCalculation);
                }
                finally
                {
                    Running.Remove(component);
                }
            });
        }
    }

    public static class ResetComponentCommand
    {
        public static void InvokeAndWait(ICommandContext context, DataReference component)
        {
            var entity = context.Project.Bind<SchematicComponent>(component);
            if (Schematic.Handlers.TryGetValue(entity.DataContainer.Type, out var handler) && handler.Reset != null)
            {
                handler.Reset(context, entity.DataContainer);
            }
        }
    }

    public static class CleanComponentCommand
    {
        public static void InvokeAndWait(ICommandContext context, DataReference component)
        {
            var entity = context.Project.Bind<SchematicComponent>(component);
            if (Schematic.Handlers.TryGetValue(entity.DataContainer.Type, out var handler) && handler.Clean != null)
            {
                handler.Clean(context, entity.DataContainer);
            }
        }
    }
}
