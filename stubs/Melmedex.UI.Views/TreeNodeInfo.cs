// Stand-in for the host application's tree-table row description.
namespace Melmedex.UI.Views
{
    using Melmedex.Utilities;

    public class TreeNodeInfo
    {
        public TreeNodeInfo(object parent, string icon)
        {
            this.Parent = parent;
            this.Icon = icon;
        }

        public object Parent { get; }

        public string Icon { get; }

        public object Tag { get; set; }

        public string DisplayText { get; set; }

        public bool ReadOnly { get; set; }

        public Color BackColor { get; set; }

        public string StateImage { get; set; }

        public string ToolTipText { get; set; }
    }
}
