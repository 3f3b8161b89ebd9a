// Stand-in for the host application's events: a topic, a name, a source and named data.
namespace Melmedex.Core.Events
{
    using System.Collections.Generic;
    using Melmedex.Core.DataModel;

    public interface IEvent
    {
        string Topic { get; }

        string Name { get; }

        string Source { get; }

        object GetData(string key);
    }

    public interface IEventObserver
    {
        void Receive(IEvent eventInformation);
    }

    public interface IEventFilter
    {
        bool IsMatch(IEvent eventInformation);
    }

    public class Event : IEvent
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();

        public Event(string topic, string name, string source)
        {
            this.Topic = topic;
            this.Name = name;
            this.Source = source;
        }

        public string Topic { get; }

        public string Name { get; }

        public string Source { get; }

        public object GetData(string key)
        {
            return this.data.TryGetValue(key, out object value) ? value : null;
        }

        public Event With(string key, object value)
        {
            this.data[key] = value;
            return this;
        }
    }

    /// <summary>Topic "Data": objects were created, deleted or changed.</summary>
    public class StandardDataEvent : Event
    {
        private readonly DataReferenceSet entities;

        public StandardDataEvent(string name, IEnumerable<DataReference> entities)
            : base("Data", name, "Project")
        {
            this.entities = new DataReferenceSet(entities);
        }

        public IDataReferenceSet GetDataEntities()
        {
            return this.entities;
        }
    }
}
