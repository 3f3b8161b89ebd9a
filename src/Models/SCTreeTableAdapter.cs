/*
 * Backs the tree-table view: it commits in-cell renames for four entity node types, deletes the
 * selected items on a cell delete, and remembers the focused cell for each container across
 * deactivation. OnDeactivated stores the selected cell under the tree model's current container.
 * AdjustSavedUIState restores that cell once, removes the entry, and forces a single Fill column
 * sizing mode. The static helpers keep one adapter as workspace custom data and fall back to the
 * current workspace when no workspace is given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Melmedex.Core.Commands;
using Melmedex.Core.Commands.Standard;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.Core.Locale;
using Melmedex.UI.Toolkit.Drawing;
using Melmedex.MultiphysicsCoupling.Core.Commands;
using Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI;
using Melmedex.UI.Toolkit;
using Melmedex.UI.Views;
using Melmedex.UI.Workspaces;
using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;

namespace Melmedex.MultiphysicsCoupling.GUI.Models
{
   
     /// <summary>
    /// Table adapter for the TreeTableView.
    /// </summary>
    /// <seealso cref="Melmedex.UI.Views.TreeTableAdapter"/>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", 
                    Justification = "Generated code")]
    public class SCTreeTableAdapter : TreeTableAdapter
    {
        ///<summary>
        /// Dictionary that holds the selected cell against each container(system). 
        ///</summary>
        private Dictionary<DataContainerReference, Point> selectedCell;

        /// <summary>
        /// Backing store for View; it is set from outside, and no method here reads it.
        /// </summary>
        private TableView view;

        ///<summary>
        /// Constructor. 
        ///</summary>
        public SCTreeTableAdapter()
        {
            // The dictionary starts empty; entries are added only in OnDeactivated and removed
            // when AdjustSavedUIState applies them.
            selectedCell = new Dictionary<DataContainerReference, Point>();
        }
        
        ///<summary>
        /// Gets or sets the view for the current model hook. 
        ///</summary>
        internal TableView View
        {
            get 
            { 
                return this.view; 
            }
            set
            { 
                this.view = value; 
            }
        }

        /// <summary>
        /// Enables the in-cell text editing.
        /// </summary>
        public override bool SetCellData(TreeNodeInfo node, int index, string value)
        {
            SCTagInfo tag = node.Tag as SCTagInfo;

            // Only data transfer, chart monitor, chart variable and solution information nodes are
            // renamed here; other node types and tags that are not SCTagInfo go to the base
            // adapter.
            if (tag == null || (tag.NodeType != SCTreeNodeType.DataTransfer && 
                                tag.NodeType != SCTreeNodeType.ChartMonitor && 
                                tag.NodeType != SCTreeNodeType.ChartVariable &&
                                tag.NodeType != SCTreeNodeType.SolutionInformation))
            {
                return base.SetCellData(node, index, value);
            }

            // A missing or no longer alive reference returns true, so the edit counts as handled
            // but nothing is written.
            if (tag.DataReference == null || !tag.DataReference.IsAlive)
            {
                return true;
            }

            object currentObject = null;

            // Each case binds its entity type under a container read lock that is released before
            // validation and the property command run; if binding yields null, nothing is written.
            switch (tag.NodeType)
            {
                case SCTreeNodeType.DataTransfer:
                    using (CurrentContext.AsQueryContext.ContainerReadLock(tag.DataReference.Container))
                    {
                        currentObject = CurrentContext.AsQueryContext.Project.TryBind<DataTransferEntity>(tag.DataReference);
                    }

                    break;
                
                case SCTreeNodeType.ChartMonitor:
                    using (CurrentContext.AsQueryContext.ContainerReadLock(tag.DataReference.Container))
                    {
                        currentObject = CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(tag.DataReference);
                    }

                    break;

                case SCTreeNodeType.ChartVariable:
                    using (CurrentContext.AsQueryContext.ContainerReadLock(tag.DataReference.Container))
                    {
                        currentObject = CurrentContext.AsQueryContext.Project.TryBind<ChartVariableEntity>(tag.DataReference);
                    }

                    break;

                case SCTreeNodeType.SolutionInformation:
                    using (CurrentContext.AsQueryContext.ContainerReadLock(tag.DataReference.Container))
                    {
                        currentObject = CurrentContext.AsQueryContext.Project.TryBind<SolutionInformationEntity>(tag.DataReference);
                    }

                    break;

                default:
                    break;
            }

            if (currentObject != null)
            {
                try
                {
                    // ValidateDisplayName is found by reflection and called with the new text and
                    // false, so anything it throws arrives wrapped in a TargetInvocationException.
                    currentObject.GetType().GetMethod("ValidateDisplayName").Invoke(currentObject, new object[] { value, false });
                }
                catch (TargetInvocationException ex)
                {
                    // An InvalidOperationException becomes a user-readable error message without a
                    // call stack; any other inner exception is rethrown with its wrapper intact.
                    if (ex.InnerException is InvalidOperationException)
                    {
                        var ufe = new UserReadableFailureException(ex.InnerException.Message, ex.InnerException);
                        ufe.SetMessageType(Melmedex.Core.Messaging.MessageType.Error);
                        ufe.SetIncludeCallStack(false);
                        throw ufe;
                    }
                    else
                    {
                        throw;
                    }
                }

                // The rename is written to the DisplayText property only after validation returns
                // without throwing.
                SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.DataReference, "DisplayText", value);
            }

            // True is returned even when no entity was bound, so the edit is always treated as
            // handled.
            return true;
        }

        /// <summary>
        /// Enables one cell delete .
        /// </summary>
        public override bool OnCellDeleted(TableView view, TableCellsKeyEventArgs args)
        {
            // Deleting a cell removes every selected SCTagInfo item through the shared delete
            // operation, not only the focused cell.
            Utils.PerformDeleteSelectionsOperation(view.GetSelection<SCTagInfo>());
            return true;
        }

        /// <summary>
        /// Saves the focused cell coordinates.
        /// </summary>
        public override void OnDeactivated(View view, bool explicitelyDeactivated)
        {
            SCTreeModel model = SCTreeModel.GetSCTreeModel(view.Workspace);

            // Without a container or a saved UI state, nothing is recorded, but the base
            // deactivation still runs.
            if (model.ContainerReference != null && this.UIState != null)
            {
                TableViewUIState uiState = this.UIState as TableViewUIState;
                if (uiState != null)
                {
                    // Each container keeps a single entry, so a later deactivation overwrites the
                    // earlier cell.
                    if (selectedCell.ContainsKey(model.ContainerReference))
                    {
                        selectedCell[model.ContainerReference] = uiState.SelectedCell;
                    }
                    else
                    {
                        selectedCell.Add(model.ContainerReference, uiState.SelectedCell);
                    }
                }
            }
                
            base.OnDeactivated(view, explicitelyDeactivated);
        }

        /// <summary>
        /// Adds the TreeTableAdapter as a custom data to the current context workspace.
        /// </summary>
        internal static void SetSCTreeTableAdapter(Workspace workspace, SCTreeTableAdapter value)
        {
            // A null workspace means the adapter is attached to the current workspace.
            if (workspace == null)
            {
                Workspace.AttachCustomDataToCurrentWorkspace(value);
            }
            else
            {
                workspace.AttachCustomData(value);
            }
        }

        /// <summary>
        /// Gets the TreeTableAdapter.
        /// </summary>
        internal static SCTreeTableAdapter GetSCTreeTableAdapter(Workspace workspace)
        {
            if (workspace == null)
            {
                // The lookup is by type, with an empty string as the key.
                return Workspace.GetCurrentCustomData<SCTreeTableAdapter>(string.Empty);
            }
            else
            {
                return workspace.GetCustomData<SCTreeTableAdapter>(string.Empty);
            }
        } 

        /// <summary>
        /// Removes the custom data.
        /// </summary>
        internal static void RemoveSCTreeTableAdapter(Workspace workspace)
        {
            // If no adapter is attached, removal is skipped, so calling this twice has no further
            // effect.
            if (GetSCTreeTableAdapter(workspace) == null)
            {
                return;
            }

            if (workspace == null)
            {
                Workspace.RemoveCustomDataFromCurrentWorkspace<SCTreeTableAdapter>();
            }
            else
            {
                workspace.RemoveCustomData<SCTreeTableAdapter>();
            }
        }

        /// <summary>
        /// Adjusts the saved UI state to focus on the clicked cell.
        /// </summary>
        protected override void AdjustSavedUIState(View view, bool forModelHook)
        {
            // The base call runs first, so the UI state adjusted below is the one the base
            // produced.
            base.AdjustSavedUIState(view, forModelHook);
            TableViewUIState uiState = this.UIState as TableViewUIState;

            List<GridViewAutoSizeMode> columnAutoSizeModeList = uiState.ColumnAutoSizeMode;
            // Any saved per-column sizing modes are replaced by a single Fill mode.
            columnAutoSizeModeList.Clear();
            columnAutoSizeModeList.Add(GridViewAutoSizeMode.Fill);

            SCTreeModel model = SCTreeModel.GetSCTreeModel(view.Workspace);
            // For example, after container A saved the point (2, 5), the next adjustment focuses X
            // 2 and Y 5 and then drops the entry, so later adjustments keep the base state until A
            // is deactivated again.
            if (model.ContainerReference != null && selectedCell.ContainsKey(model.ContainerReference))
            {
                uiState.SetFocusedCell(selectedCell[model.ContainerReference].X, selectedCell[model.ContainerReference].Y, null, string.Empty);
                selectedCell.Remove(model.ContainerReference);
            }
        }
    }
}
