// Stand-in for the host application's UI manager: the main window and the workspaces.
namespace Melmedex.UI
{
    using System.Collections.Generic;
    using Melmedex.UI.Toolkit;
    using Melmedex.UI.Workspaces;

    public class MainWindow
    {
        public Window Window { get; } = new Window();
    }

    public class UIManager
    {
        public static UIManager Instance { get; } = new UIManager();

        public MainWindow MainWindow { get; } = new MainWindow();

        public List<Workspace> AllWorkspaces { get; } = new List<Workspace>();

        public Workspace GetActiveWorkspace()
        {
            return Workspace.Current;
        }
    }
}
