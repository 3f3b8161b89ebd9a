// Stand-in for the host application's reference to one data object.
namespace Melmedex.Core.DataModel
{
    using System.Collections.Generic;
    using Melmedex.Core.DataModel.DataObjects;
    using Melmedex.Core.DataModel.ProjectSystem;

    /// <summary>One reference an object: two references to one object are the same instance.</summary>
    public class DataReference
    {
        internal DataReference(DataObject target, string type, DataContainerReference container)
        {
            this.Target = target;
            this.Type = type;
            this.Container = container;
        }

        /// <summary>The entity type name, e.g. "DataTransfer".</summary>
        public string Type { get; }

        public DataContainerReference Container { get; }

        public Project Project
        {
            get { return this.Container.Project; }
        }

        /// <summary>The object's name, which identifies it among its kind, e.g. a variable's name.</summary>
        public string Name
        {
            get { return this.Target.Name; }
        }

        public bool IsAlive
        {
            get { return this.Target.Container != null && this.Container.IsAlive; }
        }

        internal DataObject Target { get; }

        public override string ToString()
        {
            return this.Type + ":" + this.Target.Id;
        }
    }

    public interface IDataReferenceSet : IEnumerable<DataReference>
    {
    }

    public class DataReferenceSet : List<DataReference>, IDataReferenceSet
    {
        public DataReferenceSet()
        {
        }

        public DataReferenceSet(IEnumerable<DataReference> references)
            : base(references)
        {
        }
    }
}
