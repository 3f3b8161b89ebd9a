/*
 * Offers UpdateSolution's update as a context menu entry on the Solution node of the setup tree in
 * the data view. Both GetContainerReference overrides first require that view and node, then defer
 * to the base, which takes the setup container from the current tab source. The Invoke and the
 * CanEnable check are inherited unchanged, so only the way the container is found differs from the
 * toolbar button.
 */
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.MultiphysicsCoupling.GUI.Models;
using Melmedex.ProjectSchematic;
using Melmedex.UI;
using Melmedex.UI.Attributes;

namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    /// <summary>
    /// Contributes the Update context menu button for the solution container.
    /// </summary>
    [GuiOperation(
        "Update",
        ImageName = "lightningYellow",
        AllowNestedOperations = true,
        IsNestableOperation = true)]
    [Visibility(AttributeOptions.DataViewSelection)]
    [ContextMenuEntry(Priority = 30.4f)]
    public class UpdateContextMenu : UpdateSolution
    {
        /// <summary>
        /// <see cref="IGuiOperation.GuiItemCallBack"/>
        /// </summary>
        public override void GuiItemCallBack(GuiInformationContext context)
        {
            context.Visible = context.Enabled = false;
            if (context.View != null && context.View.Name == "Data")
            {
                var sctagInfo = context.View.GetSingleUISelection<SCTagInfo>();
                if (sctagInfo != null && sctagInfo.NodeType == SCTreeNodeType.Solution)
                {
                    // The item is made visible before the container lookup, so a Solution node
                    // whose tab gives no setup container shows the entry disabled.
                    context.Visible = true;
                    DataContainerReference dataContainerReference = GetContainerReference(context);
                    if (dataContainerReference == null)
                    {
                        return;
                    }
                    else if (CanEnable(context) && !Addin.IsDesignPointUpdating)
                    {
                        // Enabled only when the inherited component checks pass and no design
                        // point update is running.
                        context.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// This overload serves GuiItemCallBack; the Invoke overload below repeats the same guard
        /// for GuiOperationContext.
        /// </summary>
        internal override DataContainerReference GetContainerReference(GuiInformationContext context)
        {
            if (context.View != null && context.View.Name == "Data")
            {
                var sctagInfo = context.View.GetSingleUISelection<SCTagInfo>();
                if (sctagInfo != null && sctagInfo.NodeType == SCTreeNodeType.Solution)
                {
                    return base.GetContainerReference(context);
                }
            }

            return null;
        }

        /// <summary>
        /// This guard is repeated at invoke time, so a selection that no longer matches turns
        /// Invoke into a no-op.
        /// </summary>
        internal override DataContainerReference GetContainerReference(GuiOperationContext context)
        {
            if (context.View != null && context.View.Name == "Data")
            {
                var sctagInfo = context.View.GetSingleUISelection<SCTagInfo>();
                if (sctagInfo != null && sctagInfo.NodeType == SCTreeNodeType.Solution)
                {
                    return base.GetContainerReference(context);
                }
            }

            return null;
        }
    }
}
