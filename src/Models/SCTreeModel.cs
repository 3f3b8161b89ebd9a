/*
 * Supplies the nodes of the System Coupling tree view: a single root, then children built on
 * demand by node type for setup, solution, participants, regions, data transfers, execution
 * control and solution information. Most nodes get an icon, state and tooltip taken from the
 * validation state and error messages of the data objects they are bound to. GetChildren works
 * from the container in ContainerReference, which RestoreContext reloads from the dictionary that
 * SaveForContext fills. Chart nodes are handed to a chart extension owned by this model. The
 * static helpers keep one model per workspace as custom data.
 */
using System;
using System.Collections.Generic;
using Melmedex.Addins.Infrastructure.StaticHelpers;
using StaticHelpers = Melmedex.Addins.Infrastructure.StaticHelpers;
using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses;
using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.ConcreteClasses;
using Melmedex.Core;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.Core.Locale;
using Melmedex.MultiphysicsCoupling.Core;
using MultiphysicsCouplingAddin = Melmedex.MultiphysicsCoupling.Core.Addin;
using Melmedex.MultiphysicsCoupling.Core.Commands;
using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
using Melmedex.MultiphysicsCoupling.Core.Queries;
using Melmedex.MultiphysicsCoupling.Core.Rules;
using Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI.Chart;
using Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI.Models;
using GUIUtils = Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI.Utils;
using Melmedex.ProjectSchematic;
using Melmedex.UI.Toolkit;
using Melmedex.UI.Views;
using Melmedex.UI.Workspaces;
using Melmedex.Utilities;

namespace Melmedex.MultiphysicsCoupling.GUI.Models
{
    /// <summary>
    /// A read-only tree: drag entry is refused, the drop and move handlers are empty, and copy and
    /// paste are disabled, so the model's work is building nodes and keeping view context.
    /// </summary>
    public class SCTreeModel : TreeModel
    {
        /// <summary>
        /// Returns a new empty list on every read, so no column labels are supplied.
        /// </summary>
        public override List<string> ColumnLabels
        {
            get
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// The container every GetChildren call reads from. While it is null, GetChildren yields
        /// nothing, so no child appears until it is set through the property or by RestoreContext.
        /// </summary>
        DataContainerReference containerReference;
        internal DataContainerReference ContainerReference
        {
            get { return containerReference; }
            set { containerReference = value; }
        }

        /// <summary>
        /// Created once per model and reused across calls, so its LastProject and ChartNodes values
        /// persist between tree refreshes.
        /// </summary>
        SCTreeModelChartExtension chartModelExtension = new SCTreeModelChartExtension();
        internal SCTreeModelChartExtension ChartModelExtension
        {
            get { return chartModelExtension; }
        }

        /// <summary>
        /// Iterator method, so nothing runs until the caller enumerates it; it yields either no
        /// node or exactly one.
        /// </summary>
        public override IEnumerable<TreeNodeInfo> GetRoots(object treeContext)
        {
            var container = treeContext as DataContainerReference;
            // A missing context, a context that is not a container, or a container that is no
            // longer alive gives an empty tree rather than an error.
            if (container == null || !container.IsAlive)
                yield break;

            var containerType = CurrentContext.AsQueryContext.Project.GetContainerType(container);
            // Only the coupling Setup and Solution container types get a tree; any other container
            // type yields no root.
            if (containerType != "Melmedex.MultiphysicsCoupling.Core.Addin:Setup" &&
                containerType != "Melmedex.MultiphysicsCoupling.Core.Addin:Solution")
                yield break;

            // The root is created without a parent tag, and its node type SystemCoupling is the
            // first case that GetChildren expands.
            yield return SCTreeModelUtils.AddNode(null, SCTreeNodeType.SystemCoupling, null, Message.Format("System Coupling"),
                "system_coupling", true);
        }

        /// <summary>
        /// Expands one node by switching on the SCTagInfo attached to it; every level below the
        /// root is produced here. Because this is an iterator, each case runs only as far as the
        /// caller enumerates. Any read lock taken in a using block stays held between yields, until
        /// enumeration leaves the block or the enumerator is disposed.
        /// </summary>
        public override IEnumerable<TreeNodeInfo> GetChildren(TreeNodeInfo parent)
        {
            if (parent == null)
                yield break;

            if (ContainerReference == null)
                yield break;

            // Nodes whose tag is not an SCTagInfo have no children.
            var tagInfo = parent.Tag as SCTagInfo;
            if (tagInfo == null)
                yield break;

            var container = ContainerReference;

            switch (tagInfo.NodeType)
            {
                case SCTreeNodeType.SystemCoupling:
                    {
                        #region Setup Child Node

                        // The root expands to two fixed children, Setup and then Solution.
                        string toolTip = null;
                        string icon = string.Empty;
                        var iconTip = "setup_mpc24x16";
                        var messages = new List<string>();
                        // messages collects the setup validation messages that make up the
                        // tooltip when the state is AttentionRequired.
                        SCRulesManager.CheckSCSetupEntitiesStates(container, messages, new List<string>());

                        // The component state, not the message list, chooses the icon. A state not
                        // matched below keeps an empty icon and a null tooltip.
                        var state = MultiphysicsCouplingAddin.GetComponentState(container);
                        if (state == State.AttentionRequired)
                        {
                            icon = "AttentionRequired24x16";
                            toolTip = string.Empty;
                            // Joining pattern used throughout: each message gets a trailing
                            // newline, then the last newline is cut. For messages "A" and "B" the
                            // text goes "A\nB\n" and then "A\nB". With no messages the tooltip
                            // stays an empty string, not null.
                            foreach (string message in messages)
                                toolTip += message + '\n';
                            if (toolTip.Contains("\n"))
                                toolTip = toolTip.Remove(toolTip.LastIndexOf('\n'));
                        }
                        else if (state == State.RefreshRequired)
                            icon = "RefreshRequired24x16";
                        else if (state == State.Pending || state == State.FinishingCreation)
                            icon = "UpdateRequired24x16";
                        else if (state == State.UpToDate)
                            icon = "UpToDate24x16";

                        // The same text is passed both as the tooltip and as the last argument.
                        yield return SCTreeModelUtils.AddNode(null, SCTreeNodeType.Setup, null, Message.Format("Setup"), iconTip, true, icon, toolTip, state, toolTip);

                        #endregion

                        #region Solution Child Node

                        icon = string.Empty;
                        iconTip = "solution_mpc24x16";
                        // The Solution node's state comes from the paired Solution container found
                        // from this one, not from the current container. Unlike Setup, it has an
                        // Interrupted icon and never gets a tooltip.
                        state = MultiphysicsCouplingAddin.GetComponentState(CommandUtilities.GetOtherCouplingContainer(container, "Solution"));

                        if (state == State.AttentionRequired)
                            icon = "AttentionRequired24x16";
                        else if (state == State.RefreshRequired)
                            icon = "RefreshRequired24x16";
                        else if (state == State.Pending || state == State.FinishingCreation)
                            icon = "UpdateRequired24x16";
                        else if (state == State.UpToDate)
                            icon = "UpToDate24x16";
                        else if (state == State.Interrupted)
                            icon = "Interrupted24x16";

                        yield return SCTreeModelUtils.AddNode(null, SCTreeNodeType.Solution, null, Message.Format("Solution"), iconTip, true, icon, null, state, null);
                        #endregion

                        break;
                    }

                // Setup expands to Analysis Settings, Participants, Data Transfers and Execution
                // Control, in that order.
                case SCTreeNodeType.Setup:
                    {
                        #region Analysis Settings Node

                        var dataRef = StaticHelpers.ProjectSchematicHelper.GetDataReferencesByType(CurrentContext.AsQueryContext, container, "AnalysisSettings").TryFirst();
                        string icon = string.Empty;
                        var iconTip = "analysis24x16";
                        string description = null;

                        var messages = new List<string>();

                        var state = State.UpToDate;

                        AnalysisSettingsEntity settings;
                        // The settings are read under a lock on the container of the settings
                        // reference. The bound object stays in settings after the lock is released
                        // because the Participants label below uses it.
                        using (CurrentContext.AsQueryContext.ContainerReadLock(dataRef.Container))
                        {
                            settings = CurrentContext.AsQueryContext.Project.TryBind<AnalysisSettingsEntity>(dataRef);

                            state = settings.ObjectState;

                            if (state == State.AttentionRequired)
                            {
                                icon = "AttentionRequired24x16";
                                description = string.Empty;

                                // Only the error texts, the dictionary values, go into the
                                // description; the keys are not used here.
                                foreach (string message in settings.Errors.Values)
                                    description += message + '\n';
                                if (description.Contains("\n"))
                                    description = description.Remove(description.LastIndexOf('\n'));
                            }
                        }

                        yield return SCTreeModelUtils.AddNode(null, SCTreeNodeType.AnalysisInformation, dataRef, Message.Format("Analysis Settings"), iconTip, true, icon, description, state, description);
                        #endregion

                        var name = Message.Format("Participants");

                        // The label gets a Beta suffix when FluentOnlyParticipants returns true
                        // for the participant objects held in the settings' container.
                        if (ValidationRules.FluentOnlyParticipants(settings.Container.GetDataObjectsByType<SystemCouplingParticipant>()))
                        {
                            name = Message.Format("Participants (Beta)");
                        }

                        // The Participants folder has no data reference; its children are looked
                        // up again from the container in the Participants case.
                        yield return SCTreeModelUtils.AddNode(null, SCTreeNodeType.Participants, null, name, "folder24x16", true);

                        #region Data Transfers

                        icon = string.Empty;
                        iconTip = "folder24x16";
                        description = null;

                        messages = new List<string>();

                        // The data transfer folder's state comes from a rules check over the whole
                        // container rather than from one bound object. The messages that check
                        // fills become the tooltip.
                        state = SCRulesManager.GetInstance().ValidateDataTransfers(container, messages, new List<string>());
                        if (state == State.AttentionRequired)
                        {
                            icon = "AttentionRequired24x16";
                            description = string.Empty;
                            foreach (string message in messages)
                                description += message + '\n';
                            if (description.Contains("\n"))
                                description = description.Remove(description.LastIndexOf('\n'));
                        }

                        yield return SCTreeModelUtils.AddNode(null, SCTreeNodeType.DataTransfers, null, Message.Format("Data Transfers"), iconTip, true, icon, description, state, description);

                        #endregion

                        #region Execution Control Node

                        icon = string.Empty;
                        state = State.UpToDate;
                        // The Execution Control node shows the state and errors of the
                        // intermediate result file output controls. The node itself is bound to
                        // the execution control settings reference, which is looked up afterwards.
                        dataRef = StaticHelpers.ProjectSchematicHelper.GetDataReferencesByType(CurrentContext.AsQueryContext, container, "IntermediateResultFilesOutputControls").TryFirst();
                        description = string.Empty;

                        using (CurrentContext.AsQueryContext.ContainerReadLock(container))
                        {
                            var intermediateFilesOutputSettings = CurrentContext.AsQueryContext.Project.TryBind<IntermediateResultFilesOutputControls>(dataRef);
                            state = intermediateFilesOutputSettings.ObjectState;

                            if (state == State.AttentionRequired)
                            {
                                icon = "AttentionRequired24x16";
                                description = string.Empty;

                                // Iterates the error keys and looks each one up, so the text lists
                                // the error values in the dictionary's enumeration order.
                                foreach (string message in intermediateFilesOutputSettings.Errors.Keys)
                                    description += intermediateFilesOutputSettings.Errors[message] + '\n';

                                if (description.Contains("\n"))
                                    description = description.Remove(description.LastIndexOf('\n'));
                            }
                        }

                        DataReference auxDataRef = StaticHelpers.ProjectSchematicHelper.GetDataReferencesByType(CurrentContext.AsQueryContext, container, "ExecutionControlSettings").TryFirst();
                        yield return SCTreeModelUtils.AddNode(null, SCTreeNodeType.ExecutionControl, auxDataRef, Message.Format("Execution Control"), "new_control24x16", true, icon, description, state, description);
                        #endregion
                        break;
                    }

                // Adds one node per participant reference, in the order GetParticipants returns
                // them. If the connections reference or object is not found, the folder stays
                // empty.
                case SCTreeNodeType.Participants:
                    {
                        #region Get Participants

                        var dataRef = StaticHelpers.ProjectSchematicHelper.GetDataReferencesByType(CurrentContext.AsQueryContext, container, "CouplingPartcipantConnectionsDataObject").TryFirst();
                        if (dataRef != null)
                        {
                            var participantConnections = CurrentContext.AsQueryContext.Project.TryBind<ParticipantConnectionsDataObject>(dataRef);
                            if (participantConnections != null)
                            {
                                DataReferenceSet participantReferences = participantConnections.GetParticipants();
                                foreach (var participantDataRef in participantReferences)
                                {
                                    var currentParticipant = QueryHelper.GetDataObjectFromReference<SystemCouplingParticipant>(CurrentContext.AsQueryContext, participantDataRef);
                                    // Participant nodes take the folder's tag as their parent and
                                    // keep their own data reference, so the Participant and
                                    // Regions cases can reach the participant.
                                    yield return SCTreeModelUtils.AddNode(tagInfo, SCTreeNodeType.Participant,
                                        participantDataRef, currentParticipant.DisplayText,
                                        GUIUtils.GetIconForParticipant(participantDataRef),
                                        true);
                                }
                            }
                        }
                        #endregion

                        break;
                    }

                case SCTreeNodeType.Participant:
                    {
                        #region Regions

                        // Each participant has a single Regions folder, which carries the
                        // participant's data reference forward to the Regions case.
                        yield return SCTreeModelUtils.AddNode(null, SCTreeNodeType.Regions, tagInfo.DataReference,
                            Message.Format("Regions"),
                            "folder", true);
                        #endregion

                        break;
                    }

                case SCTreeNodeType.Regions:
                    {
                        #region Regions data sorting

                        // The region references are copied into a new list so they can be sorted
                        // by display name without reordering the participant's own collection.
                        List<DataReference> regionDataRefs = new List<DataReference>(
                            QueryHelper.GetDataObjectFromReference<SystemCouplingParticipant>(CurrentContext.AsQueryContext, tagInfo.DataReference).RegionReferences);

                        regionDataRefs.Sort(GUIUtils.CompareDataReferencesByDisplayName);

                        #endregion
                        // Regions are bound under a read lock on the participant's container, and
                        // the lock is held between yields.
                        using (CurrentContext.AsQueryContext.ContainerReadLock(tagInfo.DataReference.Container))
                        {
                            foreach (var regionDataRef in regionDataRefs)
                            {
                                var scRegion = QueryHelper.GetDataObjectFromReference<SystemCouplingRegion>(CurrentContext.AsQueryContext, regionDataRef);
                                // Regions that fail the topology check are left out, so a
                                // participant can show fewer regions than it references.
                                if (CouplingUtilities.IsValidTopology(scRegion))
                                    yield return SCTreeModelUtils.AddNode(tagInfo, SCTreeNodeType.Region, regionDataRef, scRegion.DisplayText, GUIUtils.GetIconForRegion(scRegion.Topology), true);
                            }
                        }
                        break;
                    }

                case SCTreeNodeType.DataTransfers:
                    {
                        #region DataTransferList

                        var dataTransferRefs = StaticHelpers.ProjectSchematicHelper.GetDataReferencesByType(CurrentContext.AsQueryContext, container, "DataTransfer");

                        // The lock is taken on ContainerReference, the same container the transfer
                        // references were read from.
                        using (CurrentContext.AsQueryContext.ContainerReadLock(ContainerReference))
                        {
                            foreach (var dataTransferRef in dataTransferRefs)
                            {
                                DataTransferEntity dataTransferEntity = CurrentContext.AsQueryContext.Project.TryBind<DataTransferEntity>(dataTransferRef);

                                State state = dataTransferEntity.ObjectState;

                                string toolTip = null;
                                string displayName = dataTransferEntity.DisplayText;
                                string icon = string.Empty;

                                // Suppression takes precedence over attention for the icon. A
                                // suppressed transfer never shows the attention icon, although its
                                // state is still passed to the node.
                                if (dataTransferEntity.IsSuppressed)
                                    icon = "Suppress24x16";
                                else if (dataTransferEntity.ObjectState == State.AttentionRequired)
                                    icon = "AttentionRequired24x16";

                                // Errors come first in the tooltip, then messages after one
                                // newline separator. With one error "E" and one message "M", the
                                // text becomes "E", then "E\n", then "E\nM\n", and finally "E\nM".
                                if (dataTransferEntity.Errors.Count > 0)
                                {
                                    toolTip = string.Empty;
                                    foreach (string message in dataTransferEntity.Errors.Keys)
                                    {
                                        toolTip += dataTransferEntity.Errors[message] + '\n';
                                    }
                                    if (toolTip.Contains("\n"))
                                        toolTip = toolTip.Remove(toolTip.LastIndexOf('\n'));
                                }
                                if (dataTransferEntity.Messages.Count > 0)
                                {
                                    if (toolTip == null)
                                        toolTip = string.Empty;
                                    if (toolTip != string.Empty)
                                        toolTip += '\n';
                                    foreach (string message in dataTransferEntity.Messages.Keys)
                                    {
                                        toolTip += dataTransferEntity.Messages[message] + '\n';
                                        // The Beta and Expert marks depend on the message key,
                                        // compared without regard to case, and apply only to
                                        // transfers that are not suppressed. A mark is applied
                                        // once for each matching key.
                                        if (message.ToUpperInvariant().Contains("BETA") && !dataTransferEntity.IsSuppressed)
                                        {
                                            displayName = GUIUtils.MarkAsBeta(displayName);
                                        }
                                        if (message.ToUpperInvariant().Contains("EXPERT") && !dataTransferEntity.IsSuppressed)
                                        {
                                            displayName = GUIUtils.MarkAsExpert(displayName);
                                        }
                                    }
                                    if (toolTip.Contains("\n"))
                                        toolTip = toolTip.Remove(toolTip.LastIndexOf('\n'));
                                }

                                var node = SCTreeModelUtils.AddNode(tagInfo, SCTreeNodeType.DataTransfer, dataTransferRef, displayName, "transferdata24x16", false, icon, toolTip, state, toolTip);
                                // A suppressed transfer stays listed but is drawn struck through.
                                if (dataTransferEntity.IsSuppressed)
                                    node.FontStrikeOut = true;

                                yield return node;
                            }
                        }
                        #endregion

                        break;
                    }

                case SCTreeNodeType.ExecutionControl:
                    {
                        // Co-simulation participants are counted only up to two, because the only
                        // question below is whether there is more than one.
                        int numberofCosimParticipants = 0;
                        var auxDataRef = StaticHelpers.ProjectSchematicHelper.GetDataReferencesByType(CurrentContext.AsQueryContext, container, "CouplingPartcipantConnectionsDataObject").TryFirst();
                        if (auxDataRef != null)
                        {
                            var participantConnections = CurrentContext.AsQueryContext.Project.TryBind<ParticipantConnectionsDataObject>(auxDataRef);

                            if (participantConnections != null)
                            {
                                foreach (var participantRef in participantConnections.GetParticipants())
                                {
                                    var participant = QueryHelper.GetDataObjectFromReference<SystemCouplingParticipant>(CurrentContext.AsQueryContext, participantRef);
                                    if (participant is SystemCouplingCoSimulationParticipant)
                                    {
                                        ++numberofCosimParticipants;
                                        if (numberofCosimParticipants > 1)
                                            break;
                                    }
                                }
                            }
                        }



                        var executionSettingsDataref = StaticHelpers.ProjectSchematicHelper.GetDataReferencesByType(CurrentContext.AsQueryContext, container, "ExecutionControlSettings").TryFirst();
                        var engineVersion = DataModelHelper.GetProperty<int>(CurrentContext.AsQueryContext, executionSettingsDataref, "EngineVersion");
                        // Participant Sequence appears only when there is more than one
                        // co-simulation participant and the EngineVersion property equals 1.
                        // Expert Settings and Intermediate Restart Data Output are listed in every
                        // case.
                        if (numberofCosimParticipants > 1 && engineVersion == 1)
                        {

                            #region Participant Sequence

                            var seqDataRef = StaticHelpers.ProjectSchematicHelper.GetDataReferencesByType(CurrentContext.AsQueryContext, container, "SequenceControl").TryFirst();
                            yield return SCTreeModelUtils.AddNode(tagInfo, SCTreeNodeType.SequenceControls, seqDataRef, Message.Format("Participant Sequence"), "new_control24x16", true);
                            #endregion
                        }
                        auxDataRef = StaticHelpers.ProjectSchematicHelper.GetDataReferencesByType(CurrentContext.AsQueryContext, container, "ExpertSettings").TryFirst();

                        #region Expert Settings

                        yield return SCTreeModelUtils.AddNode(tagInfo, SCTreeNodeType.ExpertSettings, auxDataRef, Message.Format("Expert Settings"), "new_control24x16", true);
                        #endregion

                        #region Intermediate Restart Data Output

                        auxDataRef = StaticHelpers.ProjectSchematicHelper.GetDataReferencesByType(CurrentContext.AsQueryContext, container, "IntermediateResultFilesOutputControls").TryFirst();

                        string icon = string.Empty;
                        string toolTip = null;
                        State state = State.UpToDate;
                        // Uses the same lock, state and error-joining steps as the Execution
                        // Control node in the Setup case, so both nodes report the same state and
                        // text for these controls.
                        using (CurrentContext.AsQueryContext.ContainerReadLock(auxDataRef.Container))
                        {
                            var intermediateFilesOutputSettings = CurrentContext.AsQueryContext.Project.TryBind<IntermediateResultFilesOutputControls>(auxDataRef);
                            state = intermediateFilesOutputSettings.ObjectState;

                            if (state == State.AttentionRequired)
                            {
                                toolTip = string.Empty;
                                icon = "AttentionRequired24x16";
                                foreach (string message in intermediateFilesOutputSettings.Errors.Keys)
                                    toolTip += intermediateFilesOutputSettings.Errors[message] + '\n';
                                if (toolTip.Contains("\n"))
                                    toolTip = toolTip.Remove(toolTip.LastIndexOf('\n'));
                            }
                        }

                        yield return SCTreeModelUtils.AddNode(tagInfo, SCTreeNodeType.IntermediateResultFilesOutputControls, auxDataRef, Message.Format("Intermediate Restart Data Output"), "new_control24x16", true, icon, toolTip, state, toolTip);
                        #endregion

                        break;
                    }

                // Solution expands to Solution Information and Chart Monitors; neither of them has
                // a data reference.
                case SCTreeNodeType.Solution:
                    {
                        #region Solution Information

                        yield return SCTreeModelUtils.AddNode(tagInfo, SCTreeNodeType.LogFile, null, Message.Format("Solution Information"), "filemonitor", true);
                        #endregion

                        yield return SCTreeModelUtils.AddNode(tagInfo, SCTreeNodeType.ChartMonitors, null, Message.Format("Chart Monitors"), "filemonitor", true);
                        break;
                    }

                case SCTreeNodeType.ChartMonitors:
                case SCTreeNodeType.ChartMonitor:
                    {
                        // The extension receives the current container before every expansion, so
                        // a container restored or changed since the last call is picked up. Both
                        // chart node types are expanded there.
                        chartModelExtension.ContainerReference = containerReference;
                        var children = chartModelExtension.GetChildren(parent);
                        foreach (var child in children)
                            yield return child;
                        break;
                    }

                case SCTreeNodeType.LogFile:
                    {
                        #region Retreive Solution Information

                        // Solution information lives in the paired Solution container, so the
                        // lookup and the read lock both use that container instead of
                        // ContainerReference.
                        var solutionContainerRef = CommandUtilities.GetOtherCouplingContainer(container, "Solution");

                        var solutionInformationDataRefs = StaticHelpers.ProjectSchematicHelper.GetDataReferencesByType(CurrentContext.AsQueryContext, solutionContainerRef, "SolutionInformation");

                        using (CurrentContext.AsQueryContext.ContainerReadLock(solutionContainerRef))
                        {
                            foreach (var dataRef in solutionInformationDataRefs)
                            {
                                var solutionEntity = CurrentContext.AsQueryContext.Project.TryBind<SolutionInformationEntity>(dataRef);
                                var node = SCTreeModelUtils.AddNode(tagInfo, SCTreeNodeType.SolutionInformation, dataRef, solutionEntity.DisplayText, "filemonitor", false);
                                // These nodes are marked editable while the application is busy;
                                // no other node here sets this.
                                node.CanEditDuringBusy = true;
                                yield return node;
                            }
                        }
                        #endregion

                        break;
                    }
            }
        }

        public override void OnDragDrop(DragEventArgs args, View view, TreeNodeInfo nodeAtMouse)
        {
        }

        public override bool OnDragEnter(DragEventArgs args, View view, TreeNodeInfo nodeAtMouse)
        {
            // Refusing every drag entry, together with the empty drop and move handlers, keeps
            // drag and drop out of this tree.
            return false;
        }

        public override void OnDragMove(DragEventArgs args, View view, TreeNodeInfo nodeAtMouse)
        {
        }

        // This is UI hook model for treeGrid
        // <summary>
        // Suppresses the Copy option.
        // </summary>
        public override void GetCopyOption(TreeModelClipboardOperationArgs args)
        {
            // Set for every node, since args is not otherwise inspected.
            args.AllowedOperation = ClipboardOption.None;
        }

        // This is UI hook model for treeGrid
        // <summary>
        // Suppresses the Paste option, since this tree model does not support paste functionality.
        // </summary>
        public override void GetPasteOption(TreeModelClipboardOperationArgs args)
        {
            args.AllowedOperation = ClipboardOption.None;
        }

        internal static SCTreeModel GetSCTreeModel(Workspace workspace)
        {
            // A null workspace falls back to the current workspace's custom data.
            if (workspace == null)
                return Workspace.GetCurrentCustomData<SCTreeModel>(string.Empty);
            else
                return workspace.GetCustomData<SCTreeModel>(string.Empty);
        }

        internal static void SetSCTreeModel(Workspace workspace, SCTreeModel value)
        {
            // Counterpart of GetSCTreeModel, with the same fallback to the current workspace when
            // the workspace is null.
            if (workspace == null)
                Workspace.AttachCustomDataToCurrentWorkspace<SCTreeModel>(value);
            else
                workspace.AttachCustomData<SCTreeModel>(value);
        }

        internal static void RemoveSCTreeModel(Workspace workspace)
        {
            // Returns early when no model is attached, so removal is attempted only for a stored
            // model.
            if (GetSCTreeModel(workspace) == null)
                return;
            if (workspace == null)
                Workspace.RemoveCustomDataFromCurrentWorkspace<SCTreeModel>();
            else
                workspace.RemoveCustomData<SCTreeModel>();
        }

        protected override void AdjustUIState(View view, bool forModelHook)
        {
            base.AdjustUIState(view, forModelHook);
            // When the project name differs from the one last recorded, every known chart node is
            // collapsed. The name is then recorded, so later calls leave chart nodes alone until
            // another project name appears.
            if (CurrentContext.AsQueryContext.Project.FileManager.ProjectName != chartModelExtension.LastProject)
            {
                foreach (var chartRef in chartModelExtension.ChartNodes)
                {
                    UIState.SetNodeCollapsedState(chartRef, TreeViewUIState.NodeCollapsedState.Collapsed, true);
                }
            }
            chartModelExtension.LastProject = CurrentContext.AsQueryContext.Project.FileManager.ProjectName;

        }

        protected override void SaveForContext(View view, IDictionary<string, object> dict)
        {
            // The container is saved only when it is set; RestoreContext treats a missing entry as
            // having no container.
            if (ContainerReference != null)
                dict["Container"] = ContainerReference;

            base.SaveForContext(view, dict);
        }

        protected override void RestoreContext(View view, IDictionary<string, object> dict)
        {
            // A restore never keeps an old container. A missing entry, or a saved container that
            // is no longer alive, leaves containerReference null, and GetChildren then yields
            // nothing.
            if (dict.ContainsKey("Container"))
            {
                DataContainerReference localDataContainerReference = dict["Container"] as DataContainerReference;
                if (localDataContainerReference.IsAlive)
                    containerReference = localDataContainerReference;
                else
                    containerReference = null;
            }
            else
                containerReference = null;

            base.RestoreContext(view, dict);
        }
    }
}
