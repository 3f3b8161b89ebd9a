/*
 * Rename context-menu operation for table cells. It is shown and enabled when a data-backed tag is
 * selected and the table view has exactly one selected text cell that is not read-only. Invoke
 * starts in-place editing of that cell.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    using Melmedex.Core.Locale;
    using Melmedex.UI;
    using Melmedex.UI.Attributes;
    using Melmedex.UI.Interfaces;
    using Melmedex.UI.Toolkit;
    using Melmedex.UI.Views;

    [GuiOperation("Rename", ImageName="rename", IsNestableOperation=true), ContextMenuEntry(Priority=28.7f), Visibility(AttributeOptions.DisqualifyOnNonDesignDocument | AttributeOptions.DisqualifyIfEditIsDisallowed | AttributeOptions.DisqualifyOnReadOnlyProject)]
    public class RenameOperation : IGuiOperation, IGuiOperationContainer
    {
        public void GuiItemCallBack(GuiInformationContext context)
        {
            context.Visible = context.Enabled = false;
            SCTagInfo selectedTag = context.View.GetSingleUISelection<SCTagInfo>();
            if ((selectedTag != null) && (selectedTag.DataReference != null))
            {
                // A view that is not a TableView, or a grid with zero or several selected cells,
                // leaves the entry hidden.
                if ((context.View is TableView view) && (view.GridView.SelectedCells.Count == 1))
                {
                    if (view.GridView.SelectedCells[0] is GridViewTextCell textCell)
                    {
                        context.Visible = context.Enabled = !textCell.ReadOnly;
                    }
                }
                // While a design-point update is running, the entry stays visible but is disabled.
                if (context.Enabled && Addin.IsDesignPointUpdating)
                {
                    context.Enabled = false;
                }
            }
        }

        public void Invoke(GuiOperationContext context)
        {
            // Invoke checks the grid selection again but not the tag or the read-only flag; all it
            // does is open the cell editor.
            if ((context.View is TableView view) && (view.GridView.SelectedCells.Count == 1))
            {
                if (view.GridView.SelectedCells[0] is GridViewTextCell textCell)
                {
                    textCell.BeginEdit(false);
                }
            }
        }
    }
}
