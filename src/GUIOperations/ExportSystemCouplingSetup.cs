/*
 * Context-menu Export System Coupling Setup operation. The callback and Invoke both find the setup
 * container in the same way: first from a Setup node selected in the tree view, through
 * GetTreeViewSetupContainer and the workspace's SCTreeModel, and otherwise from a selected
 * container of the Setup entity type. The callback shows the item whenever such a container
 * exists. It enables the item only when the setup's participant connections name coupled upstream
 * containers, a Solution container is sourced from this setup, and the cell states of the
 * upstream, client and setup containers pass the checks below. Invoke asks for a target folder and
 * runs the core export command while a status message is shown.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    using Melmedex.Addins.Infrastructure.StaticHelpers;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.Core.Locale;
    using Melmedex.MultiphysicsCoupling.Core.Commands;
    using Melmedex.MultiphysicsCoupling.GUI.Models;
    using Melmedex.ProjectSchematic;
    using Melmedex.ProjectSchematic.Queries;
    using Melmedex.UI;
    using Melmedex.UI.Attributes;
    using Melmedex.UI.Dialogs;
    using Melmedex.UI.Interfaces;
    using Melmedex.UI.Toolkit;
    using Melmedex.UI.Workspaces;
    using System;
    using System.Linq;

    [GuiOperation("Export System Coupling Setup", ImageName="export"), ContextMenuEntry(IsDefault=false, Priority=1.1f), Visibility(AttributeOptions.DisqualifyOnNonDesignDocument | AttributeOptions.DisqualifyIfEditIsDisallowed)]
    public class ExportSystemCouplingSetup : IGuiOperation, IGuiOperationContainer
    {
        public void GuiItemCallBack(GuiInformationContext context)
        {
            context.Visible = false;
            context.Enabled = false;
            // The tree-view lookup is tried first; the entity-type lookup covers selections made
            // outside the tree.
            DataContainerReference setupContainer = this.GetTreeViewSetupContainer(context.View, context.Workspace);
            if (setupContainer == null)
            {
                setupContainer = UIHelpers.GetSelectedContainerByEntityType(context.View, context.QueryContext.Project, "Melmedex.MultiphysicsCoupling.Core.Addin:Setup");
            }
            if (setupContainer != null)
            {
                context.Visible = true;
                // TryFirst yields the setup's first connections data object or null; with none,
                // the item stays visible but disabled.
                DataReference connectionsReference = Melmedex.Utilities.ListOperations.TryFirst<DataReference>(ProjectSchematicHelper.GetDataReferencesByType(context.QueryContext, setupContainer, "CouplingPartcipantConnectionsDataObject"));
                if (connectionsReference != null)
                {
                    var participantConnectionsDataObject = context.QueryContext.Project.Bind<Core.DataModel.DataObjects.ParticipantConnectionsDataObject>(connectionsReference);
                    var coupledClientUpstreamContainerReferences = participantConnectionsDataObject.GetCoupledClientUpstreamContainerReferences();
                    // Having no coupled upstream containers leaves the item disabled.
                    if ((coupledClientUpstreamContainerReferences != null) && (coupledClientUpstreamContainerReferences.Count != 0))
                    {
                        DataContainerReference solutionForSetup = null;
                        // Takes the first Solution container whose sources include this setup; it
                        // is needed to query the coupled client containers.
                        foreach (DataContainerReference solutionContainer in context.QueryContext.Project.GetContainersByType("Melmedex.MultiphysicsCoupling.Core.Addin:Solution"))
                        {
                            if (ProjectHierarchyHelper.GetSourcesForContainer(context.QueryContext, solutionContainer).Values.Any(sourceContainers => sourceContainers.Contains(setupContainer)))
                            {
                                solutionForSetup = solutionContainer;
                                break;
                            }
                        }
                        if (solutionForSetup != null)
                        {
                            System.Collections.ObjectModel.ReadOnlyCollection<Melmedex.Core.DataModel.ProjectSystem.DataContainerReference> coupledClientContainers = GetCoupledClientContainersQuery.InvokeAndWait(context.QueryContext, solutionForSetup);
                            foreach (DataContainerReference upstreamContainer in coupledClientUpstreamContainerReferences)
                            {
                                // Any upstream container whose cell state is not None returns
                                // early, leaving the item disabled.
                                if (StateSignalingHelper.GetCellState(context.QueryContext, upstreamContainer) != State.None)
                                {
                                    return;
                                }
                            }
                            foreach (DataContainerReference clientContainer in coupledClientContainers)
                            {
                                // In the other direction, every coupled client container must have
                                // a state other than None; a single client at None disables the
                                // item.
                                if (StateSignalingHelper.GetCellState(context.QueryContext, clientContainer) == State.None)
                                {
                                    return;
                                }
                            }
                            // As the last condition, either the setup's own state is None or there
                            // are no upstream external load containers.
                            if ((StateSignalingHelper.GetCellState(context.QueryContext, setupContainer) == State.None) || !participantConnectionsDataObject.HasUpstreamExternalLoadContainerReferences())
                            {
                                context.Enabled = true;
                            }
                        }
                    }
                }
            }
        }

        public void Invoke(GuiOperationContext context)
        {
            string selectedFolderPath;
            DataContainerReference setupContainer = GetTreeViewSetupContainer(context.View, context.Workspace);
            if (setupContainer == null)
            {
                setupContainer = UIHelpers.GetSelectedContainerByEntityType(context.View, context.Project, "Melmedex.MultiphysicsCoupling.Core.Addin:Setup");
            }
            if (setupContainer != null)
            {
                string defaultPath = null;
                // The default folder is the add-in directory found from the system's
                // UniqueSystemDir property with the "SC" argument; any failure while resolving the
                // system, the property or the path falls back to a null default rather than
                // stopping the export.
                try
                {
                    DataReference system = ProjectSchematic.Queries.GetSystemForComponentQuery.InvokeAndWait(context.CommandContext, ProjectSchematic.Queries.GetMasterComponentForContainerQuery.InvokeAndWait(context.CommandContext, setupContainer));
                    defaultPath = context.CommandContext.Project.FileManager.GetActiveAddinDirectoryPath(DataModelHelper.GetProperty<string>(context.CommandContext, system, "UniqueSystemDir"), "SC");
                }
                catch
                {
                    defaultPath = null;
                }
                // Nothing is exported unless the dialog returns Ok.
                if (Melmedex.UI.Toolkit.FolderBrowserDialog.ShowFolderBrowserDialog(null, defaultPath, out selectedFolderPath) == DialogResult.Ok)
                {
                    // The status is set under this operation's ToString key and cleared in
                    // finally, so it does not linger if the export command throws.
                    try
                    {
                        ProgressMonitor progressMonitor = new ProgressMonitor();
                        context.Workspace.SetStatus(ToString(), Message.Format("Exporting SystemCoupling Project..."), null);
                        Core.Commands.ExportSystemCouplingSetup.InvokeAndWait(context.CommandContext, progressMonitor, setupContainer, selectedFolderPath);
                    }
                    finally
                    {
                        context.Workspace.ClearStatus(ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Returns the tree model's container only when the view is a DataView with a single
        /// selected tag of node type Setup. The container comes from the workspace model, not from
        /// the tag itself. Otherwise it returns null, which sends callers on to the entity-type
        /// lookup.
        /// </summary>
        public DataContainerReference GetTreeViewSetupContainer(Melmedex.UI.Views.View view, Workspace workspace)
        {
            Melmedex.UI.Views.DataView dataView = view as Melmedex.UI.Views.DataView;
            if (dataView == null)
            {
                return null;
            }
            SCTagInfo selectedTag = dataView.GetSingleUISelection<SCTagInfo>();
            if ((selectedTag == null) || (selectedTag.NodeType != Models.SCTreeNodeType.Setup))
            {
                return null;
            }
            return SCTreeModel.GetSCTreeModel(workspace).ContainerReference;
        }
    }
}
