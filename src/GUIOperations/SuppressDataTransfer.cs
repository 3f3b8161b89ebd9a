using System;
using Melmedex.UI;
using Melmedex.UI.Interfaces;
using Melmedex.UI.Attributes;
using Melmedex.Core.Commands;
using Melmedex.UI.Views;
using Melmedex.MultiphysicsCoupling.GUI.Models;
using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
using Melmedex.Utilities;
using Melmedex.MultiphysicsCoupling.Core.Commands;

namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{

    /// <summary>
    /// Represents the suppress ToolBarButton.
    /// </summary>
    [GuiOperation(
        "Suppress",
        ImageName = "Suppress16x16")]
    [ContextMenuEntry(Priority = 31.5f)]
    [Visibility(AttributeOptions.DataViewSelection)]
    public class SuppressDataTransfer : IGuiOperation, IGuiOperationContainer
    {

        /// <summary>
        /// Suppress or unsuppress data transfer(s) on invoke.
        /// </summary>
        public void Invoke(GuiOperationContext context)
        {
            // Invoke is reached only after GuiItemCallBack made the operation visible, which
            // requires a non-empty selection of data transfers that all share one suppression
            // state.
            UISelection<SCTagInfo> selection = context.View.GetSelection<SCTagInfo>();
            SCTagInfo first = selection.Items.First();

            // The first item's state decides the direction for the whole selection, so every
            // selected transfer flips together, e.g. two suppressed transfers both become
            // unsuppressed.
            bool dtIsSuppressed = false;
            // The read lock covers only the state read; it is released before SetSuppression runs.
            using (context.CommandContext.ContainerReadLock(first.DataReference.Container))
            {
                DataTransferEntity dataTransfer = context.CommandContext.Project.TryBind<DataTransferEntity>(first.DataReference);
                dtIsSuppressed = dataTransfer.IsSuppressed;
            }

            // Each call waits for completion, so transfers are changed one at a time in selection
            // order.
            foreach (SCTagInfo selectionItem in selection.Items)
            {
                SetSuppression.InvokeAndWait(context.CommandContext, selectionItem.DataReference, !dtIsSuppressed);
            }

            // To update GUI operations
            context.View.Model.NotifyObservers(ViewModelEvent.UPDATE);
        }


        /// <summary>
        /// Enables the ToolBarButton whenever a data transfer is selected.
        /// </summary>
        /// <param name="context">The GuiInformationContext.</param>
        public void GuiItemCallBack(GuiInformationContext context)
        {
            // Start hidden and disabled so any early exit leaves the operation unavailable.
            context.Visible = context.Enabled = false;


            var selection = context.View.GetSelection<SCTagInfo>();
            if (selection?.Items != null)
            {
                // Check if all items in the selection list are 'DataTransfer'
                bool canEnable = true;
                foreach (SCTagInfo sctagInfo in selection.Items)
                {
                    // A single non-transfer node, or one with no data reference, hides the
                    // operation for the whole selection.
                    if (sctagInfo.DataReference == null || sctagInfo.DataReference.Type != "DataTransfer")
                    {
                        canEnable = false;
                        break;
                    }
                }

                // An empty item list keeps canEnable true, so the count check is what hides the
                // operation then.
                context.Visible = context.Enabled = canEnable && selection.Items.Count > 0;
            }

            // If visible, check if the first 'DataTransfer' isSuppressed
            // if yes, then set operation text to "Unsuppress", else "Suppress"
            if (context.Visible)
            {
                // Reaching here means every item is a data transfer, so the first one can be bound
                // without a type check.
                SCTagInfo first = selection.Items.First();

                using (context.QueryContext.ContainerReadLock(first.DataReference.Container))
                {
                    DataTransferEntity dte = context.QueryContext.Project.TryBind<DataTransferEntity>(first.DataReference);
                    bool dtIsSuppressed = dte.IsSuppressed;
                    // The first item is compared with itself too; that is harmless and keeps the
                    // loop simple.
                    foreach (SCTagInfo selectionItem in selection.Items)
                    {
                        dte = context.QueryContext.Project.TryBind<DataTransferEntity>(selectionItem.DataReference);
                        if (dtIsSuppressed != dte.IsSuppressed)
                        {
                            // If any one of the entities isSuppressed is different, disable the operation
                            context.Visible = context.Enabled = false;
                            // Mixed states have no single toggle direction, so the operation is
                            // hidden rather than guessing one.
                            return;
                        }
                    }

                    // If all the selected entities have same isSuppressed value as the first selected item,
                    // update display of the buttons accordingly
                    if (dtIsSuppressed)
                    {
                        // The image and text describe the action the next Invoke will take, not
                        // the current state.
                        context.Image = "unsuppress";
                        context.Text = Melmedex.Core.Locale.Message.Format("Unsuppress");
                    }
                    else
                    {
                        context.Image = "Suppress16x16";
                        context.Text = Melmedex.Core.Locale.Message.Format("Suppress");
                    }
                }
            }
        }
    }
}
