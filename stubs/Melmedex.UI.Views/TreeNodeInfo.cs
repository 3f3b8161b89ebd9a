// Stand-in for the host application's table cell and tree-table row descriptions.
namespace Melmedex.UI.Views
{
    using System.Collections.Generic;
    using Melmedex.Utilities;

    public class TableCellInfo
    {
        public TableCellInfo(object value, bool readOnly)
        {
            this.Value = value;
            this.ReadOnly = readOnly;
        }

        public TableCellInfo(object spec, object value)
            : this(spec, value, false)
        {
        }

        public TableCellInfo(object spec, object value, bool readOnly)
        {
            this.Spec = spec;
            this.Value = value;
            this.ReadOnly = readOnly;
        }

        /// <summary>What the cell holds: text, a number, a flag.</summary>
        public object Value { get; set; }

        /// <summary>What may be typed in the cell, e.g. an option list.</summary>
        public object Spec { get; set; }

        public bool ReadOnly { get; set; }

        public object Tag { get; set; }

        public Color BackColor { get; set; }

        public string ToolTipText { get; set; }

        public bool CanEditDuringBusy { get; set; }
    }

    public enum Alignment
    {
        eCenterLeft,
        eCenterRight,
    }

    public class TreeNodeInfo : TableCellInfo
    {
        /// <summary>A row that carries the tag and shows the icon.</summary>
        public TreeNodeInfo(object tag, string icon)
            : base(string.Empty, false)
        {
            this.Tag = tag;
            this.Icon = icon;
        }

        public string Icon { get; }

        public string DisplayText
        {
            get { return this.Value as string; }
            set { this.Value = value; }
        }

        public string StateImage { get; set; }

        public bool FontStrikeOut { get; set; }

        public bool IsExpanded { get; set; }

        public Alignment TextAlignment { get; set; }

        /// <summary>The cells to the right of the tree column.</summary>
        public List<TableCellInfo> Cells { get; set; } = new List<TableCellInfo>();
    }
}
