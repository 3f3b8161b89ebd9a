using System.Collections.Generic;
using Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI;
using Melmedex.MultiphysicsCoupling.GUI.Models;
using Melmedex.Core.Locale;
using Melmedex.UI;
using Melmedex.UI.Attributes;
using Melmedex.UI.Interfaces;
using Melmedex.UI.Toolkit;
using Melmedex.Utilities;

namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    /// <summary>
    /// Shares the Delete shortcut with the other delete operations; each enables only when every
    /// selected item has its own data type, so at most one is enabled at a time.
    /// </summary>
    [GuiOperation("Delete", ImageName = "Delete16x16", ShortcutKeys = Keys.Delete, IsNestableOperation = true)]
    [ContextMenuEntry(Priority = 31.6f)]
    [Visibility(ToolbarRibbon = true, Menu = true, TreeContext = true)]
    public class DeleteConvergenceChart : IGuiOperation, IGuiOperationContainer
    {
        public void Invoke(GuiOperationContext context)
        {
            Utils.PerformDeleteSelectionsOperation(context.View.GetSelection<SCTagInfo>());
        }
        public void GuiItemCallBack(GuiInformationContext context)
        {
            context.Visible = context.Enabled = false;
            UISelection<SCTagInfo> selection = context.View.GetSelection<SCTagInfo>();
            if (selection != null && selection.Items != null)
            {
                var show = true;
                IList<SCTagInfo> items = selection.Items;
                foreach (var item in items)
                {
                    // One item of any other type, or with no data reference, disables the command
                    // for the whole selection.
                    if (item.DataReference == null || item.DataReference.Type != "ConvergenceChart")
                    {
                        show = false;
                        break;
                    }
                }
                // A non-short-circuit & is used here, so items.Count is read even when show is
                // false.
                context.Visible = context.Enabled = (show & items.Count != 0);
                // mono runtime does not have its own chart widget
                // but use winforms charts
                // winforms charts can only be embedded into child-most windows
                // but mono runtime does not have child window, it only has apponentallyapp
                // so there is no proper parent for winforms charts to get embedded into
                // therefore to avoid showing empty windows that cannot be really functional due to the previous limitation under mono
                // we disable deletion of chart functionality, so the window that can be opened from tree can be fuctional without layout issues
                // charts can be still dragged from tree to any location to view without the need to use the charts preferences window
                if (Melmedex.Utilities.ApplicationConfiguration.DefaultConfiguration.IsRuntimeMono && context.Visible && context.Enabled)
                {
                    // Under Mono the command can be shown but disabled, depending on whether
                    // charts are shown for the first item's container.
                    context.Enabled = Melmedex.MultiphysicsCoupling.Core.Addin.ShowCharts(Melmedex.Utilities.ListOperations.TryFirst<SCTagInfo>(selection.Items).DataReference.Container);
                }
                // Deletion is blocked while a design point is updating.
                if (context.Enabled && Addin.IsDesignPointUpdating)
                {
                    context.Enabled = false;
                }
            }
        }
    }
}
