/*
 * Shows a selected System Coupling node's validation failure text in an info dialog from the
 * context menu. GuiItemCallBack shows and enables the entry only when the active view is a
 * DataView whose selection is exactly one SCTagInfo in the ValidationFailed state. Invoke checks
 * the same condition again before passing that item's StateInfo to the message box.
 */
#region system references


#endregion

#region UI references

using Melmedex.UI.Attributes;
using Melmedex.UI.Interfaces;
using Melmedex.UI.Toolkit;
using Melmedex.UI;
using Melmedex.UI.Views;
using Melmedex.Core.Locale;
using Melmedex.ProjectSchematic;

#endregion

#region local references

using Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI.Models;

#endregion

namespace Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI.GUIOperations
{
    #region gui operation defines

    [GuiOperation("Display Validation Failure", ImageName = "Info_16x16", IsNestableOperation = true)]
    [ContextMenuEntry(Priority = 27.1f)]
    [Visibility(AttributeOptions.Invoked | AttributeOptions.AppliesToWindow | AttributeOptions.AppliesToTreeView)]
    public class DisplayValidationFailure : IGuiOperation, IGuiOperationContainer
    {
        public void Invoke(GuiOperationContext context)
        {
            var dataView = context.Workspace.ActiveView as DataView;

            if (dataView != null)
            {
                UISelection<SCTagInfo> selection = dataView.GetSelection<SCTagInfo>();
                // Checking again here means that a selection of zero or several items, or of an
                // item in any other state, shows nothing.
                if (selection != null && selection.Items.Count == 1 && selection.Items[0].State == State.ValidationFailed)
                    MessageBox.Show(UIManager.Instance.MainWindow.Window, selection.Items[0].StateInfo, Message.Format("System Coupling Validation"), MessageBoxType.Info, MessageBoxButtons.OK);
            }
        }

        public void GuiItemCallBack(GuiInformationContext context)
        {
            // Both flags start false, so the entry stays hidden and disabled if any later check
            // fails, including when the view is not a DataView.
            context.Visible = context.Enabled = false;

            var dataView = context.Workspace.ActiveView as DataView;

            if (dataView != null)
            {
                UISelection<SCTagInfo> selection = dataView.GetSelection<SCTagInfo>();
                if (selection != null && selection.Items.Count == 1 && selection.Items[0].State == State.ValidationFailed)
                    context.Visible = context.Enabled = true;
            }
        }
    }

    #endregion
}
