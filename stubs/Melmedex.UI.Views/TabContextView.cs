// Stand-in for the host application's tab strip of a workspace.
namespace Melmedex.UI.Views
{
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.UI.Toolkit;
    using Melmedex.UI.Workspaces;

    public class TabContextView : View
    {
        private readonly List<TabContext> tabs = new List<TabContext>();

        public TabContextView(string viewName)
            : base(viewName)
        {
        }

        public IEnumerable<TabContext> Tabs
        {
            get { return this.tabs.ToList(); }
        }

        public TabContext AddTab(TabContext tab)
        {
            tab.Name = tab.Name ?? "Tab" + (this.tabs.Count + 1);
            tab.Title = tab.Title ?? tab.AssociatedLayout;
            tab.Workspace = this.Workspace;
            this.tabs.Add(tab);
            return tab;
        }

        /// <summary>Makes the tab current: the layout changes, then the tab context does.</summary>
        public void ActivateTab(string name)
        {
            var tab = this.tabs.First(t => t.Name == name);
            var prior = this.Workspace.CurrentTab;
            if (prior == tab)
            {
                return;
            }
            this.Workspace.CurrentTab = tab;
            UIManager.Instance.EventManager.Raise(new ActiveLayoutChangedEvent(this.Workspace, tab.AssociatedLayout));
            UIManager.Instance.EventManager.Raise(new ActiveTabContextChangedEvent(this, prior, tab));
        }

        public void UpdateTab(TabContext tab, string title, string toolTip, Image image)
        {
            tab.Title = title;
            tab.Image = image;
        }
    }
}
