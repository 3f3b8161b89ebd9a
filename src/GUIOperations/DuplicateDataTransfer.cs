/*
 * Context-menu Duplicate operation for data transfers. The callback enables it only when the
 * selection is non-empty and every tag references a DataTransfer. Invoke runs the core
 * DuplicateDataTransfer command once per selected tag, waiting for each one before starting the
 * next.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    using Melmedex.Core.Locale;
    using Melmedex.MultiphysicsCoupling.Core.Commands;
    using Melmedex.UI;
    using Melmedex.UI.Attributes;
    using Melmedex.UI.Interfaces;
    using System;

    [GuiOperation("Duplicate", ImageName="Duplicate"), ContextMenuEntry(Priority=28.8f), Visibility(AttributeOptions.DisqualifyOnNonDesignDocument | AttributeOptions.DisqualifyIfEditIsDisallowed | AttributeOptions.DisqualifyOnReadOnlyProject)]
    public class DuplicateDataTransfer : IGuiOperation, IGuiOperationContainer
    {
        public void GuiItemCallBack(GuiInformationContext context)
        {
            context.Visible = context.Enabled = false;
            UISelection<SCTagInfo> selection = context.View.GetSelection<SCTagInfo>();
            if ((selection != null) && (selection.Items != null))
            {
                bool allDataTransfers = true;
                foreach (SCTagInfo info in selection.Items)
                {
                    // One tag with no reference or of another type disables the entry for the
                    // whole selection.
                    if ((info.DataReference == null) || (info.DataReference.Type != "DataTransfer"))
                    {
                        allDataTransfers = false;
                        break;
                    }
                }
                // An empty selection passes the loop unchanged, so the count check is what keeps
                // the entry off.
                context.Visible = context.Enabled = allDataTransfers && (selection.Items.Count != 0);
            }
        }

        public void Invoke(GuiOperationContext context)
        {
            // Each command runs synchronously, so duplicates are made in selection order.
            foreach (SCTagInfo info in context.View.GetSelection<SCTagInfo>().Items)
            {
                Core.Commands.DuplicateDataTransfer.InvokeAndWait(context.CommandContext, info.DataReference);
            }
        }
    }
}
