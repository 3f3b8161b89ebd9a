// Stand-in for the host application's project: its data containers and the objects they hold.
namespace Melmedex.Core.DataModel.ProjectSystem
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using Melmedex.Core.DataModel.DataObjects;

    /// <summary>Names one component's data container; Type is e.g. "Melmedex.MultiphysicsCoupling.Core.Addin:Setup".</summary>
    public class DataContainerReference
    {
        internal DataContainerReference(Project project, string type, string name)
        {
            this.Project = project;
            this.Type = type;
            this.Name = name;
        }

        public string Type { get; }

        /// <summary>The container's directory name in the project, e.g. "SYS".</summary>
        public string Name { get; }

        public bool IsAlive
        {
            get { return this.Project.HasContainer(this); }
        }

        public Project Project { get; }

        /// <summary>The project-level workspace that owns the container.</summary>
        public ProjectWorkspace OwningWorkspace
        {
            get { return new ProjectWorkspace(this.Project); }
        }

        public override string ToString()
        {
            return this.Type + " (" + this.Name + ")";
        }
    }

    /// <summary>What reads of a project's data need.</summary>
    public interface IReadDataModel
    {
        string GetContainerType(DataContainerReference container);
    }

    /// <summary>The project as one workspace of open components.</summary>
    public class ProjectWorkspace
    {
        private readonly Project project;

        public ProjectWorkspace(Project project)
        {
            this.project = project;
        }

        /// <summary>The containers of the project's components.</summary>
        public IEnumerable<DataContainerReference> GetOpenComponents()
        {
            return this.project.GetContainers().ToList();
        }
    }

    public class ProjectFileManager
    {
        public ProjectFileManager(string projectName, string projectDirectory)
        {
            this.ProjectName = projectName;
            this.ProjectDirectory = projectDirectory;
        }

        public string ProjectName { get; }

        /// <summary>The project's folder on disk; each system's files live in a folder of their own below it.</summary>
        public string ProjectDirectory { get; }

        /// <summary>An add-in's folder of a system, e.g. "project/SYS/SC".</summary>
        public string GetActiveAddinDirectoryPath(string systemDirectory, string addinDirectory)
        {
            return System.IO.Path.Combine(this.ProjectDirectory, systemDirectory, addinDirectory);
        }
    }

    /// <summary>The open project: containers and the objects they hold under keys, all in memory.</summary>
    public class Project : IReadDataModel
    {
        private readonly List<DataContainerReference> containers = new List<DataContainerReference>();

        private readonly Dictionary<DataContainerReference, Dictionary<string, object>> containerObjects =
            new Dictionary<DataContainerReference, Dictionary<string, object>>();

        public Project(string projectName, string projectDirectory)
        {
            this.FileManager = new ProjectFileManager(projectName, projectDirectory);
        }

        public ProjectFileManager FileManager { get; }

        private readonly List<Action> pendingEvents = new List<Action>();

        private int changeDepth;

        /// <summary>Tells the host that objects were created, deleted or changed ("EntitiesCreated", "EntitiesDeleted", "EntityModified").</summary>
        public void RaiseDataEvent(string name, IReadOnlyList<DataReference> references, IList<string> properties = null)
        {
            Action raise = () => Melmedex.UI.UIManager.Instance.DataChanged(name, references, properties);
            if (this.changeDepth > 0)
            {
                this.pendingEvents.Add(raise);
                return;
            }
            raise();
        }

        /// <summary>One user action: its data events are told when it ends, on its finished data.</summary>
        public IDisposable BeginChanges()
        {
            this.changeDepth++;
            return new Changes(this);
        }

        private sealed class Changes : IDisposable
        {
            private Project project;

            public Changes(Project project)
            {
                this.project = project;
            }

            public void Dispose()
            {
                if (this.project == null || --this.project.changeDepth > 0)
                {
                    this.project = null;
                    return;
                }
                var events = this.project.pendingEvents.ToList();
                this.project.pendingEvents.Clear();
                this.project = null;
                foreach (var raise in events)
                {
                    raise();
                }
            }
        }

        public DataContainerReference CreateContainer(string type, string name)
        {
            var container = new DataContainerReference(this, type, name);
            this.containers.Add(container);
            this.containerObjects.Add(container, new Dictionary<string, object>());
            return container;
        }

        public bool HasContainer(DataContainerReference container)
        {
            return this.containers.Contains(container);
        }

        public ReadOnlyCollection<DataContainerReference> GetContainers()
        {
            return this.containers.AsReadOnly();
        }

        public IEnumerable<DataContainerReference> GetContainersByType(string type)
        {
            return this.containers.Where(container => container.Type == type).ToList();
        }

        public string GetContainerType(DataContainerReference container)
        {
            return container.Type;
        }

        public object GetContainerObject(DataContainerReference container, string key)
        {
            if (container != null && this.containerObjects.TryGetValue(container, out var objects) && objects.TryGetValue(key, out object value))
            {
                return value;
            }
            return null;
        }

        /// <summary>The data object sets that a container holds, under whatever key.</summary>
        public IEnumerable<DataObjectContainer> GetDataObjectContainers(DataContainerReference container)
        {
            if (container == null || !this.containerObjects.TryGetValue(container, out var objects))
            {
                return Enumerable.Empty<DataObjectContainer>();
            }
            return objects.Values.OfType<DataObjectContainer>().ToList();
        }

        public void SetContainerObject(DataContainerReference container, string key, object value)
        {
            this.containerObjects[container][key] = value;
        }

        public string GetUniqueSystemDirectoryName(DataContainerReference container)
        {
            return container.Name;
        }

        public T TryBind<T>(DataReference reference)
            where T : class
        {
            return reference != null && reference.IsAlive ? reference.Target as T : null;
        }

        public T Bind<T>(DataReference reference)
            where T : class
        {
            return this.TryBind<T>(reference) ?? throw new InvalidOperationException("The reference " + reference + " does not bind to " + typeof(T).Name + ".");
        }

        /// <summary>Reads a property of the referenced object by name.</summary>
        public object GetProperty(DataReference reference, string name)
        {
            object target = this.Bind<object>(reference);
            PropertyInfo property = target.GetType().GetProperty(name) ?? throw new ArgumentException("No property " + name + " on " + reference.Type + ".");
            return property.GetValue(target);
        }
    }
}
