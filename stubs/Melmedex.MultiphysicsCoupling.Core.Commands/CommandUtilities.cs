// Stand-in for the coupling core's command utilities: the pairing of a system's Setup and Solution containers.
namespace Melmedex.MultiphysicsCoupling.Core.Commands
{
    using System.Linq;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.ProjectSchematic;

    public static class CommandUtilities
    {
        /// <summary>The container of the named cell ("Setup" or "Solution") of the system that holds the given container.</summary>
        public static DataContainerReference GetOtherCouplingContainer(DataContainerReference container, string componentName)
        {
            if (container == null)
            {
                return null;
            }
            var project = CurrentContext.AsQueryContext.Project;
            var component = Schematic.GetComponent(project, container);
            if (component == null)
            {
                return null;
            }
            var system = project.TryBind<SchematicSystem>(component.System);
            return system.Components.Select(project.TryBind<SchematicComponent>)
                .Where(other => other != null && other.ComponentName == componentName)
                .Select(other => other.DataContainer)
                .FirstOrDefault();
        }
    }
}
