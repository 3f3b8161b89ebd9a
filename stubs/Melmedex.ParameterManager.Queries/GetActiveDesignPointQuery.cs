// Stand-in for the host's parameter manager: the project's design point being worked on.
namespace Melmedex.ParameterManager.Queries
{
    using System.Linq;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.DataObjects;
    using Melmedex.ProjectSchematic;

    public class DesignPoint : DataObject
    {
        public string DisplayText { get; set; }
    }

    public static class GetActiveDesignPointQuery
    {
        /// <summary>The project has one design point, "DP 0", made with the first ask.</summary>
        public static DataReference InvokeAndWait()
        {
            var objects = Schematic.GetObjects(CurrentContext.AsQueryContext.Project);
            var designPoint = objects.GetDataObjectsByType<DesignPoint>().FirstOrDefault() ?? objects.Add(new DesignPoint { DisplayText = "DP 0" });
            return designPoint.GetDataReference();
        }
    }
}
