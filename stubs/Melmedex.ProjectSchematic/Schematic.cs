// Stand-in for the host application's project schematic: systems, their components (cells) and the data containers behind them.
namespace Melmedex.ProjectSchematic
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.DataObjects;
    using Melmedex.Core.DataModel.ProjectSystem;

    public class SystemTemplate : DataObject
    {
        public override string TypeName
        {
            get { return "Template"; }
        }

        public string DisplayText { get; set; }

        public string ImageName { get; set; }
    }

    public class SchematicSystem : DataObject
    {
        public override string TypeName
        {
            get { return "System"; }
        }

        public string DisplayText { get; set; }

        /// <summary>The system's folder name below the project's folder, e.g. "SYS".</summary>
        public string UniqueSystemDir { get; set; }

        public DataReference CreatedFromTemplate { get; set; }

        public List<DataReference> Components { get; } = new List<DataReference>();
    }

    /// <summary>A selected cell of the schematic.</summary>
    public interface IComponentSelection
    {
        string ComponentName { get; }
    }

    /// <summary>What the add-in that owns a kind of container does for its cells: update, reset, clean, and the state it shows.</summary>
    public class ComponentHandler
    {
        public Action<Melmedex.Core.Commands.ICommandContext, DataContainerReference, bool> Update { get; set; }

        public Action<Melmedex.Core.Commands.ICommandContext, DataContainerReference> Reset { get; set; }

        public Action<Melmedex.Core.Commands.ICommandContext, DataContainerReference> Clean { get; set; }

        public Func<DataContainerReference, State> DisplayState { get; set; }

        public Func<DataContainerReference, bool> CanUpdate { get; set; }
    }

    public class SchematicComponent : DataObject, IComponentSelection
    {
        public override string TypeName
        {
            get { return "Component"; }
        }

        /// <summary>The cell's name in its system, e.g. "Setup".</summary>
        public string ComponentName { get; set; }

        public DataReference System { get; set; }

        public DataContainerReference DataContainer { get; set; }

        public State State { get; set; } = State.NotUpdated;

        /// <summary>The containers whose data flows into this cell.</summary>
        public List<DataContainerReference> Sources { get; } = new List<DataContainerReference>();
    }

    /// <summary>The schematic of the open project, kept in a container of its own.</summary>
    public static class Schematic
    {
        public const string ContainerType = "Melmedex.ProjectSchematic:Schematic";

        private const string Key = "Schematic";

        /// <summary>The add-ins' handlers of their cells, by container type.</summary>
        public static Dictionary<string, ComponentHandler> Handlers { get; } = new Dictionary<string, ComponentHandler>();

        public static DataObjectContainer GetObjects(Project project)
        {
            var container = project.GetContainersByType(ContainerType).FirstOrDefault();
            if (container == null)
            {
                container = project.CreateContainer(ContainerType, "Schematic");
                project.SetContainerObject(container, Key, new DataObjectContainer(project, container));
            }
            return (DataObjectContainer)project.GetContainerObject(container, Key);
        }

        /// <summary>Adds a system with one component a container type, e.g. ("Setup", "...:Setup").</summary>
        public static SchematicSystem CreateSystem(Project project, string displayText, string templateName, string imageName, params (string Name, string ContainerType)[] components)
        {
            DataObjectContainer objects = GetObjects(project);
            var template = objects.GetDataObjectsByType<SystemTemplate>().FirstOrDefault(t => t.DisplayText == templateName)
                ?? objects.Add(new SystemTemplate { DisplayText = templateName, ImageName = imageName });
            string directory = UniqueDirectoryName(project, displayText);
            var system = objects.Add(new SchematicSystem { DisplayText = displayText, UniqueSystemDir = directory, CreatedFromTemplate = template.GetDataReference() });
            foreach (var component in components)
            {
                var container = project.CreateContainer(component.ContainerType, directory);
                var cell = objects.Add(new SchematicComponent { ComponentName = component.Name, System = system.GetDataReference(), DataContainer = container });
                system.Components.Add(cell.GetDataReference());
            }
            return system;
        }

        public static IEnumerable<SchematicSystem> GetSystems(Project project)
        {
            return GetObjects(project).GetDataObjectsByType<SchematicSystem>();
        }

        public static IEnumerable<SchematicComponent> GetComponents(Project project)
        {
            return GetObjects(project).GetDataObjectsByType<SchematicComponent>();
        }

        public static SchematicComponent GetComponent(Project project, DataContainerReference container)
        {
            return GetComponents(project).FirstOrDefault(component => component.DataContainer == container);
        }

        /// <summary>The folder on disk that holds the files of a system's containers.</summary>
        public static string GetSystemDirectory(Project project, DataContainerReference container)
        {
            return Path.Combine(project.FileManager.ProjectDirectory, container.Name);
        }

        private static string UniqueDirectoryName(Project project, string displayText)
        {
            string stem = new string(displayText.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
            stem = stem.Length > 4 ? stem.Substring(0, 4) : stem;
            string name = stem;
            for (int i = 1; GetSystems(project).Any(system => system.UniqueSystemDir == name); i++)
            {
                name = stem + "-" + i;
            }
            return name;
        }
    }
}
