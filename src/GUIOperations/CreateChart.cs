/*
 * Adds a new convergence chart to the container that CommandUtilities.GetOtherCouplingContainer
 * returns for the tree model's container and "Solution". Invoke picks a unique display name from
 * the localized base "Chart" while holding a read lock on that container, then runs
 * CreateConvergenceChart after the lock is released. GuiItemCallBack shows the item only for a
 * ChartMonitors node selected in the Data view. On the Mono runtime, enabling also depends on
 * Addin.ShowCharts, and the item is disabled while a design point is updating.
 */
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.Core.Locale;
using Melmedex.MultiphysicsCoupling.Core;
using Melmedex.MultiphysicsCoupling.Core.Chart;
using Melmedex.MultiphysicsCoupling.Core.Commands;
using Melmedex.MultiphysicsCoupling.GUI.Chart;
using Melmedex.MultiphysicsCoupling.GUI.Models;
using Melmedex.UI.Attributes;
using Melmedex.UI.Interfaces;
using Melmedex.Utilities;

namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    /// <summary>
    /// Create chart GUI operation.
    /// </summary>
    [GuiOperation("Create Chart", ImageName = "ConvergenceChart", IsNestableOperation = true, AllowNestedOperations = false)]
    [ContextMenuEntry(Priority = 30.8f)]
    [Visibility(AttributeOptions.IsRecognizableInChartView | AttributeOptions.IsRecognizableInDataView | AttributeOptions.IsRecognizableInSchematicView)]
    public class CreateChart : IGuiOperation, IGuiOperationContainer
    {
        /// <summary>
        /// Invokes this operation.
        /// </summary>
        public void Invoke(UI.GuiOperationContext context)
        {
            DataContainerReference containerRef = CommandUtilities.GetOtherCouplingContainer(SCTreeModel.GetSCTreeModel(context.Workspace).ContainerReference, "Solution");

            string newDisplayName;
            using (context.CommandContext.ContainerReadLock(containerRef))
            {
                // Uniqueness depends on the container's current contents, so the read lock keeps
                // them stable while the name is chosen.
                newDisplayName = ConvergenceChartUtils.BuildUniqueDisplayName(context.CommandContext, containerRef, Message.Format("Chart"));
            }  

            // The create command runs after the read lock is released, using the name computed
            // under it.
            CreateConvergenceChart.InvokeAndWait(context.CommandContext, containerRef, newDisplayName);
        }

        /// <summary>
        /// Callback to enable or disable this Gui operation.
        /// </summary>
        public void GuiItemCallBack(UI.GuiInformationContext context)
        {
            // The item defaults to off, so it stays hidden and disabled unless the Data view check
            // below turns it on.
            context.Visible = context.Enabled = false;

            if (context.View != null)
            {
                if (context.View.Name == "Data")
                {
                    var selectedTag = context.View.GetSingleUISelection<SCTagInfo>();
                    // Visibility and enablement start out equal and are true only for a single
                    // selected ChartMonitors node.
                    context.Visible = context.Enabled = selectedTag != null && selectedTag.NodeType == SCTreeNodeType.ChartMonitors;

                    // On Mono the enabled state additionally follows ShowCharts for the same
                    // container Invoke would use; visibility is not changed here.
                    if (ApplicationConfiguration.DefaultConfiguration.IsRuntimeMono)
                    {
                        if (context.Visible && context.Enabled)
                        {
                            DataContainerReference containerRef = CommandUtilities.GetOtherCouplingContainer(SCTreeModel.GetSCTreeModel(context.Workspace).ContainerReference, "Solution");

                            context.Enabled = Melmedex.MultiphysicsCoupling.Core.Addin.ShowCharts(containerRef);
                        }
                    }

                    // While a design point is updating, the item stays visible but cannot be used.
                    if (context.Enabled && Melmedex.MultiphysicsCoupling.GUI.Addin.IsDesignPointUpdating)
                    {
                        context.Enabled = false;
                    }
                }
            }
        }
    }
}
