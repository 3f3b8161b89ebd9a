// Stand-in for the host application's grid: rows of cells, grouped under their parent rows.
namespace Melmedex.UI.Toolkit
{
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.Utilities;

    public struct Point
    {
        public Point(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }

        public int X { get; }

        public int Y { get; }
    }

    public struct Size
    {
        public Size(int width, int height)
        {
            this.Width = width;
            this.Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }

    public class GridViewCell
    {
        public string Text { get; set; }

        public Color BackColor { get; set; }

        /// <summary>The widget shown in the cell; it carries the row's tag.</summary>
        public object Tag { get; set; }

        public int StartRowIndex { get; set; }

        public bool ReadOnly { get; set; }

        /// <summary>The labels of the values the cell offers, if it offers a list.</summary>
        public string[] Options { get; set; }
    }

    /// <summary>A cell of text the user can edit in place.</summary>
    public class GridViewTextCell : GridViewCell
    {
        private readonly System.Action<string> commit;

        public GridViewTextCell(System.Action<string> commit)
        {
            this.commit = commit;
        }

        /// <summary>The user types the new text: the next queued answer; none queued leaves the cell as it was.</summary>
        public void BeginEdit(bool selectAll)
        {
            string text = DialogAnswers.Next("Edit: " + this.Text);
            if (text != null && !this.ReadOnly)
            {
                this.commit(text);
            }
        }
    }

    /// <summary>The rows shown under one parent row; they are visible while it is expanded.</summary>
    public class GridViewGroup
    {
        public GridViewGroup(GridViewRow parent, bool isExpanded)
        {
            this.Parent = parent;
            this.IsExpanded = isExpanded;
        }

        public GridViewRow Parent { get; }

        public bool IsExpanded { get; set; }
    }

    public class GridViewRowGroups
    {
        /// <summary>The group the row is a member of; null for a top row.</summary>
        public GridViewGroup MemberOf { get; set; }
    }

    public class GridViewRow
    {
        public List<GridViewCell> Cells { get; } = new List<GridViewCell>();

        public GridViewRowGroups AssociatedGroups { get; } = new GridViewRowGroups();

        public int Depth { get; set; }

        public string StateImage { get; set; }

        public string ToolTipText { get; set; }

        public bool FontStrikeOut { get; set; }
    }

    public class GridView
    {
        public List<GridViewRow> Rows { get; } = new List<GridViewRow>();

        /// <summary>The cells the user selected: the first cell of each selected row.</summary>
        public List<GridViewCell> SelectedCells { get; } = new List<GridViewCell>();

        public IEnumerable<GridViewCell> Cells
        {
            get { return this.Rows.SelectMany(row => row.Cells).ToList(); }
        }
    }
}
