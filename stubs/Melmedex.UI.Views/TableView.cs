// Stand-in for the host application's table view.
namespace Melmedex.UI.Views
{
    using Melmedex.Utilities;

    public class TableView : View
    {
        public static readonly Color ReadOnlyCellColor = new Color(240, 240, 240);

        public static readonly Color ReadWriteCellColor = new Color(255, 255, 255);

        public static readonly Color GroupColor = new Color(220, 220, 220);

        public static readonly Color UnderdefinedColor = new Color(255, 255, 160);

        public static readonly Color OutOfDateColor = new Color(255, 200, 200);

        public TableView(string viewName)
            : base(viewName)
        {
        }
    }
}
