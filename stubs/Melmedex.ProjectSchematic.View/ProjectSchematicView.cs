// Stand-in for the host application's project schematic view: the systems in columns, and the cells a user selects.
namespace Melmedex.ProjectSchematic.View
{
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.Core.Commands;
    using Melmedex.UI;

    public class ProjectSchematicView : Melmedex.UI.Views.View
    {
        public ProjectSchematicView(string viewName)
            : base(viewName)
        {
        }

        /// <summary>Places the project's systems in columns A, B, C... in the order they were made.</summary>
        public void Layout()
        {
            var project = CurrentContext.AsQueryContext.Project;
            int column = 0;
            this.CoordinateMap.Clear();
            foreach (var system in Schematic.GetSystems(project))
            {
                this.CoordinateMap[system.GetDataReference()] = new List<Coordinate> { new Coordinate(column++, 0) };
            }
            UIManager.Instance.EventManager.Raise(new Events.ViewCoordinateMapChangedEvent(this));
        }

        /// <summary>The cells of each system, one row a cell: "A1 System Coupling", "A2 Setup"...</summary>
        public IEnumerable<KeyValuePair<string, object>> Cells()
        {
            var project = CurrentContext.AsQueryContext.Project;
            foreach (var system in Schematic.GetSystems(project))
            {
                var coordinates = this.CoordinateMap[system.GetDataReference()];
                string column = coordinates == null || coordinates.Count == 0 ? "?" : IDManager.GetAlphabeticLabelFromCoordinate(coordinates[0]);
                yield return new KeyValuePair<string, object>(column + "1 " + system.DisplayText, system.GetDataReference());
                int row = 2;
                foreach (var component in system.Components.Select(project.TryBind<SchematicComponent>))
                {
                    yield return new KeyValuePair<string, object>(column + (row++) + " " + component.ComponentName, component.DataContainer);
                }
            }
        }
    }
}
