/*
 * Offers a context-menu operation that, after a Yes/No warning, clears the generated data of the
 * "Solution" component belonging to the system that owns the tree model's container. Invoke and
 * GuiItemCallBack reach that component by the same chain: the tree model's container reference,
 * then the first component of that container, then that component's system, then the system's
 * "Solution" component. GuiItemCallBack shows the item only for a Solution node selected in the
 * Data view, and enables it only when that component can be updated and the system is not in use.
 * Answering No skips the clean and resets the chart view model from the workspace's chart model.
 */
using Melmedex.UI.Attributes;
using Melmedex.UI.Dialogs;
using Melmedex.UI.Toolkit;
using Melmedex.Core.Messaging;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.ProjectSchematic.Queries;
using Melmedex.MultiphysicsCoupling.Core.Chart;
using Melmedex.MultiphysicsCoupling.GUI.Chart;
using Melmedex.Core.Locale;
using Melmedex.Utilities;
using Melmedex.ProjectSchematic.Commands;
using Melmedex.MultiphysicsCoupling.GUI.Models;

namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    /// <summary>
    /// Clean component GUI operation.
    /// </summary>
    [GuiOperation("Clear Generated Data", AllowNestedOperations = true, IsNestableOperation = false)]
    [ContextMenuEntry(Priority = 30.6f)]
    [Visibility(AttributeOptions.IsRecognizableInChartView | AttributeOptions.IsRecognizableInDataView | AttributeOptions.IsRecognizableInSchematicView)]
    public class CleanComponent : Melmedex.UI.Interfaces.IGuiOperation, Melmedex.UI.Interfaces.IGuiOperationContainer
    {
        #region Public

        /// <summary>
        /// Invokes the command to clean the solution component.
        /// </summary>
        public void Invoke(UI.GuiOperationContext context)
        {

           // Confirm that the generated data shall be deleted
            MessageDialog dialog = new MessageDialog(
                MessageType.Warning,
                null,
                Message.Format("This operation will delete the component's generated data."),
                MessageDialogButtons.YesNo);

            // The dialog is modal; only an explicit Yes deletes anything, and every other result
            // takes the else branch.
            if (dialog.ShowDialog(context.Workspace.FrameWindow.Window) == DialogResult.Yes)
            {
                var model = SCTreeModel.GetSCTreeModel(context.Workspace);
                // The query has to return at least one component, because only the first one is
                // used, and only to find the owning system.
                var components = GetComponentsForContainerQuery.InvokeAndWait(context.CommandContext, model.ContainerReference, false);
                var system = GetSystemForComponentQuery.InvokeAndWait(context.CommandContext, components[0]);

                // "Solution" is the name looked up inside that system; this component's generated
                // data is what the clean command removes.
                var solutionComponent = GetComponentQuery.InvokeAndWait(context.CommandContext, system, "Solution");
                CleanComponentCommand.InvokeAndWait(context.CommandContext, solutionComponent);
            }
            else 
            {
                // When the user declines, the chart view model is set again from the scene graph
                // of the workspace's chart model.
                ChartModel chartModel = Addin.GetChartModel(context.Workspace);
                GraphicsFactoryExtensionMethods.SetChartViewModel(Melmedex.MultiphysicsCoupling.Core.Addin.GraphicsFactory, context.Workspace, chartModel.SceneGraphChartModel);
            }
            
            
        }

          /// <summary>
        /// Callback to enable or disable this Gui operation.
        /// </summary>
        public void GuiItemCallBack(UI.GuiInformationContext context)
        {
            // Starting hidden and disabled means that every path not reaching the checks below (no
            // view, another view, another node type) leaves the item off.
            context.Visible = context.Enabled = false;

            if (context.View != null)
            {
                if (context.View.Name == "Data")
                {
                    var selectedTag = context.View.GetSingleUISelection<SCTagInfo>();

                    if (selectedTag != null && selectedTag.NodeType == SCTreeNodeType.Solution)
                    {
                        context.Visible = true;
                        SCTreeModel model = SCTreeModel.GetSCTreeModel(context.Workspace); 
                        // This repeats the lookup chain from Invoke through the query context, so
                        // the menu state is judged on the same component that Invoke would clean.
                        var components = GetComponentsForContainerQuery.InvokeAndWait(context.QueryContext, model.ContainerReference, false);
                        var system = GetSystemForComponentQuery.InvokeAndWait(context.QueryContext, components[0]);
                        var solutionComponent = GetComponentQuery.InvokeAndWait(context.QueryContext, system, "Solution");
                        bool isUpdatable = CanUpdateComponentQuery.InvokeAndWait(context.QueryContext, solutionComponent, false);
                        bool isInUse = IsSystemInUseQuery.InvokeAndWait(context.QueryContext, system);
                        // For example, updatable true and not in use enables the item; any other
                        // combination leaves it visible but disabled.
                        if (!isUpdatable || isInUse)
                        {
                            context.Enabled = false;
                            return;
                        }

                        context.Enabled =  true;
                    }
                }
            }
        } 

        #endregion
    }   
}
