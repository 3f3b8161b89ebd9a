// Stand-in for the host application's workspace: its views by name, custom data and current tab.
namespace Melmedex.UI.Workspaces
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.UI.Views;

    public class Workspace
    {
        /// <summary>How a view of a given name is made when a workspace is first asked for it.</summary>
        private static readonly Dictionary<string, Func<string, View>> ViewFactories = new Dictionary<string, Func<string, View>>();

        private readonly Dictionary<string, View> views = new Dictionary<string, View>();

        private readonly Dictionary<Type, object> customData = new Dictionary<Type, object>();

        public Workspace(string name)
        {
            this.Name = name;
        }

        /// <summary>The workspace the user works in.</summary>
        public static Workspace Current { get; set; }

        public string Name { get; }

        public TabContext CurrentTab { get; set; }

        public View ActiveView { get; set; }

        public IEnumerable<View> Views
        {
            get { return this.views.Values.ToList(); }
        }

        public static void RegisterViewFactory(string viewName, Func<string, View> factory)
        {
            ViewFactories[viewName] = factory;
        }

        public static T GetCurrentCustomData<T>(string key)
            where T : class
        {
            return Current?.GetCustomData<T>(key);
        }

        public static void AttachCustomDataToCurrentWorkspace<T>(T value)
        {
            Current.AttachCustomData(value);
        }

        public static void RemoveCustomDataFromCurrentWorkspace<T>()
        {
            Current?.RemoveCustomData<T>();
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

        public void RemoveView(string viewName)
        {
            this.views.Remove(viewName);
        }

        /// <summary>One custom data a type; the key is not used to tell them apart.</summary>
        public T GetCustomData<T>(string key)
            where T : class
        {
            return this.customData.TryGetValue(typeof(T), out object value) ? (T)value : null;
        }

        public void AttachCustomData<T>(T value)
        {
            this.customData[typeof(T)] = value;
        }

        public void RemoveCustomData<T>()
        {
            this.customData.Remove(typeof(T));
        }
    }

    /// <summary>A tab of the workspace: its layout (workpage) and the object it was opened for.</summary>
    public class TabContext
    {
        public TabContext(string associatedLayout, object source)
        {
            this.AssociatedLayout = associatedLayout;
            this.Source = source;
        }

        public string AssociatedLayout { get; }

        public object Source { get; set; }

        public string Title { get; set; }
    }
}
