/*
 * Context-menu Delete operation for solution-information entries. GuiItemCallBack shows and
 * enables the item only when every selected tag refers to a SolutionInformation entity that may be
 * removed. Invoke hands the whole selection to Utils.PerformDeleteSelectionsOperation without
 * repeating any check, so the callback's gating is the only filter on what reaches the delete
 * helper.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    using Melmedex.Core.Locale;
    using Melmedex.MultiphysicsCoupling.Core.Commands;
    using Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI;
    using Melmedex.UI;
    using Melmedex.UI.Attributes;
    using Melmedex.UI.Interfaces;
    using Melmedex.UI.Toolkit;
    using System;

    [GuiOperation("Delete", ImageName="Delete16x16", ShortcutKeys=Keys.Delete, IsNestableOperation=true), ContextMenuEntry(Priority=31.6f), Visibility(AttributeOptions.DisqualifyOnNonDesignDocument | AttributeOptions.DisqualifyIfEditIsDisallowed | AttributeOptions.DisqualifyOnReadOnlyProject)]
    public class DeleteSolutionInformation : IGuiOperation, IGuiOperationContainer
    {
        public void GuiItemCallBack(GuiInformationContext context)
        {
            // Start hidden and disabled so that a null selection or a null item list leaves the
            // entry off.
            context.Visible = context.Enabled = false;
            UISelection<SCTagInfo> selection = context.View.GetSelection<SCTagInfo>();
            if ((selection != null) && (selection.Items != null))
            {
                bool canDelete = true;
                foreach (SCTagInfo info in selection.Items)
                {
                    // A tag with no data reference, or one of another type, makes the whole
                    // selection ineligible and ends the loop; for example, a solution-information
                    // entry selected together with a data transfer hides Delete.
                    if ((info.DataReference == null) || (info.DataReference.Type != "SolutionInformation"))
                    {
                        canDelete = false;
                        break;
                    }
                    Core.DataModel.DataObjects.SolutionInformationEntity entity = context.QueryContext.Project.TryBind<Core.DataModel.DataObjects.SolutionInformationEntity>(info.DataReference);
                    // Entries that no longer bind, default entries and those with a live participant
                    // must stay; one such item disqualifies the whole selection.
                    if (entity == null || entity.IsDefault || ((entity.Participant != null) && entity.Participant.IsAlive))
                    {
                        canDelete = false;
                        break;
                    }
                }
                // An empty selection leaves the loop with canDelete still true, so the count check is
                // what keeps it hidden.
                context.Visible = context.Enabled = canDelete && (selection.Items.Count != 0);
            }
        }

        public void Invoke(GuiOperationContext context)
        {
            // Passes the selection straight through; the callback is what limits it to deletable
            // solution-information entries.
            Utils.PerformDeleteSelectionsOperation(context.View.GetSelection<SCTagInfo>());
        }
    }
}
