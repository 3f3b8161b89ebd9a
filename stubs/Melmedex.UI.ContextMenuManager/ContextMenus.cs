// Stand-in for the host application's menus: context menu, toolbar and main menu entries of the registered GUI operations, and dynamic entries.
namespace Melmedex.UI.ContextMenuManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Melmedex.Addins.Infrastructure.Events;
    using Melmedex.UI.Attributes;
    using Melmedex.UI.Interfaces;
    using Melmedex.UI.Toolkit;
    using Melmedex.UI.Views;
    using Melmedex.UI.Workspaces;

    public enum MenuEntityType
    {
        MenuItem,
        MenuWithItemUpdateAction,
    }

    public class GuiOperationDisplayInfo
    {
        public IGuiOperation GuiOperation { get; set; }

        public string Name { get; set; }
    }

    /// <summary>One entry of a menu: an operation to run, or a submenu.</summary>
    public class MenuItem
    {
        public string Text { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Checked { get; set; }

        public float Priority { get; set; }

        public IGuiOperation Operation { get; set; }

        public List<MenuItem> Children { get; } = new List<MenuItem>();
    }

    public class ContextMenus
    {
        private readonly List<Type> operationTypes = new List<Type>();

        private readonly Dictionary<Type, object> operations = new Dictionary<Type, object>();

        private List<MenuItem> dynamicRoot = new List<MenuItem>();

        /// <summary>Registers the [GuiOperation] classes of an add-in's assembly.</summary>
        public void RegisterOperations(Assembly assembly)
        {
            this.operationTypes.AddRange(assembly.GetTypes().Where(type => !type.IsAbstract && type.GetCustomAttribute<GuiOperationAttribute>() != null
                && typeof(IGuiOperation).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null));
        }

        /// <summary>The context menu for the view's selection: registered entries that say they are visible, then the dynamic ones.</summary>
        public List<MenuItem> ShowContextMenu(Workspace workspace, View view)
        {
            var items = this.Collect<ContextMenuEntryAttribute>(workspace, view, (attribute, tabSource) => true, attribute => attribute.Priority);
            this.dynamicRoot = items;
            FrameworkEvents.Instance.UIEvents.RaiseContextMenuShown(new UIContextMenuManagerEvent(view));
            this.dynamicRoot = new List<MenuItem>();
            return Sort(items);
        }

        /// <summary>The toolbar of the current tab: buttons that apply to its source.</summary>
        public List<MenuItem> ShowToolbar(Workspace workspace, View view)
        {
            string tabSourceType = (workspace.CurrentTab?.Source as Melmedex.Core.DataModel.ProjectSystem.DataContainerReference)?.Type;
            return Sort(this.Collect<ToolbarButtonAttribute>(workspace, view, (type, source) =>
            {
                var applicable = type.GetCustomAttribute<ApplicableViewAttribute>(false);
                return applicable == null || applicable.TabSourceType == tabSourceType;
            }, attribute => attribute.Priority));
        }

        /// <summary>The entries of a main menu, e.g. "View".</summary>
        public List<MenuItem> ShowMenu(Workspace workspace, View view, string menu)
        {
            return Sort(this.Collect<MenuEntryAttribute>(workspace, view, (type, source) => type.GetCustomAttribute<MenuEntryAttribute>(false).Menu == menu, attribute => attribute.Priority));
        }

        public void AddDynamicEntity(MenuEntityType type, string text, bool isChecked, string imageName, ImageLibrary images, float priority,
            IEnumerable<string> location, IGuiOperation operation, bool beginGroup, bool sorted)
        {
            this.AddDynamicEntity(type, text, isChecked, imageName, images, priority, location, operation, beginGroup, sorted, string.Empty, true);
        }

        public void AddDynamicEntity(MenuEntityType type, string text, bool isChecked, string imageName, ImageLibrary images, float priority,
            IEnumerable<string> location, IGuiOperation operation, bool beginGroup, bool sorted, string toolTip, bool enabled)
        {
            List<MenuItem> parent = this.Find(location);
            var item = parent.FirstOrDefault(existing => existing.Text == text && existing.Operation == null && type == MenuEntityType.MenuWithItemUpdateAction);
            if (item == null)
            {
                parent.Add(new MenuItem { Text = text, Checked = isChecked, Priority = priority, Operation = operation, Enabled = enabled });
            }
        }

        public void AddDynamicEntities(ImageLibrary images, float priority, List<string> location, List<GuiOperationDisplayInfo> entries, bool sorted)
        {
            foreach (var entry in entries)
            {
                this.AddDynamicEntity(MenuEntityType.MenuItem, entry.Name, false, null, images, priority, location, entry.GuiOperation, false, sorted);
            }
        }

        /// <summary>Before an operation decides, it is shown where its [Visibility] says: tree and data view operations only in table views.</summary>
        private static bool ShownByDefault(Type type, View view)
        {
            var visibility = type.GetCustomAttribute<VisibilityAttribute>(false);
            bool treeOnly = visibility != null && (visibility.TreeContext || (visibility.Options & (AttributeOptions.DataViewSelection | AttributeOptions.AppliesToTreeView)) != 0);
            return !treeOnly || view is TableView;
        }

        private static List<MenuItem> Sort(List<MenuItem> items)
        {
            var sorted = items.OrderBy(item => item.Priority).ToList();
            foreach (var item in sorted)
            {
                var children = Sort(item.Children);
                item.Children.Clear();
                item.Children.AddRange(children);
            }
            return sorted;
        }

        private List<MenuItem> Find(IEnumerable<string> location)
        {
            List<MenuItem> level = this.dynamicRoot;
            foreach (string name in location ?? Enumerable.Empty<string>())
            {
                var item = level.FirstOrDefault(existing => existing.Text == name);
                if (item == null)
                {
                    item = new MenuItem { Text = name };
                    level.Add(item);
                }
                level = item.Children;
            }
            return level;
        }

        private List<MenuItem> Collect<TAttribute>(Workspace workspace, View view, Func<Type, object, bool> applies, Func<TAttribute, float> priority)
            where TAttribute : Attribute
        {
            var items = new List<MenuItem>();
            foreach (Type type in this.operationTypes.Where(type => type.GetCustomAttribute<TAttribute>(false) != null && applies(type, null)))
            {
                if (!this.operations.TryGetValue(type, out object operation))
                {
                    operation = Activator.CreateInstance(type);
                    this.operations[type] = operation;
                }
                var information = new GuiInformationContext(workspace, view) { Text = type.GetCustomAttribute<GuiOperationAttribute>().Text, Visible = ShownByDefault(type, view) };
                (operation as IGuiOperationContainer)?.GuiItemCallBack(information);
                if (information.Visible)
                {
                    items.Add(new MenuItem
                    {
                        Text = information.Text,
                        Enabled = information.Enabled,
                        Checked = information.Checked,
                        Priority = priority(type.GetCustomAttribute<TAttribute>(false)),
                        Operation = (IGuiOperation)operation,
                    });
                }
            }
            return items;
        }
    }
}
