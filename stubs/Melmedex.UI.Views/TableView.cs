// Stand-in for the host application's table view: builds its grid's rows and cells from its table model.
namespace Melmedex.UI.Views
{
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.Core.DataSpecs;
    using Melmedex.UI.Toolkit;
    using Melmedex.UI.Widgets;
    using Melmedex.Utilities;

    /// <summary>The Data view: the table that shows an add-in's tree.</summary>
    public class DataView : TableView
    {
        public DataView(string viewName)
            : base(viewName)
        {
        }
    }

    /// <summary>The Property view: the table that shows the selection's properties.</summary>
    public class PropertyView : TableView
    {
        public PropertyView(string viewName)
            : base(viewName)
        {
        }
    }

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

        public GridView GridView { get; } = new GridView();

        /// <summary>The column headers: the tree column's title, then the model's column labels.</summary>
        public List<string> ColumnHeaders { get; } = new List<string>();

        /// <summary>The rows' nodes, in the order of the grid's rows.</summary>
        public List<TreeNodeInfo> Nodes { get; } = new List<TreeNodeInfo>();

        public TableModel TableModel
        {
            get { return this.Model; }
            set { this.Model = value; }
        }

        public void UnhookViewModel(TableModel model)
        {
            if (this.Model == model)
            {
                this.Model = null;
                this.Refresh();
            }
        }

        public override void Refresh()
        {
            var selectedPaths = new HashSet<string>(Enumerable.Range(0, this.Nodes.Count).Where(i => this.SelectedTags.Contains(this.Nodes[i].Tag)).Select(this.PathOf));
            this.GridView.SelectedCells.Clear();
            this.GridView.Rows.Clear();
            this.Nodes.Clear();
            this.ColumnHeaders.Clear();
            if (this.Model == null)
            {
                return;
            }
            this.ColumnHeaders.Add(this.Model.TreeColumnTitle?.Value as string ?? string.Empty);
            this.ColumnHeaders.AddRange(this.Model.ColumnLabels);
            string group = null;
            GridViewGroup rowsOfGroup = null;
            foreach (TreeNodeInfo root in this.Model.GetRootNodes().ToList())
            {
                string rootGroup = (root.Spec as DataReferenceSpec)?.Group;
                if (rootGroup != null && rootGroup != group)
                {
                    var header = new TreeNodeInfo(null, null) { DisplayText = rootGroup, ReadOnly = true, BackColor = GroupColor };
                    this.GridView.Rows.Add(new GridViewRow { Depth = 0 });
                    this.GridView.Rows[this.GridView.Rows.Count - 1].Cells.Add(new GridViewCell { Text = rootGroup, BackColor = GroupColor, Tag = new WidgetBase(null), ReadOnly = true });
                    this.Nodes.Add(header);
                    rowsOfGroup = new GridViewGroup(this.GridView.Rows[this.GridView.Rows.Count - 1], true);
                }
                group = rootGroup;
                this.AddRow(root, rootGroup == null ? 0 : 1, rootGroup == null ? null : rowsOfGroup);
            }
            if (selectedPaths.Count > 0)
            {
                var rows = Enumerable.Range(0, this.Nodes.Count).Where(i => selectedPaths.Contains(this.PathOf(i))).ToList();
                this.SelectedTags.Clear();
                this.SelectedTags.AddRange(rows.Select(i => this.Nodes[i].Tag));
                this.GridView.SelectedCells.AddRange(rows.Select(i => this.GridView.Rows[i].Cells[0]));
            }
        }

        /// <summary>The row's text path from the top, e.g. "System Coupling/Setup": how a selection is kept when the rows are built again.</summary>
        public string PathOf(int row)
        {
            var parts = new List<string>();
            int depth = this.GridView.Rows[row].Depth + 1;
            for (int i = row; i >= 0 && depth > 0; i--)
            {
                if (this.GridView.Rows[i].Depth < depth)
                {
                    depth = this.GridView.Rows[i].Depth;
                    parts.Insert(0, this.GridView.Rows[i].Cells[0].Text);
                }
            }
            return string.Join("/", parts);
        }

        /// <summary>The user selects the rows of these nodes.</summary>
        public void Select(IEnumerable<TreeNodeInfo> nodes)
        {
            var chosen = nodes.ToList();
            this.SelectedTags.Clear();
            this.SelectedTags.AddRange(chosen.Select(node => node.Tag));
            this.GridView.SelectedCells.Clear();
            this.GridView.SelectedCells.AddRange(chosen.Select(node => this.GridView.Rows[this.Nodes.IndexOf(node)].Cells[0]));
            UIManager.Instance.EventManager.Raise(new UISelectionEvent(this));
        }

        private void AddRow(TreeNodeInfo node, int depth, GridViewGroup group)
        {
            int index = this.GridView.Rows.Count;
            var row = new GridViewRow { Depth = depth, StateImage = node.StateImage, ToolTipText = node.ToolTipText, FontStrikeOut = node.FontStrikeOut };
            row.AssociatedGroups.MemberOf = group;
            row.Cells.Add(new GridViewTextCell(text => this.Model.SetCellData(node, 0, text)) { Text = node.DisplayText, BackColor = node.BackColor, Tag = new WidgetBase(node.Tag), StartRowIndex = index, ReadOnly = node.ReadOnly });
            foreach (TableCellInfo cell in node.Cells ?? new List<TableCellInfo>())
            {
                row.Cells.Add(new GridViewCell { Text = System.Convert.ToString(cell.Value, System.Globalization.CultureInfo.InvariantCulture), BackColor = cell.BackColor, Tag = new WidgetBase(cell.Tag), StartRowIndex = index, ReadOnly = cell.ReadOnly, Options = (cell.Spec as OptionSpec)?.OptionLabels });
            }
            this.GridView.Rows.Add(row);
            this.Nodes.Add(node);
            var children = this.Model.GetChildNodes(node).ToList();
            if (children.Count > 0)
            {
                var childGroup = new GridViewGroup(row, !this.Model.IsCollapsed(node));
                foreach (TreeNodeInfo child in children)
                {
                    this.AddRow(child, depth + 1, childGroup);
                }
            }
        }
    }
}
