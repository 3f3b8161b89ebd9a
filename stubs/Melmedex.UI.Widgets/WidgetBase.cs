// Stand-in for the host application's widget that a grid cell shows; it carries the row's tag.
namespace Melmedex.UI.Widgets
{
    public class WidgetBase
    {
        public WidgetBase(object tag)
        {
            this.Tag = tag;
        }

        public object Tag { get; }
    }
}
