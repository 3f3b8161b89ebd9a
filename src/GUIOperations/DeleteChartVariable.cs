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
    /// The Delete shortcut is shared with the other delete operations; this one enables only when
    /// every selected item is a chart variable.
    /// </summary>
    [GuiOperation("Delete", ImageName = "Delete16x16", ShortcutKeys = Keys.Delete, IsNestableOperation = true)]
    [ContextMenuEntry(Priority = 31.6f)]
    [Visibility(ToolbarRibbon = true, Menu = true, TreeContext = true)]
    public class DeleteChartVariable : IGuiOperation, IGuiOperationContainer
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
                    // Any non-chart-variable item or null reference in the selection disables
                    // deletion for the whole selection.
                    if (item.DataReference == null || item.DataReference.Type != "ChartVariable")
                    {
                        show = false;
                        break;
                    }
                }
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
                    // Under Mono, the first selected item's container decides whether chart
                    // deletion stays enabled.
                    context.Enabled = Melmedex.MultiphysicsCoupling.Core.Addin.ShowCharts(ListOperations.TryFirst<SCTagInfo>(selection.Items).DataReference.Container);
                }
                // Deletion is disabled while a design point is updating.
                if (context.Enabled && Addin.IsDesignPointUpdating)
                {
                    context.Enabled = false;
                }
            }
            
        }
    }
}
