/*
 * Read-restart-points operation. The callback goes to ShouldEnableForDetailsView when the active
 * view's model is an SCDetailModel, and to ShouldEnableForTreeView otherwise. Only the details
 * path can enable the item: it needs the Property view to hold exactly one selected detail tag of
 * the coupling-initialization analysis-settings kind. Invoke warns that the solution will go out
 * of date and, after Ok, runs the core ReadRestartPoints command on the tree model's container.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    using Melmedex.Core.Locale;
    using Melmedex.Core.Messaging;
    using Melmedex.MultiphysicsCoupling.Core.Commands;
    using Melmedex.MultiphysicsCoupling.GUI.Models;
    using Melmedex.UI;
    using Melmedex.UI.Attributes;
    using Melmedex.UI.Dialogs;
    using Melmedex.UI.Interfaces;
    using Melmedex.UI.Toolkit;

    [GuiOperation("Read restart points", ImageName="filemonitor"), ContextMenuEntry(Priority=30.8f), Visibility(AttributeOptions.DisqualifyOnNonDesignDocument | AttributeOptions.DisqualifyIfEditIsDisallowed | AttributeOptions.DisqualifyOnReadOnlyProject)]
    public class ReadRestartPoints : IGuiOperation, IGuiOperationContainer
    {
        public void GuiItemCallBack(GuiInformationContext context)
        {
            if (UIManager.Instance.GetActiveWorkspace().ActiveView.Model is SCDetailModel)
            {
                ShouldEnableForDetailsView(context);
            }
            else
            {
                ShouldEnableForTreeView(context);
            }
        }

        internal static void ShouldEnableForDetailsView(GuiInformationContext context)
        {
            // If the active workspace has no PropertyView named Property, Visible and Enabled are
            // left as they were.
            if (UIManager.Instance.GetActiveWorkspace().GetView("Property") is Melmedex.UI.Views.PropertyView view)
            {
                context.Visible = context.Enabled = false;
                UISelection<SCDetailTag> selection = view.GetSelection<SCDetailTag>();
                // Two or more selected detail tags, or a single tag of another selection type,
                // keep the item hidden.
                if (((selection != null) && (selection.Items.Count == 1)) && (selection.Items[0].SelectionType == ESelectionType.eAnalysisSettingsCouplingInitialization))
                {
                    context.Visible = context.Enabled = true;
                }
            }
        }

        internal static void ShouldEnableForTreeView(GuiInformationContext context)
        {
            // Tree-view selections never show this entry.
            context.Visible = context.Enabled = false;
        }

        public void Invoke(GuiOperationContext context)
        {
            MessageDialog dialog = new MessageDialog(MessageType.Warning, null, Message.Format("This operation will make your solution out-of-date."), MessageDialogButtons.OkCancel);
            if (dialog.ShowDialog(context.Workspace.FrameWindow.Window) == DialogResult.Ok)
            {
                // The container comes from the workspace's tree model, not from the selection.
                Melmedex.Core.DataModel.ProjectSystem.DataContainerReference containerReference = SCTreeModel.GetSCTreeModel(context.Workspace).ContainerReference;
                // Even after Ok, nothing runs unless the active model is a detail model or a
                // tree-table adapter.
                if ((UIManager.Instance.GetActiveWorkspace().ActiveView.Model is SCDetailModel) || (UIManager.Instance.GetActiveWorkspace().ActiveView.Model is SCTreeTableAdapter))
                {
                    Core.Commands.ReadRestartPoints.InvokeAndWait(context.CommandContext, containerReference);
                }
            }
        }
    }
}
