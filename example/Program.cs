// The host's part: a console shell that loads the add-in as the host does and lets a user drive it by typed commands.
namespace Example
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Melmedex.Addins.Infrastructure.Events;
    using Melmedex.Addins.Infrastructure.StaticHelpers;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses;
    using Melmedex.Core.Addins;
    using Melmedex.Core.Commands;
    using Melmedex.Core.Commands.Standard;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.Core.Events;
    using Melmedex.MultiphysicsCoupling.Core;
    using Melmedex.MultiphysicsCoupling.GUI;
    using Melmedex.ProjectSchematic;
    using Melmedex.ProjectSchematic.View;
    using Melmedex.UI;
    using Melmedex.UI.ContextMenuManager;
    using Melmedex.UI.Interfaces;
    using Melmedex.UI.Toolkit;
    using Melmedex.UI.Views;
    using Melmedex.UI.Workspaces;
    using Melviren.SceneGraphChart.View;

    /// <summary>
    /// Main sets up one project, one coupling system and one workspace, loads the add-in, and then
    /// runs each typed line through Run until standard input ends. The static fields are set once
    /// in Main before the first command and are read by Run and every helper. Each command runs
    /// inside project.BeginChanges, and errors are printed instead of ending the loop.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// This is both the view factory key and the layout name of the Project tab. After each
        /// command the shell compares the current tab's AssociatedLayout with it to choose between
        /// the schematic and the Data view.
        /// </summary>
        private const string ProjectLayout = "ProjectSchematic";

        private static Project project;

        private static Workspace workspace;

        private static SchematicSystem couplingSystem;

        public static int Main(string[] args)
        {
            // The "N" format writes the GUID as 32 hex digits without dashes, so each run gets its
            // own project folder. The folder is deleted once input ends.
            string directory = Path.Combine(Path.GetTempPath(), "coupling-" + Guid.NewGuid().ToString("N"));
            project = new Project("Project", directory);
            // The project is opened before the coupling system is created, so commands that later
            // use CurrentContext.AsCommandContext act on this project.
            CurrentContext.Open(project);
            // Run looks up this system's "Setup" component on every command, and
            // UpdateDesignPoints looks up its "Solution" component.
            couplingSystem = CouplingSystems.Create(project, "System Coupling");

            // The factories are registered before the workspace is created and before any view is
            // requested by these names below.
            Workspace.RegisterViewFactory("Data", name => new DataView(name));
            Workspace.RegisterViewFactory("Property", name => new PropertyView(name));
            Workspace.RegisterViewFactory("TabContext", name => new TabContextView(name));
            Workspace.RegisterViewFactory(ProjectLayout, name => new ProjectSchematicView(name));
            workspace = new Workspace("ASim");
            Workspace.Current = workspace;
            UIManager.Instance.AllWorkspaces.Add(workspace);
            var tabs = (TabContextView)workspace.GetView("TabContext", true);
            var schematic = (ProjectSchematicView)workspace.GetView(ProjectLayout, true);
            // The schematic is laid out once here, and the participant command lays it out again
            // after each addition.
            schematic.Layout();
            // The Project tab is tied to the schematic layout, which the view switch after each
            // command relies on.
            workspace.CurrentTab = tabs.AddTab(new TabContext(ProjectLayout, schematic) { Title = "Project" });
            workspace.ActiveView = schematic;
            workspace.StatusShown += message => Console.WriteLine("status: " + message);
            ErrorHelper.Published += (type, message) => Console.WriteLine(type + ": " + message);
            DialogAnswers.Shown += text => Console.WriteLine("dialog: " + text);

            // The add-in is loaded through both entry points before WorkspaceCreated is raised, so
            // anything it sets up while loading is in place when that event arrives.
            var addin = new Melmedex.MultiphysicsCoupling.GUI.Addin();
            addin.Load(new AddinLoadContext());
            ((IDefineGui)addin).Load(new GuiDefineContext());
            UIManager.Instance.EventManager.Raise(new Event("UI", "WorkspaceCreated", "UI").With("Workspace", workspace));

            string line;
            // Input is read until its end. After trimming, blank lines and lines starting with '#'
            // are skipped, and every other line is echoed with "> " before it runs.
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                // The tab is taken before the try, so the finally block can tell whether the
                // command switched tabs even when the command threw.
                var tabBefore = workspace.CurrentTab;
                try
                {
                    // The change scope is disposed after Run returns or throws. A false result
                    // only prints the line as unknown.
                    using (project.BeginChanges())
                    if (!Run(line))
                    {
                        Console.WriteLine("unknown command: " + line);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions raised through reflection, as with MethodInfo.Invoke, arrive
                    // wrapped in TargetInvocationException. One level is unwrapped to print the
                    // inner message, and deeper nesting stays as it is.
                    Exception shown = e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    Console.WriteLine("error: " + shown.Message);
                    // With SHELL_TRACE set to exactly "1", the full exception text with its stack
                    // trace follows the message.
                    if (Environment.GetEnvironmentVariable("SHELL_TRACE") == "1")
                    {
                        Console.WriteLine(shown);
                    }
                }
                finally
                {
                    // When a command changed tabs, the active view follows: a tab whose layout is
                    // "ProjectSchematic" gets the schematic view, and any other tab gets the Data
                    // view. Without this, later commands would read workspace.ActiveView of the
                    // old tab.
                    if (workspace.CurrentTab != tabBefore)
                    {
                        workspace.ActiveView = workspace.CurrentTab.AssociatedLayout == ProjectLayout ? workspace.GetView(ProjectLayout) : workspace.GetView("Data");
                    }
                }
            }
            // This is reached only at end of input, and the exit code is 0 whatever the commands
            // did.
            if (Directory.Exists(directory))
            {
                Directory.Delete(directory, true);
            }
            return 0;
        }

        /// <summary>
        /// The first space-separated word picks the command; it always exists because Main skips
        /// blank lines. Positional commands read later words by index, for example "region A B
        /// surface" gives "A", "B" and "surface". The other commands take the trimmed rest of the
        /// line, so names with spaces work. A missing positional word throws
        /// IndexOutOfRangeException, which Main prints. The method returns false only for an
        /// unknown command word.
        /// </summary>
        private static bool Run(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(words[0].Length).Trim();
            // Setup is resolved again on every command, before the command word is checked, from
            // the component named "Setup". If none matches, First throws, so every line fails with
            // that error.
            DataContainerReference setup = couplingSystem.Components.Select(project.TryBind<SchematicComponent>).First(c => c.ComponentName == "Setup").DataContainer;
            switch (words[0])
            {
                case "participant":
                    CouplingSystems.AddParticipant(project, setup, words[1], words[2]);
                    ((ProjectSchematicView)workspace.GetView(ProjectLayout)).Layout();
                    return true;
                case "region":
                    // The fourth word is parsed into TopologyType ignoring case, so "surface",
                    // "Face" and "1" all give Surface, because Face is an alias of Surface.
                    CouplingSystems.AddRegion(project, setup, words[1], words[2], (TopologyType)Enum.Parse(typeof(TopologyType), words[3], true));
                    return true;
                case "variable":
                    // The fifth word is parsed into InputOutput ignoring case, so "i" or "input"
                    // give input and "O" or "output" give output.
                    CouplingSystems.AddVariable(project, setup, words[1], words[2], words[3], (InputOutput)Enum.Parse(typeof(InputOutput), words[4], true), words[5]);
                    return true;
                case "tab":
                    var tabs = (TabContextView)workspace.GetView("TabContext");
                    // Tabs are matched by their Title, compared exactly, but are activated by
                    // their Name. An unknown title throws ArgumentException, which Main prints.
                    var tab = tabs.Tabs.FirstOrDefault(t => t.Title == rest) ?? throw new ArgumentException("There is no tab " + rest + ".");
                    tabs.ActivateTab(tab.Name);
                    return true;
                case "view":
                    // A null lookup throws, so ActiveView is never set to null here.
                    workspace.ActiveView = workspace.GetView(rest) ?? throw new ArgumentException("There is no view " + rest + ".");
                    return true;
                case "select":
                    // Paths are split on ';' and trimmed, so "select System Coupling/Setup; System
                    // Coupling" selects two rows at once.
                    Select(rest.Split(';').Select(path => path.Trim()).ToList());
                    return true;
                case "show":
                    // The ?? binds only to the named lookup, so an empty argument shows the active
                    // view and only an unknown name throws.
                    Show(rest.Length == 0 ? workspace.ActiveView : workspace.GetView(rest) ?? throw new ArgumentException("There is no view " + rest + "."));
                    return true;
                case "menu":
                    // With no argument the active view's context menu is printed; otherwise the
                    // main menu named by the rest is printed, for example "menu View".
                    Print(rest.Length == 0 ? UIManager.Instance.ContextMenuManager.ShowContextMenu(workspace, workspace.ActiveView)
                        : UIManager.Instance.ContextMenuManager.ShowMenu(workspace, workspace.ActiveView, rest), 0);
                    return true;
                case "toolbar":
                    Print(UIManager.Instance.ContextMenuManager.ShowToolbar(workspace, workspace.ActiveView), 0);
                    return true;
                case "click":
                    Click(rest.Split('/'));
                    return true;
                case "set":
                    // Only the first '=' splits the line, so "set Name = a=b" sets "Name" to
                    // "a=b". A line without '=' gives -1 here, and Substring throws
                    // ArgumentOutOfRangeException.
                    int equals = rest.IndexOf('=');
                    SetCell(rest.Substring(0, equals).Trim(), rest.Substring(equals + 1).Trim());
                    return true;
                case "key":
                    PressDelete();
                    return true;
                case "answer":
                    // Answers are only queued here, so they must be given before the command that
                    // raises the dialog.
                    DialogAnswers.Pending.Enqueue(rest);
                    return true;
                case "rename-system":
                    // The whole rest of the line, spaces included, becomes the coupling system's
                    // DisplayText.
                    SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, couplingSystem.GetDataReference(), "DisplayText", rest);
                    return true;
                case "update-design-points":
                    // Only "begin" is tested, so any other second word runs the end phase.
                    UpdateDesignPoints(words[1]);
                    return true;
                case "close":
                    // The event is raised while the workspace is still in AllWorkspaces, and the
                    // workspace is removed only afterwards. The shell keeps reading lines after
                    // this and still holds the workspace.
                    UIManager.Instance.EventManager.Raise(new Event("UI", "WorkspaceAboutToClose", "UI").With("Workspace", workspace));
                    UIManager.Instance.AllWorkspaces.Remove(workspace);
                    return true;
            }
            return false;
        }

        /// <summary>The rows of a view by their text path: "System Coupling/Setup/Data Transfers", or a schematic "System Coupling/Setup".</summary>
        private static Dictionary<string, object> Paths(View view)
        {
            // The schematic branch uses the indexer, so a later entry with the same text replaces
            // an earlier one. The table branch uses TryAdd, so of two rows with one path the upper
            // row wins. Any other view gives an empty dictionary, in which every lookup fails.
            var paths = new Dictionary<string, object>();
            if (view is ProjectSchematicView)
            {
                foreach (var system in Schematic.GetSystems(project))
                {
                    paths[system.DisplayText] = system.GetDataReference();
                    foreach (var component in system.Components.Select(project.TryBind<SchematicComponent>))
                    {
                        paths[system.DisplayText + "/" + component.ComponentName] = component.DataContainer;
                    }
                }
            }
            else if (view is TableView table)
            {
                for (int i = 0; i < table.GridView.Rows.Count; i++)
                {
                    paths.TryAdd(table.PathOf(i), table.Nodes[i]);
                }
            }
            return paths;
        }

        private static object Find(View view, string path)
        {
            // The whole path table is rebuilt on each call, once per path in Select, so it
            // reflects the view at that moment.
            return Paths(view).TryGetValue(path, out object found) ? found : throw new ArgumentException("There is no row " + path + " in " + view.Name + ".");
        }

        /// <summary>Selects rows; a schematic cell is selected as its container and its component.</summary>
        private static void Select(List<string> paths)
        {
            View view = workspace.ActiveView;
            var found = paths.Select(path => Find(view, path)).ToList();
            if (view is TableView table)
            {
                table.Select(found.Cast<TreeNodeInfo>());
                return;
            }
            // A system path stays a single reference, so "System Coupling" selects only the
            // system, while "System Coupling/Setup" yields two objects.
            view.Select(found.SelectMany(tag => tag is DataContainerReference container ? new object[] { container, Schematic.GetComponent(project, container) } : new[] { tag }));
        }

        private static void Show(View view)
        {
            Console.WriteLine("[" + view.Name + "] " + view.TabText);
            switch (view)
            {
                case ProjectSchematicView schematic:
                    foreach (var cell in schematic.Cells())
                    {
                        // Cells whose value is not a container print without a state. Container
                        // cells append their component's State in parentheses.
                        var container = cell.Value as DataContainerReference;
                        string state = container == null ? string.Empty : " (" + Schematic.GetComponent(project, container).State + ")";
                        Console.WriteLine("  " + cell.Key + state);
                    }
                    break;
                case TabContextView tabs:
                    foreach (var tab in tabs.Tabs)
                    {
                        Console.WriteLine("  " + (tab == workspace.CurrentTab ? "* " : "  ") + tab.Title);
                    }
                    break;
                case SceneGraphView scene:
                    // A missing binding and a missing chart both print "(no chart)".
                    var chart = scene.Bind?.Chart;
                    if (chart == null)
                    {
                        Console.WriteLine("  (no chart)");
                        break;
                    }
                    Console.WriteLine("  chart: " + chart.Label + "; x: " + chart.XAxis.Label + " (" + chart.XAxis.Scale + "); y: " + chart.YAxis.Label + " (" + chart.YAxis.Scale + ")");
                    foreach (var series in chart.Series)
                    {
                        // Values use "G4" with the invariant culture, so 0.123456 prints as 0.1235
                        // and 12345.6 as 1.235E+04, with a '.' separator on any machine.
                        Console.WriteLine("  series " + series.Label + ": " + string.Join(" ", series.Points.Select(p => "(" + p.Key + ", " + p.Value.ToString("G4", System.Globalization.CultureInfo.InvariantCulture) + ")")));
                    }
                    break;
                case TableView table:
                    var model = table.Model;
                    if (model == null)
                    {
                        Console.WriteLine("  (empty)");
                        break;
                    }
                    if (!string.IsNullOrEmpty(model.Label))
                    {
                        Console.WriteLine("  label: " + model.Label);
                    }
                    if (table.ColumnHeaders.Any(header => header.Length > 0))
                    {
                        Console.WriteLine("  columns: " + string.Join(" | ", table.ColumnHeaders));
                    }
                    for (int i = 0; i < table.GridView.Rows.Count; i++)
                    {
                        var row = table.GridView.Rows[i];
                        // Indentation is two spaces plus two per depth, so depth 2 gives six
                        // spaces. This Select overload passes each cell's column index to Cell.
                        string text = new string(' ', 2 + 2 * row.Depth) + string.Join(" | ", row.Cells.Select(Cell));
                        if (!string.IsNullOrEmpty(row.StateImage))
                        {
                            text += " [" + row.StateImage + "]";
                        }
                        if (row.FontStrikeOut)
                        {
                            text += " (struck out)";
                        }
                        if (!string.IsNullOrEmpty(row.ToolTipText))
                        {
                            text += " {" + row.ToolTipText.Replace("\n", "; ") + "}";
                        }
                        var selectedTags = table.SelectedTags;
                        // A row gets " *" when its node's Tag is among the view's selected tags.
                        if (selectedTags.Contains(table.Nodes[i].Tag))
                        {
                            text += " *";
                        }
                        Console.WriteLine(text);
                    }
                    break;
                default:
                    if (view.Control is RichTextBox log)
                    {
                        // Empty text prints "(no log)". Otherwise a final newline is added only
                        // when it is missing, so the next output starts on its own line.
                        Console.Write(log.Text.Length == 0 ? "  (no log)\n" : log.Text.EndsWith("\n") ? log.Text : log.Text + "\n");
                    }
                    break;
            }
        }

        /// <summary>A cell's text, its option list and its colour where it is not a plain white cell.</summary>
        private static string Cell(GridViewCell cell, int index)
        {
            string text = cell.Text ?? string.Empty;
            // Options are listed in angle brackets, so text "Yes" with options A and B gives "Yes
            // <A, B>".
            if (cell.Options != null && cell.Options.Length > 0)
            {
                text += " <" + string.Join(", ", cell.Options) + ">";
            }
            // The first column is never marked editable, whatever its ReadOnly flag.
            if (!cell.ReadOnly && index > 0)
            {
                text += " (editable)";
            }
            // Colours are compared by their text. A cell in the read-write, read-only or group
            // colour, or in "#000000", prints no colour, and any other back colour is appended.
            if (cell.BackColor.ToString() != TableView.ReadWriteCellColor.ToString() && cell.BackColor.ToString() != TableView.ReadOnlyCellColor.ToString() && cell.BackColor.ToString() != TableView.GroupColor.ToString() && cell.BackColor.ToString() != "#000000")
            {
                text += " (colour " + cell.BackColor + ")";
            }
            return text;
        }

        private static void Print(List<MenuItem> items, int depth)
        {
            foreach (var item in items)
            {
                Console.WriteLine(new string(' ', 2 + 2 * depth) + item.Text + (item.Enabled ? string.Empty : " (disabled)") + (item.Checked ? " (checked)" : string.Empty));
                // Each level adds two spaces, so an item one submenu deep is indented four spaces.
                Print(item.Children, depth + 1);
            }
        }

        /// <summary>Runs the item of the context menu, the toolbar, or a main menu ("View/...").</summary>
        private static void Click(string[] path)
        {
            // Three menus are searched in this order: the context menu, the toolbar, and a made-up
            // "View" root holding the View main menu, so "View/..." paths resolve through the
            // third. All three are rebuilt on each click for the current active view.
            var menus = new List<List<MenuItem>>
            {
                UIManager.Instance.ContextMenuManager.ShowContextMenu(workspace, workspace.ActiveView),
                UIManager.Instance.ContextMenuManager.ShowToolbar(workspace, workspace.ActiveView),
                new List<MenuItem> { new MenuItem { Text = "View" } },
            };
            menus[2][0].Children.AddRange(UIManager.Instance.ContextMenuManager.ShowMenu(workspace, workspace.ActiveView, "View"));
            foreach (var menu in menus)
            {
                MenuItem item = null;
                var level = menu;
                foreach (string name in path)
                {
                    // A missing segment ends the walk through this menu with item null, and the
                    // next menu is tried.
                    item = level.FirstOrDefault(candidate => candidate.Text == name.Trim());
                    if (item == null)
                    {
                        break;
                    }
                    level = item.Children;
                }
                // Only an item with an Operation counts, so a path ending on a submenu without one
                // falls through to the next menu. The first match wins, and a disabled match
                // throws instead of trying the remaining menus.
                if (item?.Operation != null)
                {
                    if (!item.Enabled)
                    {
                        throw new InvalidOperationException(string.Join("/", path) + " is disabled.");
                    }
                    item.Operation.Invoke(new GuiOperationContext(workspace, workspace.ActiveView));
                    return;
                }
            }
            throw new ArgumentException("There is no item " + string.Join("/", path) + ".");
        }

        /// <summary>Edits a row: its name in the Data view, its value in the Property view.</summary>
        private static void SetCell(string path, string value)
        {
            // The cast throws unless the active view is a TableView. Every table other than the
            // Data view edits column 1, and the view is refreshed whether or not the cell changed.
            var view = (TableView)workspace.ActiveView;
            var node = (TreeNodeInfo)Find(view, path);
            if (!view.Model.SetCellData(node, view.Name == "Data" ? 0 : 1, value))
            {
                Console.WriteLine("not changed");
            }
            view.Refresh();
        }

        private static void PressDelete()
        {
            var view = (TableView)workspace.ActiveView;
            // A missing model and a model that declines the Delete key both print "nothing to
            // delete", and the view is refreshed either way.
            if (view.Model == null || !view.Model.OnCellDeleted(view, new TableCellsKeyEventArgs(Keys.Delete)))
            {
                Console.WriteLine("nothing to delete");
            }
            view.Refresh();
        }

        /// <summary>"begin" starts an update of all design points; "end" runs it and finishes.</summary>
        private static void UpdateDesignPoints(string phase)
        {
            if (phase == "begin")
            {
                // "begin" only stores a new ActionId and raises Begin for all design points;
                // nothing is updated yet.
                designPointUpdate = new ActionId();
                DesignPointEventSource.GetEventSource().RaiseUpdate(new UpdateEventArgs(designPointUpdate, ActionState.Begin, true));
                return;
            }
            // The end phase updates "Solution" and waits before raising Finish with the same
            // ActionId. An end without a prior begin raises Finish with a null ActionId.
            var solution = couplingSystem.Components.First(component => project.TryBind<SchematicComponent>(component).ComponentName == "Solution");
            Melmedex.ProjectSchematic.Commands.UpdateComponentCommand.InvokeAsync(CurrentContext.AsCommandContext, new ProgressMonitor(), solution).WaitForSuspendOrComplete();
            DesignPointEventSource.GetEventSource().RaiseUpdate(new UpdateEventArgs(designPointUpdate, ActionState.Finish, true));
            designPointUpdate = null;
        }

        /// <summary>
        /// This field carries the ActionId from the begin command to the end command, which arrive
        /// as separate input lines.
        /// </summary>
        private static ActionId designPointUpdate;
    }
}
