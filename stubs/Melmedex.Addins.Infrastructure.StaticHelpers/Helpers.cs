// Stand-in for the host infrastructure's static helpers: reads of the project's data by type, reference and name.
namespace Melmedex.Addins.Infrastructure.StaticHelpers
{
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.DataObjects;
    using Melmedex.Core.DataModel.ProjectSystem;

    public static class ProjectSchematicHelper
    {
        /// <summary>References to the objects of one type held in a container, in the order they were added.</summary>
        public static IEnumerable<DataReference> GetDataReferencesByType(IQueryContext context, DataContainerReference container, string type)
        {
            return context.Project.GetDataObjectContainers(container)
                .SelectMany(objects => objects.GetDataObjects())
                .Select(dataObject => dataObject.GetDataReference())
                .Where(reference => reference.Type == type)
                .ToList();
        }
    }

    public static class QueryHelper
    {
        public static T GetDataObjectFromReference<T>(IQueryContext context, DataReference reference)
            where T : DataObject
        {
            return context.Project.TryBind<T>(reference);
        }

        public static DataReference GetDataReferenceFromContainer(IQueryContext context, DataContainerReference container, string type)
        {
            return ProjectSchematicHelper.GetDataReferencesByType(context, container, type).FirstOrDefault();
        }
    }

    public static class DataModelHelper
    {
        public static T GetProperty<T>(IQueryContext context, DataReference reference, string name)
        {
            return (T)context.Project.GetProperty(reference, name);
        }
    }
}
