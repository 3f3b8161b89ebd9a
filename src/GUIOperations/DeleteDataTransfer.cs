/*
 * Deletes the selected data transfers through the shared selection-delete helper, and is shown
 * only when every selected tag references a DataTransfer object.
 */
using Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI;
using Melmedex.UI;
using Melmedex.UI.Attributes;
using Melmedex.UI.Interfaces;

namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    /// <summary>
    /// GUI operation for deleting a data transfer 
    /// </summary>
    [GuiOperation("Delete", ImageName = "Delete16x16", ShortcutKeys = UI.Toolkit.Keys.Delete)]
    [ContextMenuEntry(Priority = 31.6f)]
    [Visibility(ToolbarRibbon = true, Menu = true, TreeContext = true)]
    public class DeleteDataTransfer : IGuiOperation, IGuiOperationContainer
    {
        /// <summary>
        /// GUI Operation entry point
        /// </summary>
        /// <param name="context"></param>
        public void Invoke(GuiOperationContext context)
        {
            // Deletes whatever tags the current view has selected; the callback has already
            // limited these to data transfers.
            Utils.PerformDeleteSelectionsOperation(context.View.GetSelection<SCTagInfo>());
        }

        
        /// <summary>
        /// Calculate whether operations should be shown or enabled
        /// </summary>
        /// <param name="context"></param>
        public void GuiItemCallBack(GuiInformationContext context)
        {
            context.Visible = context.Enabled = false;
            var selection = context.View.GetSelection<SCTagInfo>();
            if (selection != null && selection.Items != null)
            {
                var show = true;
                foreach (var item in selection.Items)
                {
                    // A single tag without a data reference, or with any other type, hides the
                    // operation for the whole selection.
                    if (item.DataReference == null || item.DataReference.Type != "DataTransfer")
                    {
                        show = false;
                        break;
                    }
                }
                // The != binds tighter than &, so this reads as show and a non-empty selection; an
                // empty list leaves show true but still hides the operation.
                context.Visible = context.Enabled = (show & selection.Items.Count != 0);
            }
            
        }
    }
}
