// Stand-in for the host application's data object and the container that holds a component's objects.
namespace Melmedex.Core.DataModel.DataObjects
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Melmedex.Core.DataModel.ProjectSystem;

    public class DataObject
    {
        private static int lastId;

        private DataReference reference;

        /// <summary>The entity type name that references carry; by default the class name.</summary>
        public virtual string TypeName
        {
            get { return this.GetType().Name; }
        }

        public string Name { get; set; }

        /// <summary>The container holding the object; null once it is removed.</summary>
        public DataObjectContainer Container { get; internal set; }

        internal int Id { get; } = System.Threading.Interlocked.Increment(ref lastId);

        /// <summary>The object's reference; throws once the object is deleted.</summary>
        public DataReference GetDataReference()
        {
            if (this.Container == null)
            {
                throw new System.InvalidOperationException("The object has been deleted.");
            }
            if (this.reference == null)
            {
                this.reference = new DataReference(this, this.TypeName, this.Container.ContainerReference);
            }
            return this.reference;
        }
    }

    /// <summary>The data objects of one container, in the order they were added.</summary>
    public class DataObjectContainer
    {
        private readonly List<DataObject> objects = new List<DataObject>();

        public DataObjectContainer(Project project, DataContainerReference containerReference)
        {
            this.Project = project;
            this.ContainerReference = containerReference;
        }

        public Project Project { get; }

        public DataContainerReference ContainerReference { get; }

        public ReadOnlyCollection<T> GetDataObjectsByType<T>()
            where T : DataObject
        {
            return this.objects.OfType<T>().ToList().AsReadOnly();
        }

        public IEnumerable<DataObject> GetDataObjects()
        {
            return this.objects.ToList();
        }

        public T Add<T>(T dataObject)
            where T : DataObject
        {
            dataObject.Container = this;
            this.objects.Add(dataObject);
            this.Project.RaiseDataEvent("EntitiesCreated", new[] { dataObject.GetDataReference() });
            return dataObject;
        }

        public void Remove(DataObject dataObject)
        {
            if (this.objects.Remove(dataObject))
            {
                var reference = dataObject.GetDataReference();
                dataObject.Container = null;
                this.Project.RaiseDataEvent("EntitiesDeleted", new[] { reference });
            }
        }
    }
}
