// Stand-in for the host application's UI manager: the main window, the workspaces, events and context menus.
namespace Melmedex.UI
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Melmedex.Addins.Infrastructure.Events;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.Events;
    using Melmedex.UI.ContextMenuManager;
    using Melmedex.UI.Toolkit;
    using Melmedex.UI.Workspaces;

    public class MainWindow
    {
        public Window Window { get; } = new Window();
    }

    public class UIManager
    {
        public static UIManager Instance { get; } = new UIManager();

        /// <summary>The shell is a user at a screen, not a batch run.</summary>
        public static bool IsRunningInteractively
        {
            get { return true; }
        }

        public MainWindow MainWindow { get; } = new MainWindow();

        public List<Workspace> AllWorkspaces { get; } = new List<Workspace>();

        public EventManager EventManager { get; } = new EventManager();

        public ContextMenus ContextMenuManager { get; } = new ContextMenus();

        /// <summary>The shell has one thread, the UI's.</summary>
        public static void AssertIsUIThread(string message)
        {
        }

        /// <summary>Raises the data event and the framework's EntityModified, then builds the table views again.</summary>
        public void DataChanged(string name, IReadOnlyList<DataReference> references, IList<string> properties)
        {
            this.EventManager.Raise(new StandardDataEvent(name, references));
            if (name == "EntityModified")
            {
                foreach (var reference in references)
                {
                    FrameworkEvents.Instance.RaiseEntityModified(new Event("Data", name, "Project").With("Entity", reference)
                        .With("Properties", new ReadOnlyCollection<string>(properties ?? new List<string>())));
                }
            }
            foreach (var view in this.AllWorkspaces.SelectMany(workspace => workspace.Views).Where(view => view.Model != null))
            {
                view.Refresh();
            }
        }

        public Workspace GetActiveWorkspace()
        {
            return Workspace.Current;
        }
    }
}
