/*
 * Reset context-menu operation for the Solution node of the Data view. The callback and Invoke
 * find the Solution component the same way: from the workspace tree model's container, to its
 * first component, to that component's system, to the system's Solution component. The callback
 * shows the entry for a single selected Solution tag and enables it when the component can be
 * updated and the system is not in use. Invoke asks for confirmation in a warning dialog and then
 * runs ResetComponentCommand.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.Core.Locale;
    using Melmedex.Core.Messaging;
    using Melmedex.MultiphysicsCoupling.Core.Chart;
    using Melmedex.MultiphysicsCoupling.Core.Commands;
    using Melmedex.MultiphysicsCoupling.GUI.Chart;
    using Melmedex.MultiphysicsCoupling.GUI.Models;
    using Melmedex.ProjectSchematic.Commands;
    using Melmedex.ProjectSchematic.Queries;
    using Melmedex.UI;
    using Melmedex.UI.Attributes;
    using Melmedex.UI.Dialogs;
    using Melmedex.UI.Interfaces;
    using Melmedex.UI.Toolkit;
    using Melmedex.UI.Views;
    using Melmedex.UI.Workspaces;
    using System.Collections.ObjectModel;

    [GuiOperation("Reset", AllowNestedOperations=true, IsNestableOperation=false), ContextMenuEntry(Priority=30.8f), Visibility(AttributeOptions.DisqualifyOnNonDesignDocument | AttributeOptions.DisqualifyIfEditIsDisallowed | AttributeOptions.DisqualifyOnReadOnlyProject)]
    public class ResetComponent : IGuiOperation, IGuiOperationContainer
    {
        public void GuiItemCallBack(GuiInformationContext context)
        {
            context.Visible = context.Enabled = false;
            if ((context.View != null) && (context.View.Name == "Data"))
            {
                SCTagInfo selectedTag = context.View.GetSingleUISelection<SCTagInfo>();
                if ((selectedTag != null) && (selectedTag.NodeType == SCTreeNodeType.Solution))
                {
                    // Visible is set before the queries, so a component that cannot be updated, or
                    // a system in use, leaves the entry visible but disabled.
                    context.Visible = true;
                    SCTreeModel treeModel = SCTreeModel.GetSCTreeModel(context.Workspace);
                    ReadOnlyCollection<DataReference> components = GetComponentsForContainerQuery.InvokeAndWait(context.QueryContext, treeModel.ContainerReference, false);
                    DataReference system = GetSystemForComponentQuery.InvokeAndWait(context.QueryContext, components[0]);
                    DataReference component = GetComponentQuery.InvokeAndWait(context.QueryContext, system, "Solution");
                    if (!CanUpdateComponentQuery.InvokeAndWait(context.QueryContext, component, false) || IsSystemInUseQuery.InvokeAndWait(context.QueryContext, system))
                    {
                        context.Enabled = false;
                    }
                    else
                    {
                        context.Enabled = true;
                    }
                }
            }
        }

        public void Invoke(GuiOperationContext context)
        {
            // The reset deletes the component's local and generated data, so it runs only after
            // the user answers Ok.
            MessageDialog dialog = new MessageDialog(MessageType.Warning, null, Message.Format("This operation will delete the component's local and generated data."), MessageDialogButtons.OkCancel);
            if (dialog.ShowDialog(context.Workspace.FrameWindow.Window) == DialogResult.Ok)
            {
                SCTreeModel treeModel = SCTreeModel.GetSCTreeModel(context.Workspace);
                ReadOnlyCollection<DataReference> components = GetComponentsForContainerQuery.InvokeAndWait(context.CommandContext, treeModel.ContainerReference, false);
                DataReference system = GetSystemForComponentQuery.InvokeAndWait(context.CommandContext, components[0]);
                DataReference component = GetComponentQuery.InvokeAndWait(context.CommandContext, system, "Solution");
                ResetComponentCommand.InvokeAndWait(context.CommandContext, component);
            }
            else
            {
                // On cancel, the chart view model is set again from this workspace's chart model.
                ChartModel chartModel = Addin.GetChartModel(context.Workspace);
                Core.Addin.GraphicsFactory.SetChartViewModel(context.Workspace, chartModel.SceneGraphChartModel);
            }
        }
    }
}
