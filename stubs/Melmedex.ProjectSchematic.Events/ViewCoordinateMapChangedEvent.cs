// Stand-in for the host application's event that a view's schematic coordinates changed.
namespace Melmedex.ProjectSchematic.Events
{
    using Melmedex.Core.Events;
    using Melmedex.UI.Views;

    public class ViewCoordinateMapChangedEvent : Event
    {
        public ViewCoordinateMapChangedEvent(View view)
            : base("ProjectSchematic", "View Coordinate Map Changed", "ProjectSchematic")
        {
            this.View = view;
        }

        public View View { get; }
    }
}
