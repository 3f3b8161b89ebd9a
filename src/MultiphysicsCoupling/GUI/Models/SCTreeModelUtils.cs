namespace Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI.Models
{
	using System;
	using Melmedex.Core.DataModel;
	using Melmedex.UI.Views;
	using Melmedex.ProjectSchematic;
	using Melmedex.MultiphysicsCoupling.GUI.Models;

	/// <summary>
	/// Contains utility methods for System Coupling tree model.
	/// </summary>
	internal static class SCTreeModelUtils
	{
        /// <summary>
        /// Adds a node for a given data reference and returns the TreeNodeInfo of added node
        /// </summary>
        /// <param name="parent">Parent of added node</param>
        /// <param name="type">Type of added node</param>
        /// <param name="dataReference">Underlying DataReference of the added node. Node is associated with this DataReference</param>
        /// <param name="displayText">DisplayText of added node</param>
        /// <param name="icon">Icon of added node</param>
        /// <param name="readOnly">Read only property of added node</param>
        /// <returns>Added tree node info</returns>
        internal static TreeNodeInfo AddNode(SCTagInfo parent, SCTreeNodeType type, DataReference dataReference, String displayText, String icon, bool readOnly)
        {
            // Nodes added through this overload carry no state icon or tooltip and start in
            // State.NotUpdated with empty state info, so the validation failure command stays
            // hidden for them.
            return AddNode(parent, type, dataReference, displayText, icon, readOnly, null, null, State.NotUpdated, string.Empty);
        }

        /// <summary>
        /// Adds a node for a given data reference and returns the TreeNodeInfo of added node
        /// </summary>
        /// <param name="parent">Parent of added node</param>
        /// <param name="type">Type of added node</param>
        /// <param name="dataReference">Underlying DataReference of the added node. Node is associated with this DataReference</param>
        /// <param name="displayText">DisplayText of added node</param>
        /// <param name="icon">Icon of added node</param>
        /// <param name="readOnly">Read only property of added node</param>
        /// <param name="stateIcon">State image of added node</param>
        /// <param name="toolTipText">ToolTipText of added node</param>
        /// <param name="state">State of added node</param>
        /// <param name="stateInfo">StateInfo of added node</param>
        /// <returns>Added tree node info</returns>
        internal static TreeNodeInfo AddNode(SCTagInfo parent, SCTreeNodeType type, DataReference dataReference, String displayText, String icon, bool readOnly, String stateIcon, String toolTipText, State state, string stateInfo)
        {
            // The tag keeps the parent, type, data reference, state and state info, and commands
            // read the node's state from it. BackColor is always the read-only cell color,
            // whatever readOnly is.
            TreeNodeInfo scTreeNode = new TreeNodeInfo(parent, icon)
            {
                Tag = new SCTagInfo(parent, type, dataReference, state, stateInfo),
                DisplayText = displayText,
                ReadOnly = readOnly,
                BackColor = TableView.ReadOnlyCellColor
            };

            // Null or empty leaves StateImage unset rather than assigning an empty image name.
            if (!string.IsNullOrEmpty(stateIcon))
                scTreeNode.StateImage = stateIcon;

            // Null or empty leaves ToolTipText unset, so no empty tooltip is assigned.
            if (!string.IsNullOrEmpty(toolTipText))
                scTreeNode.ToolTipText = toolTipText;

            // The node is built with its parent but is not attached here; the caller inserts it
            // into the tree.
            return scTreeNode;
        }
    }
}
