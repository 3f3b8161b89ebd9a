// Stand-in for the host application's queries of components: by name in a system, whether they can update, their displayed state.
namespace Melmedex.ProjectSchematic.Queries
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.ProjectSystem;

    public class ComponentDisplayState
    {
        public ComponentDisplayState(State state)
        {
            this.State = state;
        }

        public State State { get; }
    }

    public static class GetComponentQuery
    {
        public static DataReference InvokeAndWait(IQueryContext context, DataReference system, string componentName)
        {
            return context.Project.Bind<SchematicSystem>(system).Components
                .FirstOrDefault(component => context.Project.TryBind<SchematicComponent>(component)?.ComponentName == componentName);
        }
    }

    public static class GetMasterComponentForContainerQuery
    {
        public static DataReference InvokeAndWait(IQueryContext context, DataContainerReference container)
        {
            return Schematic.GetComponent(context.Project, container)?.GetDataReference();
        }
    }

    public static class GetComponentDisplayStateQuery
    {
        /// <summary>The state the cell shows: the owning add-in's word, else the component's own state.</summary>
        public static ComponentDisplayState InvokeAndWait(IQueryContext context, DataReference component)
        {
            var entity = context.Project.Bind<SchematicComponent>(component);
            return new ComponentDisplayState(Schematic.Handlers.TryGetValue(entity.DataContainer.Type, out var handler) && handler.DisplayState != null
                ? handler.DisplayState(entity.DataContainer) : entity.State);
        }
    }

    public static class CanUpdateComponentQuery
    {
        /// <summary>Whether the cell can be updated: its add-in must handle updates and accept its inputs.</summary>
        public static bool InvokeAndWait(IQueryContext context, DataReference component, bool includeUpstream)
        {
            var entity = context.Project.TryBind<SchematicComponent>(component);
            return entity != null && Schematic.Handlers.TryGetValue(entity.DataContainer.Type, out var handler) && handler.Update != null
                && (handler.CanUpdate == null || handler.CanUpdate(entity.DataContainer));
        }
    }

    public static class IsSystemInUseQuery
    {
        /// <summary>Whether one of the system's cells is being updated.</summary>
        public static bool InvokeAndWait(IQueryContext context, DataReference system)
        {
            return context.Project.Bind<SchematicSystem>(system).Components.Any(Melmedex.ProjectSchematic.Commands.UpdateComponentCommand.IsRunning);
        }
    }

    public static class GetCoupledClientContainersQuery
    {
        /// <summary>The containers whose cells take this container as a source.</summary>
        public static ReadOnlyCollection<DataContainerReference> InvokeAndWait(IQueryContext context, DataContainerReference container)
        {
            return Schematic.GetComponents(context.Project).Where(component => component.Sources.Contains(container))
                .Select(component => component.DataContainer).ToList().AsReadOnly();
        }
    }
}
