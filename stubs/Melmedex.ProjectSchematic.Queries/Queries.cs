// Stand-in for the host application's project schematic queries: components of containers, systems of components.
namespace Melmedex.ProjectSchematic.Queries
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.ProjectSystem;

    public static class GetComponentsForContainerQuery
    {
        public static ReadOnlyCollection<DataReference> InvokeAndWait(IQueryContext context, DataContainerReference container)
        {
            return InvokeAndWait(context, container, false);
        }

        /// <summary>The components whose data the container holds.</summary>
        public static ReadOnlyCollection<DataReference> InvokeAndWait(IQueryContext context, DataContainerReference container, bool includeUpstream)
        {
            return Schematic.GetComponents(context.Project).Where(component => component.DataContainer == container)
                .Select(component => component.GetDataReference()).ToList().AsReadOnly();
        }
    }

    public static class GetSystemForComponentQuery
    {
        public static DataReference InvokeAndWait(DataReference component)
        {
            return InvokeAndWait(CurrentContext.AsQueryContext, component);
        }

        public static DataReference InvokeAndWait(IQueryContext context, DataReference component)
        {
            return context.Project.TryBind<SchematicComponent>(component)?.System;
        }
    }
}
