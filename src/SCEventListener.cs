#region Using Directives

using System.Collections.Generic;

using Melviren.SceneGraphChart;
using Melviren.SceneGraphChart.Nodes;

using Melmedex.Addins.Infrastructure.Events;
using Melmedex.Core.Commands;
using Melmedex.Core.Commands.Standard;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.Core.Events;
using Melmedex.MultiphysicsCoupling.Core;
using Melmedex.MultiphysicsCoupling.Core.Chart;
using Melmedex.MultiphysicsCoupling.Core.Chart.DataObjects;
using Melmedex.MultiphysicsCoupling.Core.Commands;
using Melmedex.MultiphysicsCoupling.Core.Core;
using Melmedex.MultiphysicsCoupling.Core.DataModel;
using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
using Melmedex.MultiphysicsCoupling.GUI.Models;
using Melmedex.ProjectSchematic;
using Melmedex.ProjectSchematic.Queries;
using Melmedex.ProjectSchematic.View;
using Melmedex.UI;
using Melmedex.UI.Views;
using Melmedex.UI.Workspaces;
using Melmedex.Utilities;

using Melmedex.MultiphysicsCoupling.GUI.Chart;

#endregion

namespace Melmedex.MultiphysicsCoupling.GUI
{
    /// <summary>
    /// Routes framework events to the System Coupling tree, property table, charts and log viewer
    /// of the workspace that owns scTreeTableAdapter. IsMatch decides which events reach Receive,
    /// so a new topic must be added in both methods.
    /// </summary>
    public class SCEventListener : IEventObserver, IEventFilter
    {
        private SCTreeTableAdapter     scTreeTableAdapter;

        /// <summary> 
        /// SCEventListener constructor
        /// </summary>
        public SCEventListener(SCTreeTableAdapter scTreeTableAdapter)
        {
            // All view, workspace and model lookups go through this adapter, so it must have a
            // view with a workspace before any event arrives.
            this.scTreeTableAdapter = scTreeTableAdapter;
        }

        /// <summary>
        /// Is called when an event occurs.
        /// </summary>
        /// <param name="eventInformation">Contains the event information.</param>
        public void Receive(IEvent eventInformation)
        {
            if (eventInformation.Topic == "SELECTION")
            {
                HandleSelectionEvent(eventInformation);
            }
            else if ("Data" == eventInformation.Topic)
            {
                HandleDataModelEvent(eventInformation);
            }
            else if (eventInformation.Topic == "SCCoreDataChanged")
            {
                // Core data changes can affect the tree, the property table and the log tab, so
                // all three are refreshed together.
                RefreshTreeModel();
                RefreshDetailModel();
                RefreshSCFileMonitorView();
            }
            else if (eventInformation.Topic == "SceneGraph"  &&  eventInformation.Name == "ModificationEvent")
            {
                HandleSceneGraphModificationEvent(eventInformation);
            }
            else if (eventInformation.Topic == "ClearGeneratedData"  &&  eventInformation.Name == "ClearGeneratedDataForSolution"  &&  eventInformation.Source == "EventSourceMultiphysicsCoupling")
            {
                // Only a container reference payload is handled; a missing or differently typed
                // payload makes the event a no-op.
                DataContainerReference clearedContainerReference = eventInformation.GetData("Container") as DataContainerReference;
                if (clearedContainerReference != null)
                {
                    SCTreeModel scTreeModel = scTreeTableAdapter.TreeModel as SCTreeModel;
                    if (scTreeModel != null)
                    {
                        DataContainerReference    solutionContainerReference = scTreeModel.ContainerReference;
                        // A tree opened on a Setup container is compared by its paired Solution
                        // container, because generated data is cleared for the solution.
                        if (scTreeModel.ContainerReference.Type == "Melmedex.MultiphysicsCoupling.Core.Addin:Setup")
                        {
                            solutionContainerReference = CommandUtilities.GetOtherCouplingContainer(scTreeModel.ContainerReference, "Solution");
                        }

                        if (solutionContainerReference == clearedContainerReference)
                        {
                            //  The event that sent this notification is an event that all views and models subscribe to.  For that reason, the
                            //  model we obtain above from an arbitrary adapter is not special except for being a model SCTreeModel, which is
                            //  the outer control that understands a full SC environment.  With our model we can now get what we need to know
                            //  the scTreeModel instance is appropriate for the container being modified/deleted in question.
                            RefreshTreeModel();
                        }
                    }
                }
            }
            else if (eventInformation.Topic == "EventTopicResetPlotsAndLogs"  &&  eventInformation.Name == "EventNameMakeChartModelDirty"  &&  eventInformation.Source == "EventSourceMultiphysicsCoupling")
            {
                DataContainerReference clearedContainerReference = eventInformation.GetData("Container") as DataContainerReference;
                if (clearedContainerReference != null)
                {
                    // Each workspace has its own chart model; only the one showing the cleared
                    // container is marked dirty.
                    ChartModel chartModel = Addin.GetChartModel(scTreeTableAdapter.View.Workspace);
                    if (chartModel.Container == clearedContainerReference)
                        chartModel.MarkDirty();
                }
            }   
            else if (eventInformation.Topic == "EventTopicUpdateDefaultChart"  &&  eventInformation.Name == "EventNameAttachDefaultChart"  &&  eventInformation.Source == "EventSourceMultiphysicsCoupling")
            {
                DataContainerReference containerReference = eventInformation.GetData("Container") as DataContainerReference;
                if (containerReference != null)
                {
                    ChartModel chartModel = Addin.GetChartModel(scTreeTableAdapter.View.Workspace);
                    if (chartModel.Container == containerReference)
                    {
                        // Context may be null if the payload lacks it or has another type; it is
                        // passed on unchecked.
                        IFullContext context = eventInformation.GetData("Context") as IFullContext;
                        chartModel.AttachDefaultChart(context, containerReference);
                    }
                }
            }
            else if (eventInformation.Topic == "GuiTransaction" && eventInformation.Name == "End" && eventInformation.Source == "Reset Workspace")
            {
                SCTreeModel scTreeModel = scTreeTableAdapter.TreeModel as SCTreeModel;
                if (scTreeModel != null)
                {
                    // After a workspace reset the tree's container is put back into editing, so
                    // the reset does not leave the page detached from its data.
                    Addin.StartEditing(scTreeTableAdapter.View.Workspace, scTreeModel.ContainerReference);
                }
            }
        }

        /// <summary>
        /// Returns true if you want this event listener to receive the event.
        /// </summary>
        /// <param name="eventInformation">Contains the information about the event</param>
        /// <returns>True if you want to receive this event, otherwise false</returns>
        public bool IsMatch(IEvent eventInformation)
        {
            if (eventInformation.Topic == "SELECTION"  ||  eventInformation.Topic == "SCCoreDataChanged")
            {
                // Selection and core data events count only inside the SC workspace; every other
                // workspace drops them here.
                if (Addin.GetInSCWorkSpace(scTreeTableAdapter.View.Workspace))
                    return true;
            }
            else if ("Data" == eventInformation.Topic)
            {
                if ("EntitiesDeleted" == eventInformation.Name  ||  "EntityModified" == eventInformation.Name  ||  "EntitiesCreated" == eventInformation.Name  ||  "EntityRenamed" == eventInformation.Name)
                    return true;
            }
            else if (eventInformation.Topic == "SceneGraph"  &&  eventInformation.Name == "ModificationEvent")
            {
                return true;
            }
            else if (eventInformation.Topic == "ClearGeneratedData"  &&  eventInformation.Name == "ClearGeneratedDataForSolution"  &&  eventInformation.Source == "EventSourceMultiphysicsCoupling")
            {
                return true;
            }
            else if (eventInformation.Topic == "EventTopicResetPlotsAndLogs"  &&  eventInformation.Name == "EventNameMakeChartModelDirty"  &&  eventInformation.Source == "EventSourceMultiphysicsCoupling")
            {
                return true;
            }
            else if (eventInformation.Topic == "EventTopicUpdateDefaultChart" && eventInformation.Name == "EventNameAttachDefaultChart" && eventInformation.Source == "EventSourceMultiphysicsCoupling")
            {
                return true;
            }
            else if (eventInformation.Topic == "GuiTransaction" && eventInformation.Name == "End" && eventInformation.Source == "Reset Workspace")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Subscribes to project replacement and to chart dirty notifications. The IsSubscribed
        /// check keeps repeated calls from registering the chart handler twice.
        /// </summary>
        internal void StartListeningToAdditionalEvents()
        {
            // The += is not guarded, so calling this twice without a Stop in between registers the
            // project handler twice.
            FrameworkEvents.Instance.ProjectAboutToReplace += ProjectAboutToReplaceHandler;

            ChartModel chartModel = Addin.GetChartModel(scTreeTableAdapter.View.Workspace);
            if (!chartModel.IsSubscribed(ChartModelEventHandler))
                chartModel.RegisterGraphicModelSetDirtyHandler(ChartModelEventHandler);
        }

        /// <summary>
        /// Stops listening to addin events that are not typically handled by the SCEventListener.
        /// </summary>
        internal void StopListeningToAdditionalEvents()
        {
            FrameworkEvents.Instance.ProjectAboutToReplace -= ProjectAboutToReplaceHandler;

            ChartModel chartModel = Addin.GetChartModel(scTreeTableAdapter.View.Workspace);
            if (chartModel.IsSubscribed(ChartModelEventHandler))
                chartModel.UnregisterGraphicModelSetDirtyHandler(ChartModelEventHandler);
        }

        /// <summary>
        /// True only when every entity is a chart or log-related type inside a Solution container.
        /// An empty set yields true.
        /// </summary>
        private static bool AllConvergenceChartsOrSolutionLogs(IEnumerable<DataReference> entities)
        {
            foreach (DataReference entity in entities)
            {
                // An entity with no container fails the test rather than throwing.
                if (null == entity.Container  ||  entity.Container.Type != "Melmedex.MultiphysicsCoupling.Core.Addin:Solution")
                    return false;
                if (entity.Type != "ConvergenceChart"  &&  entity.Type != "SolutionInformation" && entity.Type != "ChartVariable"  &&  entity.Type != "AxisContinuous")
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Both flags start true and are only ever cleared. An empty or all-null selection
        /// therefore reports both as true.
        /// </summary>
        private static void AllSelectionsAreRegionsOrDataTransfersOnly(IEnumerable<DataReference> selections, out bool regionsOnly, out bool transfersOnly)
        {
            regionsOnly = true;
            transfersOnly = true;

            foreach (DataReference selection in selections)
            {
                if (selection != null)
                {
                    //  Some tree items may be regions, transfers or other tree nodes and we would like
                    //  to keep track of if all selections are a single type or a combination.  The 
                    //  regionsOnly and transfersOnly parameters report back as such.
                    if (selection.Type != "SystemCouplingRegion"  &&  
                        selection.Type != "SystemCouplingTransientCoSimulationParticipant"  &&  
                        selection.Type != "SystemCouplingSteadyCoSimulationParticipant"  &&  
                        selection.Type != "SystemCouplingTransientStaticDataParticipant" &&
                        selection.Type != "SystemCouplingSteadyStaticDataParticipant")
                        regionsOnly = false;
                    if (selection.Type != "DataTransfer")
                        transfersOnly = false;

                    //  As soon as we know both region and transfer selections are represented,
                    //  no further processing is needed and we break out of the loop.
                    if (!regionsOnly  &&  !transfersOnly)
                        break;
                }
            }
        }

        /// <summary>
        /// Points the solution information model at the single selected log, so the log viewer
        /// shows that log. Does nothing unless exactly one SolutionInformation item is selected.
        /// </summary>
        private static void RefreshLogIfRequired(UISelectionEvent selectionEvent)
        {
            SCDetailModel detailModel = SCDetailModel.GetSCDetailModel(selectionEvent.View.Workspace);
            if (detailModel.EntityReferences.Count==1  &&  detailModel.EntityReferences[0].Type == "SolutionInformation")
            {
                DataReference            solutionInformationReference = detailModel.EntityReferences[0];
                DataReference            solutionInformationModelReference = null;

                SolutionInformationModel solutionInformationModel = SolutionInformationModel.GetInstance(solutionInformationReference.Container);
                if (solutionInformationModel.SolutionInformation != null)
                {
                    try
                    {
                        solutionInformationModelReference = solutionInformationModel.SolutionInformation.GetDataReference();
                    }
                    catch (System.InvalidOperationException)
                    {
                        solutionInformationModelReference = null;   //  the model contains a reference to a deleted solution information log.
                    }
                }

                // The model is rebound only when it points somewhere else. Skipping this check
                // would rebind on every selection.
                if (solutionInformationModelReference != solutionInformationReference)
                {
                    // A read lock on the log's container is held while the entity is bound.
                    using (CurrentContext.AsQueryContext.ContainerReadLock(solutionInformationReference.Container))
                    {
                        // TryBind can give null, which leaves the model with no log.
                        solutionInformationModel.SolutionInformation = CurrentContext.AsQueryContext.Project.TryBind<SolutionInformationEntity>(solutionInformationReference);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the property table from the current SC tree selection, then updates highlights,
        /// charts and the log tab.
        /// </summary>
        private void HandleSelectionEvent(IEvent eventInformation)
        {
            UISelectionEvent selectionEvent = eventInformation as UISelectionEvent;
            if (selectionEvent == null)
                return;

            Workspace workspace = selectionEvent.View.Workspace;
            // Selections from other workspaces are ignored, since every listener receives every
            // selection event.
            if (scTreeTableAdapter.View.Workspace != workspace)
                return;

            //  First we check if this is the SC workpage since this handler processes events from controls like Table and Property that are
            //  2-D controls that may be used elsewhere as the user navigates the Project space.
            if (workspace.Layout != "SystemCouplingWorkpage")
                return;
            // Selections in the project schematic share this workspace, but they must not replace
            // the SC details.
            if (selectionEvent.View is ProjectSchematicView)
                return;
            if (!(selectionEvent.View.Model is SCTreeTableAdapter))
                return;

            SCDetailModel       detailModel;
            TableView           tableView;

            //  At this point we know the selection comes from the SC tree and we have the right layout.
            //  We add the Detail model that will populate the details pane with properties associated with the selected items.
            detailModel = SCDetailModel.GetSCDetailModel(workspace);
            // Binds the Property table to the SC detail model, since that table may be showing
            // another model.
            tableView = workspace.GetView("Property", true) as TableView;
            if (tableView != null  &&  tableView.TableModel != detailModel)
                tableView.TableModel = detailModel;

            //  To complete the SC Detail Model, List all a reference to all selected items in this list.
            detailModel.EntityReferences.Clear();

            //reset the color of the cell
            MultiphysicsCoupling.GUI.Utils.ResetCellColor(selectionEvent.View);

            // Tree items whose tag has no DataReference are left out, so the detail model holds
            // only real entities.
            foreach (SCTagInfo tagInfo in selectionEvent.GetSelection<SCTagInfo>())
            {
                if (tagInfo.DataReference != null)
                    detailModel.EntityReferences.Add(tagInfo.DataReference);
            }

            //  Now, evaluate the selected items for specific combinations and fire off specific additional events to process other areas
            //  like the chart and solution information log viewers.
            if (detailModel.EntityReferences.Count > 0)
            {
                AllSelectionsAreRegionsOrDataTransfersOnly(detailModel.EntityReferences, out var regionsOnly, out var transfersOnly);
                // Highlighting applies only when the selection is all regions/participants or all
                // data transfers, not a mix of both.
                if (regionsOnly | transfersOnly)
                {
                    // Check if the highlight linked nodes setting is enabled.  If enabled
                    // then force the selected interface-linked nodes (regions, data transfers, 
                    // general network) highlights to wireframe mode.
                    if (HighlightLinkedNodes())
                        MultiphysicsCoupling.GUI.Utils.HighlightLinkedNodes(selectionEvent.View, new List<DataReference>(detailModel.EntityReferences));
                }

                //  The following call will regenerate one or more charts in the dynamic chart window as a result of selecting items from
                //  items in the SC tree.
                ChartUtils.RefreshChartsIfRequired(selectionEvent);

                //  The following call will swap out the log viewer tab in SC in response to a selection in the SC tree control.
                RefreshLogIfRequired(selectionEvent);
            }

            // The direct cast throws if the "Solution Information" view is some other type.
            SCFileMonitorView fileMonitorView = (SCFileMonitorView)workspace.GetView("Solution Information", true);
            if (fileMonitorView != null)
                fileMonitorView.TabText = fileMonitorView.TabText;              //  this will cause notification and then an update call to the SCFileViewModel

            //  Notify that relevant views that the selection models are up to date and let those interested parties react.
            detailModel.NotifyObservers(ViewModelEvent.UPDATE);
        }

        /// <summary>
        /// Stores the name of the outgoing project on the chart extension before the project is
        /// replaced. Assumes the adapter's tree model is an SCTreeModel; any other model causes a
        /// null dereference.
        /// </summary>
        private void ProjectAboutToReplaceHandler(object sender, FrameworkEventArgs e)
        {
            SCTreeModel scTreeModel = scTreeTableAdapter.TreeModel as SCTreeModel;
            scTreeModel.ChartModelExtension.LastProject = CurrentContext.AsQueryContext.Project.FileManager.ProjectName;
        }

        /// <summary>
        /// Updates the "Data" table view, which shows the SC tree. Does nothing if that view cannot
        /// be obtained.
        /// </summary>
        private void RefreshTreeModel()
        {
            if (scTreeTableAdapter.View.Workspace.GetView("Data", true) is TableView tableView)
                tableView.Model.NotifyObservers(ViewModelEvent.UPDATE);
        }

        private void RefreshDetailModel()
        {
            if (scTreeTableAdapter.View.Workspace.GetView("Property", true) is TableView tableView)
                tableView.Model.NotifyObservers(ViewModelEvent.UPDATE);
        }

        /// <summary>
        /// Refreshes the tree when charts or logs are created, deleted, renamed or modified, then
        /// lets ChartUtils clear a chart affected by the change.
        /// </summary>
        private void HandleDataModelEvent(IEvent eventInformation)
        {
            StandardDataEvent      de = eventInformation as StandardDataEvent;

            if ("EntitiesDeleted" == eventInformation.Name  ||  "EntitiesCreated" == eventInformation.Name 
                  ||  "EntityRenamed" == eventInformation.Name || "EntityModified" == eventInformation.Name)
            {
                if (de != null)
                {
                    IDataReferenceSet   entities = de.GetDataEntities();

                    //  The following update of the SCTreeModel is designed for addition and deletion of charts and log file tabs.
                    //  On testing, we found that the addition and deletion of convergence charts and solution information tabs failed
                    //  to update highlight in the SC Tree.  Of all the SC models, the tree is the only thing that needs refreshing
                    //  at this point.  RefreshTreeModel will make that happen.
                    //  Changes to the DataModel were confirmed not to adversely affect this methodology (that is, restoring from undo
                    //  makes the tree refresh as it should and we didn't want to affect that path if it was already working well.
                    if (entities != null  &&  AllConvergenceChartsOrSolutionLogs(entities))
                    {
                        RefreshTreeModel();
                        RefreshDetailModel();
                    }

                    ChartUtils.ClearChartIfRequired(CurrentContext.AsQueryContext, de, scTreeTableAdapter.View.Workspace);
                }
            }
        }

        /// <summary>
        /// Get the HighlightLinkedNodes value set in the ParticipantConnectionsDataObject object
        /// within the container of the selected items.  
        /// </summary>
        /// <returns>The HighlightLinkedNodes setting, true if none is found</returns>
        private bool HighlightLinkedNodes()
        {
            // Reads the setting from the container of the current selection. Callers must ensure
            // the selection is not empty.
            SCDetailModel scDetailModel = SCDetailModel.GetSCDetailModel(scTreeTableAdapter.View.Workspace);

            // Defaults to true when the container has no ParticipantConnectionsDataObject.
            bool highlightLinkedNodes = true;

            //  All references in the detail model should be in the same container, so we just get the first item
            //  and fetch the container.
            DataContainerReference    containerReference = ListOperations.First<DataReference>(scDetailModel.EntityReferences).Container;
            using (CurrentContext.AsQueryContext.ContainerReadLock(containerReference))
            {
                ParticipantConnectionsDataObject participantConnections = ListOperations.First<ParticipantConnectionsDataObject>(((DataObjectContainer)CurrentContext.AsQueryContext.Project.GetContainerObject(containerReference, SCConstants.MagicKey)).GetDataObjectsByType<ParticipantConnectionsDataObject>());

                if (participantConnections != null)
                    highlightLinkedNodes = participantConnections.HighlightLinkedNodes;
            }

            return highlightLinkedNodes;
        }

        private void RefreshSCFileMonitorView()
        {
            SCFileMonitorView fileMonitorView = (SCFileMonitorView)scTreeTableAdapter.View.Workspace.GetView("Solution Information", true);
            if (fileMonitorView != null)
                fileMonitorView.TabText = fileMonitorView.TabText;              //  this will cause notification and then an update call to the SCFileViewModel
        }

        /// <summary>
        /// Copies range changes made in the chart's scene graph axis back onto the matching
        /// AxisContinuousEntity, so the data model follows the chart.
        /// </summary>
        private void HandleSceneGraphModificationEvent(IEvent eventInformation)
        {
            ModificationEvent       sgEvent = eventInformation as ModificationEvent;
            if (sgEvent != null  &&  sgEvent.Node is AxisContinuous)
            {
                //  We are only interested in SceneGraphAxis that is a proxy to an SC AxisContinuous
                //  because we are interested in range minimum/maximum settings that are not available
                //  on discrete axis settings.  The SceneGraphAxis is visible in the Dynamic Chart
                //  window, but shows the Axis entity in the data model as an analog to the scene graph
                //  node.
                ChartModel chartModel = Addin.GetChartModel(scTreeTableAdapter.View.Workspace);
                if (chartModel.Container == null)   //  this will happen if the Dynamic Chart TabView is never created
                    return;

                using (CurrentContext.AsQueryContext.ContainerReadLock(chartModel.Container))
                {
                    foreach (var axis in ((DataObjectContainer)CurrentContext.AsQueryContext.Project.GetContainerObject(chartModel.Container, SCConstants.MagicKey)).GetDataObjectsByType<AxisContinuousEntity>())
                    {
                        // Finds the entity whose scene graph axis raised the event. Each path ends
                        // the loop, so at most one entity is updated.
                        if (axis.SceneGraphAxis == sgEvent.Node)
                        {
                            if (axis.AutomaticRange)
                                break;  //  do not undo a one time automatic change

                            AxisContinuous axisContinuous = sgEvent.Node as AxisContinuous;
                            // A 0..0 range from the scene graph is treated as no usable range, so
                            // the axis is switched to automatic range.
                            if (axisContinuous.Range.Value.Min == 0  &&  axisContinuous.Range.Value.Max == 0)
                            {                               //  workaround for SceneGraph
                                // The container read lock is lifted while the command runs,
                                // because the command has to write to the same container.
                                using (CurrentContext.AsQueryContext.SuspendContainerLock(chartModel.Container))
                                {
                                    SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, axis.GetDataReference(), "AutomaticRange", true);
                                }
                            }
                            else
                            { 
                                // Reads the values already converted for the data model, so no
                                // second scene graph conversion is applied here.
                                double    axisMinimum = (double)ChartGenerator.GetAxisPropertyValue(CurrentContext.AsQueryContext, axis.GetDataReference(), "RangeMinimum");   //  Do not use axis SceneGraphAxis Conversion, that is already synchronized
                                double    axisMaximum = (double)ChartGenerator.GetAxisPropertyValue(CurrentContext.AsQueryContext, axis.GetDataReference(), "RangeMaximum");

                                using (CurrentContext.AsQueryContext.SuspendContainerLock(chartModel.Container))
                                {
                                    // Not recorded, so this sync-back does not appear in undo
                                    // history. Only values that changed are set, which avoids
                                    // needless modification events.
                                    using (CurrentContext.AsCommandContext.DisableRecording())
                                    {
                                        if (axis.RangeMinimum != axisMinimum)
                                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, axis.GetDataReference(), "RangeMinimum", axisMinimum);
                                        if (axis.RangeMaximum != axisMaximum)
                                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, axis.GetDataReference(), "RangeMaximum", axisMaximum);
                                    }
                                }
                            }
                            break;
                        }
                    }
                }

                //  Changing these values will likely change the values in the Properties tab, so the Properties
                //  tab is regenerated when a convergence chart is selected.
                SCDetailModel detailModel = SCDetailModel.GetSCDetailModel(scTreeTableAdapter.View.Workspace);
                // A single selected convergence chart shows these axis values in the property
                // table, so that table is regenerated.
                if (detailModel.EntityReferences.Count == 1 && detailModel.EntityReferences[0].Type == "ConvergenceChart")
                {
                    RefreshDetailModel();
                }
            }
        }

        /// <summary>
        /// Called when the chart model is marked dirty. Flags the chart view for redraw when that
        /// view exists.
        /// </summary>
        private void ChartModelEventHandler()
        {
            string viewName = Melmedex.MultiphysicsCoupling.Core.Addin.GraphicsFactory.GetChartViewName();
            View dynamicChartView = scTreeTableAdapter.View.Workspace.GetView(viewName, true);

            if (dynamicChartView == null)
                return; // no local view state to update just yet

            dynamicChartView.Dirty = true;
        }
    }
}
