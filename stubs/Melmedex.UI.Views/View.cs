// Stand-in for the host application's view: a named pane of a workspace that hosts a control or shows a table model.
namespace Melmedex.UI.Views
{
    using System.Collections.Generic;
    using Melmedex.Core.DataModel;
    using Melmedex.UI.Toolkit;
    using Melmedex.UI.Workspaces;

    public enum ViewCategory
    {
        SolutionInformation,
        BackgroundTabView,
    }

    public class CoordinateMap : Dictionary<DataReference, List<Coordinate>>
    {
        /// <summary>The system's coordinates; null for a system the view does not show.</summary>
        public new List<Coordinate> this[DataReference system]
        {
            get { return this.TryGetValue(system, out var coordinates) ? coordinates : null; }
            set { base[system] = value; }
        }
    }

    public class View
    {
        private string tabText;

        private TableModel model;

        public View(string viewName)
        {
            this.Name = viewName;
            this.tabText = viewName;
        }

        public string Name { get; }

        public Control Control { get; set; }

        /// <summary>Where the view shows each system: the schematic's coordinates of a system reference.</summary>
        public CoordinateMap CoordinateMap { get; } = new CoordinateMap();

        public Workspace Workspace { get; set; }

        /// <summary>Whether the view is shown in its workpage.</summary>
        public bool Visible { get; set; } = true;

        /// <summary>Whether the view must be drawn again.</summary>
        public bool Dirty { get; set; }

        public virtual string ViewMenuText
        {
            get { return this.Name; }
        }

        public virtual string TabText
        {
            get { return this.tabText; }
            set { this.tabText = value; }
        }

        /// <summary>The model the view shows; setting it builds the view from the model.</summary>
        public TableModel Model
        {
            get { return this.model; }
            set
            {
                if (this.model != null)
                {
                    this.model.Unhook(this);
                }
                this.model = value;
                if (value != null)
                {
                    value.Hook(this);
                }
            }
        }

        /// <summary>The user selects these objects; the selection event is raised.</summary>
        public void Select(IEnumerable<object> tags)
        {
            this.SelectedTags.Clear();
            this.SelectedTags.AddRange(tags);
            UIManager.Instance.EventManager.Raise(new UISelectionEvent(this));
        }

        /// <summary>The tags of the selected rows.</summary>
        public List<object> SelectedTags { get; } = new List<object>();

        public UISelection<T> GetSelection<T>()
            where T : class
        {
            var items = new List<T>();
            foreach (object tag in this.SelectedTags)
            {
                if (tag is T item)
                {
                    items.Add(item);
                }
            }
            return new UISelection<T>(items);
        }

        /// <summary>The selected item when exactly one row is selected, else null.</summary>
        public T GetSingleUISelection<T>()
            where T : class
        {
            var selection = this.GetSelection<T>();
            return selection.Items.Count == 1 ? selection.Items[0] : null;
        }

        /// <summary>Builds what the view shows from its model again.</summary>
        public virtual void Refresh()
        {
        }

        /// <summary>The shell keeps no layout between sessions.</summary>
        protected virtual void SaveForContext(IDictionary<string, object> data)
        {
        }

        protected virtual void RestoreContext(IDictionary<string, object> data)
        {
        }
    }
}
