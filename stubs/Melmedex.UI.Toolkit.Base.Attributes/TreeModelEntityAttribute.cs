// Stand-in for the host application's attribute naming the entity types a tree-table model shows.
namespace Melmedex.UI.Toolkit.Base.Attributes
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TreeModelEntityAttribute : Attribute
    {
        public TreeModelEntityAttribute(string entityType, bool showProperties)
        {
            this.EntityType = entityType;
            this.ShowProperties = showProperties;
        }

        public string EntityType { get; }

        public bool ShowProperties { get; }
    }
}
