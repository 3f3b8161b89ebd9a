/*
 * Toggles the HighlightLinkedNodes flag on the ParticipantConnectionsDataObject that belongs to
 * the SCTree model's container. GuiItemCallBack shows the entry only in a data view with a Setup
 * node selected, and sets its label and image from the flag's current value; Invoke flips the
 * flag. Both locate the object the same way: they take the container reference from the
 * workspace's SCTree model, get the container object under SCConstants.MagicKey, and take the
 * first ParticipantConnectionsDataObject.
 */
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.MultiphysicsCoupling.Core;
using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
using Melmedex.MultiphysicsCoupling.GUI.Models;
using Melmedex.ProjectSchematic;
using Melmedex.UI;
using Melmedex.UI.Attributes;
using Melmedex.UI.Interfaces;
using Melmedex.UI.Views;
using Melmedex.Utilities;

namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    /// <summary>
    /// Represents the suppress ToolBarButton.
    /// </summary>
    [GuiOperation(
        "Stop HighLight")]
    [ContextMenuEntry(Priority = 32.5f)]
    [Visibility(AttributeOptions.SetupSelected)]
    public class SuppressLinkedNodesHighlight: IGuiOperation, IGuiOperationContainer
    {
        /// <summary>
        /// Invoke makes no selection check of its own; it acts on whichever container the
        /// workspace's SCTree model reports.
        /// </summary>
        public void Invoke(GuiOperationContext context)
        {
            var containerReference = SCTreeModel.GetSCTreeModel(context.Workspace).ContainerReference;
            using (context.CommandContext.ContainerReadLock(containerReference))
            {
                // Toggle the state of the enablement of the highlight
                var connections = ((DataObjectContainer)CurrentContext.AsQueryContext.Project.GetContainerObject(
                    containerReference,
                    SCConstants.MagicKey)).GetDataObjectsByType<ParticipantConnectionsDataObject>().First();

                // If the flag is true it becomes false, so the next callback labels the entry
                // "Start highlighting linked nodes".
                connections.HighlightLinkedNodes = !connections.HighlightLinkedNodes;
            }
        }

        public void GuiItemCallBack(GuiInformationContext context)
        {
            // The item starts hidden and disabled; it stays that way for any view that is not a
            // DataView.
            context.Visible = context.Enabled = false;
            if (context.View is DataView dataView)
            {
                // A null single selection, for example with nothing selected, leaves the item
                // hidden.
                var selectedTag = dataView.GetSingleUISelection<SCTagInfo>();
                if (selectedTag != null)
                {
                    // Only show when we have a single SCTree node selected
                    if (selectedTag.NodeType == SCTreeNodeType.Setup)
                    {
                        context.Visible = context.Enabled = true;
                    }
                }
                // The data object is read only after visibility is decided, so views and nodes
                // that do not qualify never take the container lock.
                if (context.Visible)
                {
                    // Changes context label based on the linked nodes state.
                    var containerReference = SCTreeModel.GetSCTreeModel(context.Workspace).ContainerReference;
                    bool highlightConnections;
                    using (context.QueryContext.ContainerReadLock(containerReference))
                    {
                        // Read the current state of the highlight
                        var connections = ((DataObjectContainer)CurrentContext.AsQueryContext.Project.GetContainerObject(
                            containerReference,
                            SCConstants.MagicKey)).GetDataObjectsByType<ParticipantConnectionsDataObject>().First();

                        // The value is copied out inside the lock, and the label is chosen after
                        // the lock is released.
                        highlightConnections = connections.HighlightLinkedNodes;
                    }
                    // The label describes the action a click would take: when highlighting is on,
                    // the entry offers to stop it.
                    if (highlightConnections)
                    {
                        context.Image = "Suppress16x16";
                        context.Text = Melmedex.Core.Locale.Message.Format("Stop highlighting linked nodes");
                    }
                    else
                    {
                        context.Image = "unsuppress";
                        context.Text = Melmedex.Core.Locale.Message.Format("Start highlighting linked nodes");
                    }
                }
            }
        }
    }
}
