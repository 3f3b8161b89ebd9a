// Stand-in for the host application's table models: a model of rows that table views show, a tree model, and the adapter between them.
namespace Melmedex.UI.Views
{
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.UI.Toolkit;

    public enum ViewModelEvent
    {
        UPDATE,
    }

    public enum GridViewAutoSizeMode
    {
        None,
        Fill,
        eFill,
        eNoAutoSize,
    }

    public enum ClipboardOption
    {
        None,
        Copy,
        Paste,
    }

    public class DragEventArgs : System.EventArgs
    {
    }

    public class TreeModelClipboardOperationArgs : System.EventArgs
    {
        public ClipboardOption AllowedOperation { get; set; }
    }

    public class TableCellsKeyEventArgs : System.EventArgs
    {
        public TableCellsKeyEventArgs(Keys key)
        {
            this.Key = key;
        }

        public Keys Key { get; }
    }

    public class TableViewUIState
    {
        public Point SelectedCell { get; set; }

        public List<GridViewAutoSizeMode> ColumnAutoSizeMode { get; } = new List<GridViewAutoSizeMode>();

        public void SetFocusedCell(int x, int y, object node, string text)
        {
            this.SelectedCell = new Point(x, y);
        }
    }

    public class TreeViewUIState
    {
        private readonly HashSet<string> collapsed = new HashSet<string>();

        public enum NodeCollapsedState
        {
            Expanded,
            Collapsed,
        }

        public void SetNodeCollapsedState(TreeNodeInfo node, NodeCollapsedState state, bool recursive)
        {
            if (state == NodeCollapsedState.Collapsed)
            {
                this.collapsed.Add(node.DisplayText);
            }
            else
            {
                this.collapsed.Remove(node.DisplayText);
            }
        }

        public bool IsCollapsed(TreeNodeInfo node)
        {
            return this.collapsed.Contains(node.DisplayText);
        }
    }

    /// <summary>Rows for table views: each view it is hooked to is built again when it notifies them.</summary>
    public abstract class TableModel
    {
        private readonly List<View> views = new List<View>();

        public virtual string Label { get; set; }

        public virtual List<string> ColumnLabels
        {
            get { return new List<string>(); }
        }

        public virtual TableCellInfo TreeColumnTitle
        {
            get { return null; }
        }

        public virtual List<Image> ColumnImages
        {
            get { return new List<Image>(); }
        }

        public object UIState { get; private set; } = new TableViewUIState();

        public void NotifyObservers(ViewModelEvent modelEvent)
        {
            foreach (View view in this.views.ToList())
            {
                view.Refresh();
            }
        }

        public abstract IEnumerable<TreeNodeInfo> GetRootNodes();

        public abstract IEnumerable<TreeNodeInfo> GetChildNodes(TreeNodeInfo node);

        public virtual bool IsCollapsed(TreeNodeInfo node)
        {
            return false;
        }

        public virtual bool SetCellData(TreeNodeInfo node, int index, string value)
        {
            return false;
        }

        public virtual bool OnCellDeleted(TableView view, TableCellsKeyEventArgs args)
        {
            return false;
        }

        public virtual void OnDeactivated(View view, bool explicitelyDeactivated)
        {
        }

        internal void Hook(View view)
        {
            this.views.Add(view);
            view.Refresh();
            this.AdjustSavedUIState(view, true);
            view.Refresh();
        }

        internal void Unhook(View view)
        {
            this.views.Remove(view);
        }

        protected virtual void AdjustSavedUIState(View view, bool forModelHook)
        {
        }

        protected virtual void SaveForContext(View view, IDictionary<string, object> dict)
        {
        }

        protected virtual void RestoreContext(View view, IDictionary<string, object> dict)
        {
        }
    }

    public abstract class TreeModel
    {
        public virtual List<string> ColumnLabels
        {
            get { return new List<string>(); }
        }

        public TreeViewUIState UIState { get; } = new TreeViewUIState();

        public abstract IEnumerable<TreeNodeInfo> GetRoots(object treeContext);

        public abstract IEnumerable<TreeNodeInfo> GetChildren(TreeNodeInfo parent);

        public virtual void OnDragDrop(DragEventArgs args, View view, TreeNodeInfo nodeAtMouse)
        {
        }

        public virtual bool OnDragEnter(DragEventArgs args, View view, TreeNodeInfo nodeAtMouse)
        {
            return false;
        }

        public virtual void OnDragMove(DragEventArgs args, View view, TreeNodeInfo nodeAtMouse)
        {
        }

        public virtual void GetCopyOption(TreeModelClipboardOperationArgs args)
        {
        }

        public virtual void GetPasteOption(TreeModelClipboardOperationArgs args)
        {
        }

        internal void AdjustUIStateFor(View view, bool forModelHook)
        {
            this.AdjustUIState(view, forModelHook);
        }

        protected virtual void AdjustUIState(View view, bool forModelHook)
        {
        }

        protected virtual void SaveForContext(View view, IDictionary<string, object> dict)
        {
        }

        protected virtual void RestoreContext(View view, IDictionary<string, object> dict)
        {
        }
    }

    /// <summary>Shows a tree model in a table: the roots come from the tree context.</summary>
    public class TreeTableAdapter : TableModel
    {
        public TreeModel TreeModel { get; set; }

        public object TreeContext { get; set; }

        public override List<string> ColumnLabels
        {
            get { return this.TreeModel.ColumnLabels; }
        }

        public override IEnumerable<TreeNodeInfo> GetRootNodes()
        {
            return this.TreeModel.GetRoots(this.TreeContext);
        }

        public override IEnumerable<TreeNodeInfo> GetChildNodes(TreeNodeInfo node)
        {
            return this.TreeModel.GetChildren(node);
        }

        public override bool IsCollapsed(TreeNodeInfo node)
        {
            return this.TreeModel.UIState.IsCollapsed(node);
        }

        protected override void AdjustSavedUIState(View view, bool forModelHook)
        {
            this.TreeModel.AdjustUIStateFor(view, forModelHook);
        }
    }

    /// <summary>A table model that is its own tree: GetChildren(null) gives the top rows.</summary>
    public abstract class TreeTableModel : TableModel
    {
        public abstract IEnumerable<TreeNodeInfo> GetChildren(TreeNodeInfo parent);

        public override IEnumerable<TreeNodeInfo> GetRootNodes()
        {
            return this.GetChildren(null);
        }

        public override IEnumerable<TreeNodeInfo> GetChildNodes(TreeNodeInfo node)
        {
            return this.GetChildren(node);
        }
    }
}
