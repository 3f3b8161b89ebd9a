// Stand-in for the host application's workspace: its views by name, custom data, tabs and workpages.
namespace Melmedex.UI.Workspaces
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.UI.Toolkit;
    using Melmedex.UI.Views;

    public class FrameWindow
    {
        public Window Window { get; } = new Window();
    }

    public class Workspace
    {
        /// <summary>How a view of a given name is made when a workspace is first asked for it.</summary>
        private static readonly Dictionary<string, Func<string, View>> ViewFactories = new Dictionary<string, Func<string, View>>();

        /// <summary>Workpages (layouts) by name, with the views each shows.</summary>
        private static readonly Dictionary<string, List<string>> Workpages = new Dictionary<string, List<string>>();

        private readonly Dictionary<string, View> views = new Dictionary<string, View>();

        private readonly Dictionary<string, object> customData = new Dictionary<string, object>();

        public Workspace(string name)
        {
            this.Name = name;
        }

        /// <summary>The workspace the user works in.</summary>
        public static Workspace Current { get; set; }

        public string Name { get; }

        public TabContext CurrentTab { get; set; }

        /// <summary>The current tab's layout (workpage).</summary>
        public string Layout
        {
            get { return this.CurrentTab?.AssociatedLayout; }
        }

        public View ActiveView { get; set; }

        public FrameWindow FrameWindow { get; } = new FrameWindow();

        /// <summary>The status bar's messages by their owner's key.</summary>
        public Dictionary<string, string> Status { get; } = new Dictionary<string, string>();

        /// <summary>Raised when a status message is shown.</summary>
        public event Action<string> StatusShown;

        public static void ActivateView(string viewName)
        {
            Current.GetView(viewName, true).Visible = true;
        }

        public static void DeactivateView(string viewName)
        {
            var view = Current.GetView(viewName);
            if (view != null)
            {
                view.Visible = false;
            }
        }

        public void SetStatus(string key, string message, Image image)
        {
            this.Status[key] = message;
            this.StatusShown?.Invoke(message);
        }

        public void ClearStatus(string key)
        {
            this.Status.Remove(key);
        }

        public IEnumerable<View> Views
        {
            get { return this.views.Values.ToList(); }
        }

        public static void RegisterViewFactory(string viewName, Func<string, View> factory)
        {
            ViewFactories[viewName] = factory;
        }

        public static bool WorkpageExists(string name)
        {
            return Workpages.ContainsKey(name);
        }

        public static void CreateWorkpage(string name, List<string> viewNames)
        {
            Workpages[name] = viewNames;
        }

        /// <summary>Shows the workpage for the source in the current workspace: its tab is found or added, and made current.</summary>
        public static void ActivateWorkpage(string name, object source, string owner)
        {
            Workspace workspace = Current;
            foreach (string viewName in Workpages.TryGetValue(name, out var viewNames) ? viewNames : new List<string>())
            {
                workspace.GetView(viewName, true);
            }
            var tabs = (TabContextView)workspace.GetView("TabContext");
            var tab = tabs.Tabs.FirstOrDefault(t => t.AssociatedLayout == name && Equals(t.Source, source))
                ?? tabs.AddTab(new TabContext(name, source) { Owner = owner, Workspace = workspace });
            tabs.ActivateTab(tab.Name);
        }

        public static T GetCurrentCustomData<T>(string key)
        {
            return Current == null ? default(T) : Current.GetCustomData<T>(key);
        }

        public static void AttachCustomDataToCurrentWorkspace<T>(T value)
        {
            Current.AttachCustomData(value);
        }

        public static void AttachCustomDataToCurrentWorkspace<T>(string key, T value)
        {
            Current.AttachCustomData(key, value);
        }

        public static void RemoveCustomDataFromCurrentWorkspace<T>()
        {
            Current?.RemoveCustomData<T>();
        }

        public static void RemoveCustomDataFromCurrentWorkspace(string key)
        {
            Current?.RemoveCustomData(key);
        }

        public View GetView(string viewName)
        {
            return this.GetView(viewName, false);
        }

        /// <summary>The view of that name; with create, a missing view is made if its kind is known.</summary>
        public View GetView(string viewName, bool create)
        {
            if (this.views.TryGetValue(viewName, out View view))
            {
                return view;
            }
            if (create && ViewFactories.TryGetValue(viewName, out var factory))
            {
                return this.AddView(factory(viewName));
            }
            return null;
        }

        public View AddView(View view)
        {
            view.Workspace = this;
            this.views[view.Name] = view;
            return view;
        }

        /// <summary>Makes the registered view of that name for a workpage.</summary>
        public void CreateCustomerView(string workpage, string viewName)
        {
            this.GetView(viewName, true);
        }

        /// <summary>Adds a view the add-in made itself.</summary>
        public void RegisterCustomerView(string category, View view, Point location, Size size, bool visible)
        {
            this.AddView(view);
        }

        public T GetCustomData<T>(string key)
        {
            return this.customData.TryGetValue(Key<T>(key), out object value) ? (T)value : default(T);
        }

        public void AttachCustomData<T>(T value)
        {
            this.customData[Key<T>(string.Empty)] = value;
        }

        public void AttachCustomData<T>(string key, T value)
        {
            this.customData[Key<T>(key)] = value;
        }

        public void RemoveCustomData<T>()
        {
            this.customData.Remove(Key<T>(string.Empty));
        }

        public void RemoveCustomData(string key)
        {
            foreach (string stored in this.customData.Keys.Where(stored => stored.EndsWith("|" + key, StringComparison.Ordinal)).ToList())
            {
                this.customData.Remove(stored);
            }
        }

        private static string Key<T>(string key)
        {
            return typeof(T).FullName + "|" + key;
        }
    }

    /// <summary>A tab of the workspace: its layout (workpage) and the object it was opened for.</summary>
    public class TabContext
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public TabContext(string associatedLayout, object source)
        {
            this.AssociatedLayout = associatedLayout;
            this.Source = source;
        }

        public string Name { get; set; }

        public string AssociatedLayout { get; }

        public object Source { get; set; }

        public string Title { get; set; }

        public Image Image { get; set; }

        public bool ShowCoordinate { get; set; } = true;

        public Workspace Workspace { get; set; }

        public string Owner { get; set; }

        public object this[string property]
        {
            get { return this.properties.TryGetValue(property, out object value) ? value : null; }
            set { this.properties[property] = value; }
        }
    }
}
