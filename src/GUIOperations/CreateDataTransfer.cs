/*
 * Two ribbon and context-menu operations for the coupling setup: one creates data transfers from
 * the current selection, the other registers a chosen solution file. For data transfers,
 * GuiItemCallBack decides visibility from the Property view or Data view selection, and Invoke
 * routes to the matching Process method by the active view's model. Every path fills a six-slot
 * reference array indexed by the constants below and hands it to CallCreateDataTransferCommand.
 * That method names the entity uniquely, runs the core create command and sets the display text.
 * Region pairs go through ProcessTwoRegions and CreateMultiTransfers, which create one transfer
 * per matched variable pair and then validate them.
 */
using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses;
using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.ConcreteClasses;
using Melmedex.Core;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.Core.Locale;
using Melmedex.MultiphysicsCoupling.Core;
using Melmedex.MultiphysicsCoupling.Core.Commands;
using Melmedex.MultiphysicsCoupling.Core.Core;
using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
using Melmedex.MultiphysicsCoupling.Core.Queries;
using Melmedex.MultiphysicsCoupling.Core.Rules;
using Melmedex.MultiphysicsCoupling.GUI.Models;
using Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI;
using Melmedex.UI;
using Melmedex.UI.Attributes;
using Melmedex.UI.Interfaces;
using Melmedex.UI.Toolkit;
using Melmedex.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SystemIO = System.IO;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    /// <summary>
    /// GUI operation for creating a data transfer
    /// </summary>
    [GuiOperation("Create Data Transfer", ImageName = "transferdata")]
    [ContextMenuEntry(Priority = 30.80f)]
    [Preferences("Create Data Transfer")]
    [Visibility(ToolbarRibbon = true, Menu = true, TreeContext = true)]
    public class CreateDataTransfer : IGuiOperation, IGuiOperationContainer
    {
        /// <summary>
        /// Slot indexes into the six-element reference array shared by every Process method.
        /// CallCreateDataTransferCommand reads the slots in this order, and any slot left null is
        /// passed to the core create command as null.
        /// </summary>
        internal const int SOURCEPARTICIPANT = 0; 
        internal const int SOURCEREGION = 1; 
        internal const int SOURCEVARIABLE = 2; 
        internal const int TARGETPARTICIPANT = 3; 
        internal const int TARGETREGION = 4; 
        internal const int TARGETVARIABLE = 5;        

        /// <summary>
        /// GUI Operation entry point
        /// </summary>
        /// <param name="context"></param>
        public void Invoke(GuiOperationContext context)
        {
            // Get container reference
            DataContainerReference containerRef = SCTreeModel.GetSCTreeModel(context.Workspace).ContainerReference;
            // Only the Property view and Data view models are handled; with any other active model
            // Invoke does nothing.
            if (context.Workspace.ActiveView.Model is SCDetailModel)
            {
                ProcessSelectionsForPropertyView(context, containerRef);
            }
            else if(context.Workspace.ActiveView.Model is SCTreeTableAdapter)
            {
                ProcessSelectionsForDataView(context, containerRef);
            }
        }

        /// <summary>
        /// Calculate whether operations should be shown or enabled
        /// </summary>
        /// <param name="context"></param>
        public void GuiItemCallBack(GuiInformationContext context)
        {
            // Any model other than the Property view's detail model falls through to the Data view
            // check, which only acts when the active view is a DataView.
            if(context.Workspace.ActiveView.Model is SCDetailModel)
            {
                ShouldEnableForPropertyView(context);
            }
            else
            {
                ShouldEnableForDataView(context);
            }
        }

        /// <summary>
        /// Shows the operation only for a single selected input or output variable or sub-node in
        /// the Property view. If no Property view is found, Visible and Enabled are left as the
        /// caller had them.
        /// </summary>
        internal static void ShouldEnableForPropertyView(GuiInformationContext context)
        {
            PropertyView propertyView = context.Workspace.GetView("Property", true) as PropertyView;
            if (propertyView != null)
            {
                // Hidden by default, so an empty, multiple or other-typed selection leaves the
                // operation off.
                context.Visible = context.Enabled = false;
                UISelection<SCDetailTag> selection = propertyView.GetSelection<SCDetailTag>();
                if (selection != null)
                {
                    if (selection.Items.Count == 1)
                    {
                        var selectionType = selection.Items[0].SelectionType;
                        if (selectionType == ESelectionType.eOutputVariable || selectionType == ESelectionType.eOutputSubNode ||
                            selectionType == ESelectionType.eInputVariable || selectionType == ESelectionType.eInputSubNode)
                        {
                            context.Visible = context.Enabled = true;
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Valid selections are one DataTransfers or Region node, or two compatible regions. When
        /// IsBeta returns true, more than two regions spread across exactly two participants also
        /// qualify. If the active view is not a DataView, the flags are not touched.
        /// </summary>
        internal static void ShouldEnableForDataView(GuiInformationContext context)
        {
            // Figure out if DataView is active
            DataView dataView = context.Workspace.ActiveView as DataView;
            if (dataView != null)
            {
                context.Visible = context.Enabled = false;
                // Get the selection from the DataView
                UISelection<SCTagInfo> selection = dataView.GetSelection<SCTagInfo>();
                if (selection != null)
                {
                    if (selection.Items.Count == 1)
                    {
                        if (selection.Items[0].NodeType == SCTreeNodeType.DataTransfers || selection.Items[0].NodeType == SCTreeNodeType.Region)
                        {
                            context.Visible = context.Enabled = true;
                        }
                        
                    }
                    else if (selection.Items.Count == 2)
                    {
                        // Figure out if right-click/operation should be valid based on selection(s)

                        // If both the selections are regions 
                        bool isSelectionValid = false;
                        // Two regions qualify only if they belong to different participants, the
                        // participants are not both static-data types, and both regions report the
                        // same Topology. For example, two regions under one participant, or a pair
                        // with differing topologies, leaves the operation hidden.
                        if (selection.Items[0].NodeType == SCTreeNodeType.Region &&
                            selection.Items[1].NodeType == SCTreeNodeType.Region)
                        {
                            // The regions have to have the same topology and their
                            // parents cannot be the same.  If both the parents are
                            // category participants, fail as well
                            List<SystemCouplingRegion> regions = new List<SystemCouplingRegion>();
                            // Bind to SystemCouplingRegion
                            regions.Add(CurrentContext.AsCommandContext.Project.TryBind<SystemCouplingRegion>(selection.Items[0].DataReference));
                            regions.Add(CurrentContext.AsCommandContext.Project.TryBind<SystemCouplingRegion>(selection.Items[1].DataReference));
                            DataReference[] participantReferences = new DataReference[2];
                            participantReferences[0] = selection.Items[0].Parent.DataReference;
                            participantReferences[1] = selection.Items[1].Parent.DataReference;
                            if (!participantReferences[0].Equals(participantReferences[1]))
                            {
                                bool calculateData = true;
                                // ProcessTwoRegions refuses any pair in which neither participant
                                // is a co-simulation type, which covers this static-static case.
                                if (IsStaticParticipantType(participantReferences[0]) && IsStaticParticipantType(participantReferences[1]))
                                {
                                    calculateData = false;
                                }
                                if (calculateData && regions[0].Topology == regions[1].Topology)
                                {
                                    isSelectionValid = true;
                                }
                            }
                        }
                        context.Visible = context.Enabled = isSelectionValid;
                    }
                    else if (selection.Items.Count > 2)
                    {
                        bool isSelectionValid = false;
                        // Selections of more than two items are offered only when IsBeta returns
                        // true.
                        if (Melmedex.MultiphysicsCoupling.Core.Utilities.IsBeta())
                        {
                            if (AllTagsAreRegions(selection))
                            {
                                // Collects distinct parent participants with a linear Equals scan,
                                // keeping first-seen order. For example, regions A1, A2 and B1
                                // under participants A and B give [A, B] and pass, while regions
                                // under a third participant fail the count check.
                                List<DataReference> participantReferences = new List<DataReference>();
                                foreach(SCTagInfo item in selection)
                                {
                                    DataReference parentReference = item.Parent.DataReference;
                                    bool isUnique = true;
                                    foreach(DataReference itemRef in participantReferences)
                                    {
                                        if (itemRef.Equals(parentReference))
                                        {
                                            isUnique = false; break;
                                        }
                                    }
                                    if(isUnique)
                                    {
                                        participantReferences.Add(item.Parent.DataReference);
                                    }
                                }
                                if(participantReferences.Count == 2)
                                {
                                    isSelectionValid = true;
                                }
                            }

                        }
                        // The label is changed to mark the beta variant only when the selection
                        // passes.
                        if (isSelectionValid)
                        {
                            context.Visible = true;
                            context.Enabled = true;
                            context.Text = "Create Data Transfer (Beta)";
                        }
                        else
                        {
                            context.Visible = false;
                            context.Enabled = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a one-sided transfer from the variable selected in the Property view. An output
        /// variable or sub-node fills the source variable slot; any other selection type fills the
        /// target variable slot. The region and participant slots for that side are filled only if
        /// the Data view has a single Region node selected, and the remaining slots stay null.
        /// </summary>
        internal static void ProcessSelectionsForPropertyView(GuiOperationContext context,  DataContainerReference container)
        {
            var transferReferences = new Melmedex.Core.DataModel.DataReference[6];
            var propertyView = context.Workspace.GetView("Property", true) as PropertyView;
            if (propertyView != null)
            {
                var selection = propertyView.GetSelection<SCDetailTag>();
                if (selection != null)
                {
                    if (selection.Items.Count == 1)
                    {
                        var dataView = context.Workspace.GetView("Data", true) as DataView;
                        if (selection.Items[0].SelectionType == ESelectionType.eOutputVariable || selection.Items[0].SelectionType == ESelectionType.eOutputSubNode)
                        {
                            transferReferences[SOURCEVARIABLE] = selection.Items[0].Reference;
                            if (dataView != null)
                            {
                                var regionTag = dataView.GetSingleUISelection<SCTagInfo>();
                                if (regionTag != null && regionTag.NodeType == SCTreeNodeType.Region)
                                {
                                    transferReferences[SOURCEREGION] = regionTag.DataReference;
                                    transferReferences[SOURCEPARTICIPANT] = regionTag.Parent.DataReference;
                                }
                            }
                        }
                        else
                        {
                            transferReferences[TARGETVARIABLE] = selection.Items[0].Reference;
                            if (dataView != null)
                            {
                                var regionTag = dataView.GetSingleUISelection<SCTagInfo>();
                                if (regionTag != null && regionTag.NodeType == SCTreeNodeType.Region)
                                {
                                    transferReferences[TARGETREGION] = regionTag.DataReference;
                                    transferReferences[TARGETPARTICIPANT] = regionTag.Parent.DataReference;
                                }
                            }
                        }

                        // Runs even when no region tag was found, so the transfer is then created
                        // with only the variable slot set.
                        CallCreateDataTransferCommand(context.CommandContext, container, transferReferences);
                    }
                }
            }
        }

        /// <summary>
        /// Returns without effect when there is no Data view or no selection; otherwise it
        /// dispatches on the number of selected items.
        /// </summary>
        internal static void ProcessSelectionsForDataView(GuiOperationContext context, DataContainerReference container)
        {
            var transferReferences = new Melmedex.Core.DataModel.DataReference[6];

            var dataView = context.Workspace.GetView("Data", true) as DataView;
            if (dataView == null)
            {
                return;
            }
            // Extract selections from data view
            UISelection<SCTagInfo> selection = dataView.GetSelection<SCTagInfo>();
            if (selection == null)
            {
                return;
            }

            if (selection.Items.Count == 1) // possible Source or Target scenario
            {
                // Figure out if the node is Region or DataTransfer
                if (selection.Items[0].NodeType == SCTreeNodeType.Region)
                {
                    // A region with input variables is offered as target, and one with output
                    // variables as source; if it has both, two transfers are created, one per
                    // direction.
                    if (GetVariables.InvokeAndWait(CurrentContext.AsQueryContext, selection.Items[0].DataReference, InputOutput.I).Count > 0)
                    {
                        transferReferences[SOURCEPARTICIPANT] = null;
                        transferReferences[SOURCEREGION] = null;
                        transferReferences[SOURCEVARIABLE] = null;
                        transferReferences[TARGETREGION] = selection.Items[0].DataReference;
                        transferReferences[TARGETPARTICIPANT] = selection.Items[0].Parent.DataReference;
                        transferReferences[TARGETVARIABLE] = null;
                        CallCreateDataTransferCommand(context.CommandContext, container, transferReferences);
                    }
                    // This check is independent of the input query above, so a region with both
                    // kinds of variables yields two transfers, and one with neither yields none.
                    if (GetVariables.InvokeAndWait(CurrentContext.AsQueryContext, selection.Items[0].DataReference, InputOutput.O).Count > 0)
                    {
                        // Every slot is reset here because the array still holds the target-side
                        // values from the call above.
                        transferReferences[SOURCEPARTICIPANT] = selection.Items[0].Parent.DataReference;
                        transferReferences[SOURCEREGION] = selection.Items[0].DataReference;
                        transferReferences[SOURCEVARIABLE] = null;
                        transferReferences[TARGETREGION] = null;
                        transferReferences[TARGETPARTICIPANT] = null;
                        transferReferences[TARGETVARIABLE] = null;
                        CallCreateDataTransferCommand(context.CommandContext, container, transferReferences);
                    }
                }
                else if (selection.Items[0].NodeType == SCTreeNodeType.DataTransfers) // Add a new data transfer
                {
                    // With the DataTransfers folder selected, all six slots are still null, so the
                    // transfer is created with no endpoints.
                    CallCreateDataTransferCommand(context.CommandContext, container, transferReferences);
                }
            }
            else if (selection.Items.Count == 2)
            {
                // Two selected items go straight to ProcessTwoRegions; the callback has already
                // required them to be regions of compatible participants.
                ProcessTwoRegions(context, container, selection.Items[0], selection.Items[1]);
            }
            else // must be Beta, multiple region selections
            {
                // This branch uses the callback's beta check, which admits only region selections
                // under exactly two distinct participants, so participants[0] and participants[1]
                // both exist.
                List<DataReference> participants = new List<DataReference>();
                foreach (SCTagInfo item in selection)
                {
                    DataReference parentReference = item.Parent.DataReference;
                    bool isUnique = true;
                    foreach (DataReference itemRef in participants)
                    {
                        if (itemRef.Equals(parentReference))
                        {
                            isUnique = false; break;
                        }
                    }
                    if (isUnique)
                    {
                        participants.Add(item.Parent.DataReference);
                    }
                }

                // Groups the selected regions by parent participant so that each region of the
                // first participant is paired with each region of the second. For example, 2
                // regions under A and 3 under B give 6 ProcessTwoRegions calls.
                Dictionary<DataReference, List<SCTagInfo>> persToTagInfo =
                    new Dictionary<DataReference, List<SCTagInfo>>();

                persToTagInfo.Add(participants[0], new List<SCTagInfo>());
                persToTagInfo.Add(participants[1], new List<SCTagInfo>());

                foreach(SCTagInfo region in selection)
                {
                    persToTagInfo[region.Parent.DataReference].Add(region);
                }

                foreach(var region1 in persToTagInfo[participants[0]])
                {
                    foreach (var region2 in persToTagInfo[participants[1]])
                    {
                        ProcessTwoRegions(context, container, region1, region2);
                    }
                }

            }
        }

        /// <summary>
        /// Decides transfer direction from the participant types and creates one transfer per
        /// matched variable pair. When both participants are co-simulation types, transfers run
        /// both ways. When only one is, the other participant is the source and the co-simulation
        /// one is the target. When neither is, or when no variables match in any allowed direction,
        /// a UserReadableFailureException is thrown.
        /// </summary>
        internal static void ProcessTwoRegions(GuiOperationContext context, DataContainerReference container, SCTagInfo region1tag, SCTagInfo region2tag)
        {
            var transferReferences = new Melmedex.Core.DataModel.DataReference[6];
            DataReference[] participantReferences = new DataReference[2];
            participantReferences[0] = region1tag.Parent.DataReference;
            participantReferences[1] = region2tag.Parent.DataReference;
            bool[] isCoSim = new bool[] { true, true };
            if (!IsCoSimulationType(participantReferences[0]))
            {
                isCoSim[0] = false;
            }
            if (!IsCoSimulationType(participantReferences[1]))
            {
                isCoSim[1] = false;
            }
            // In steady/transient distinction, steady is considered static
            // and co-sim is considered flexible
            // 1. Both are flexible
            // 2. P1 is flexible, P2 is static
            // 3. P1 is static, P2 is flexible
            // 4. Both are static
            int transferCount = 0;
            if (isCoSim[0] && isCoSim[1]) // case 1
            {
                transferReferences[SOURCEPARTICIPANT] = participantReferences[0];
                transferReferences[SOURCEREGION] = region1tag.DataReference;
                transferReferences[TARGETPARTICIPANT] = participantReferences[1];
                transferReferences[TARGETREGION] = region2tag.DataReference;
                // CreateMultiTransfers writes the variable slots into the shared array, so only
                // the participant and region slots need resetting before the reverse call.
                transferCount = CreateMultiTransfers(transferReferences, container);
                transferReferences[SOURCEPARTICIPANT] = participantReferences[1];
                transferReferences[SOURCEREGION] = region2tag.DataReference;
                transferReferences[TARGETPARTICIPANT] = participantReferences[0];
                transferReferences[TARGETREGION] = region1tag.DataReference;
                // transferCount sums both directions and is zero only when neither direction
                // matched any variable.
                transferCount += CreateMultiTransfers(transferReferences, container);
            } 
            else if(isCoSim[0]) //case 2
            {
                // The non-co-simulation participant of the pair becomes the source and the
                // co-simulation participant the target.
                transferReferences[SOURCEPARTICIPANT] = participantReferences[1];
                transferReferences[TARGETPARTICIPANT] = participantReferences[0];
                transferReferences[SOURCEREGION] = region2tag.DataReference;
                transferReferences[TARGETREGION] = region1tag.DataReference;
                transferCount = CreateMultiTransfers(transferReferences, container);
            }
            else if(isCoSim[1]) //case 3
            {
                transferReferences[SOURCEPARTICIPANT] = participantReferences[0];
                transferReferences[TARGETPARTICIPANT] = participantReferences[1];
                transferReferences[SOURCEREGION] = region1tag.DataReference;
                transferReferences[TARGETREGION] = region2tag.DataReference;
                transferCount = CreateMultiTransfers(transferReferences, container);
            }
            else
            {
                // static
                var staticException = new UserReadableFailureException(Message.Format("Auto-creation of data transfers for two static participants is not supported."));
                // The call stack is excluded from this failure, as it is for the no-match failure
                // below.
                staticException.SetIncludeCallStack(false);
                throw staticException;
            }

            // The participants and regions are bound under a read lock only to put their display
            // texts into the error message.
            if (transferCount == 0)
            {
                using (context.CommandContext.ContainerReadLock(container))
                {
                    SystemCouplingParticipant participant1 = context.CommandContext.Project.Bind<SystemCouplingParticipant>(participantReferences[0]);
                    SystemCouplingParticipant participant2 = context.CommandContext.Project.Bind<SystemCouplingParticipant>(participantReferences[1]);
                    SystemCouplingRegion region1 = context.CommandContext.Project.Bind<SystemCouplingRegion>(region1tag.DataReference);
                    SystemCouplingRegion region2 = context.CommandContext.Project.Bind<SystemCouplingRegion>(region2tag.DataReference);
                    var noMatchException = new UserReadableFailureException(Message.Format("No matching source and target variables exist between ({0},{1}) and ({2},{3}). No data transfers created", participant1.DisplayText,
                        region1.DisplayText, participant2.DisplayText, region2.DisplayText));
                    noMatchException.SetIncludeCallStack(false);
                    throw noMatchException;
                }
            }
        }

        /// <summary>
        /// Asks UtilitiesRules.MatchVariablesForRegions for index-aligned source and target
        /// variable lists and creates one transfer per index, writing each pair into the variable
        /// slots of the caller's array. All transfers are created before the rules manager
        /// validates any of them. The loop counter doubles as the return value, so it equals
        /// sourceTVs.Count: three matched pairs return 3, and no matches return 0. Creation uses
        /// CurrentContext.AsCommandContext, not a context passed in.
        /// </summary>
        internal static int CreateMultiTransfers(DataReference[] transferReferences, DataContainerReference container)
        {
            DataReferenceSet sourceTVs, targetTVs;
            // Determine the matching variables of the two participants
            UtilitiesRules.MatchVariablesForRegions(transferReferences[SOURCEREGION], transferReferences[TARGETREGION], out sourceTVs, out targetTVs);
            // Loop and create data transfers
            int transferCount = 0;
            List<DataReference> createdDTs = new List<DataReference>();
            for (transferCount = 0; transferCount < sourceTVs.Count; transferCount++)
            {
                var sourceVar = sourceTVs[transferCount];
                var targetVar = targetTVs[transferCount];
                transferReferences[SOURCEVARIABLE] = sourceVar;
                transferReferences[TARGETVARIABLE] = targetVar;
                createdDTs.Add(CallCreateDataTransferCommand(CurrentContext.AsCommandContext, container, transferReferences));
            }
            foreach (DataReference dataTransfer in createdDTs)
            {
                SCRulesManager.GetInstance().Validate(dataTransfer);
            }
            return transferCount;
        }

        /// <summary>
        /// Classification is by the DataReference Type string only. Exactly these three type names
        /// count as co-simulation; every other type, including the static-data ones, returns false.
        /// </summary>
        internal static bool IsCoSimulationType(DataReference reference)
        {
            bool result = false;
            if(reference.Type == "SystemCouplingCoSimulationParticipant" ||
                reference.Type == "SystemCouplingSteadyCoSimulationParticipant" ||
                    reference.Type == "SystemCouplingTransientCoSimulationParticipant")
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Uses the same string test as IsCoSimulationType, here for the three static-data
        /// participant type names; it is called only by the two-region enablement check.
        /// </summary>
        internal static bool IsStaticParticipantType(DataReference participantReference)
        {
            bool result = false;
            if (participantReference.Type == "SystemCouplingStaticDataParticipant" ||
                participantReference.Type == "SystemCouplingSteadyStaticDataParticipant" ||
                    participantReference.Type == "SystemCouplingTransientStaticDataParticipant")
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns prefix unchanged when no data transfer in the container has it as its exact
        /// Name, or exact DisplayText when displayName is true. Otherwise it finds every name with
        /// the prefix followed by digits, takes the largest number and adds one. For example, names
        /// {Data Transfer, Data Transfer 3} give Data Transfer 4. Names {Data Transfer} alone give
        /// Data Transfer 2, because an empty index list starts from 1.
        /// </summary>
        private static string BuildUniqueName(IExecutionContext context, DataContainerReference container, string prefix, bool displayName = false)
        {            
            ReadOnlyCollection<DataTransferEntity> transfers = (context.Project.GetContainerObject(container, SCConstants.MagicKey) as DataObjectContainer).GetDataObjectsByType<DataTransferEntity>();
            List<string> transferNames = new List<string>();
            foreach (DataTransferEntity entity in transfers)
            {
                if(displayName)
                {
                    transferNames.Add(entity.DisplayText);
                } else
                {
                    transferNames.Add(entity.Name);
                }
                
            }            
            if (transferNames.IndexOf(prefix) != -1)
            {
                // The regex is not anchored, so any name containing the prefix followed by
                // optional spaces and digits contributes its number.
                Regex nameCheckRegex = new Regex(prefix + @"\s*(?<index>\d+)\s*");                
                
                List<int> indexes = new List<int>();
                foreach (string transferName in transferNames)
                {
                    Match match = nameCheckRegex.Match(transferName);
                    if (match.Success)
                    {
                        indexes.Add(int.Parse(match.Groups["index"].Value, CultureInfo.InvariantCulture));
                    }
                }
                // After sorting, the last element is the largest index.
                indexes.Sort();
                int index = indexes.Count == 0 ? 1 : indexes[indexes.Count - 1];

                index = index + 1;
                return prefix + " " + index;
            }
            else
            {
                return prefix;
            }
        }

        /// <summary>
        /// Derives the internal name from existing Names with a fixed prefix, and the display text
        /// from existing display texts with the localized prefix. Both are therefore unique within
        /// the container, but they can carry different numbers. The core command receives all six
        /// slots, including null ones, and the returned reference is what CreateMultiTransfers
        /// validates.
        /// </summary>
        private static DataReference CallCreateDataTransferCommand(IProtectedContext context, DataContainerReference container, DataReference[] transferReferences)
        {
            // Create Data Transfer Entity Name
            var newEntityName = BuildUniqueName(context, container, "Data Transfer");
            var newEntityDisplayText = BuildUniqueName(context, container, Message.Format("Data Transfer"), true);

            // Create the entity
            DataTransferEntity newDataTransfer = context.Project.TryBind<DataTransferEntity>(
                Melmedex.MultiphysicsCoupling.Core.Commands.CreateDataTransfer.InvokeAndWait(context, container, newEntityName, transferReferences[SOURCEPARTICIPANT],
                transferReferences[SOURCEREGION], transferReferences[SOURCEVARIABLE], transferReferences[TARGETPARTICIPANT],
                transferReferences[TARGETREGION], transferReferences[TARGETVARIABLE]));
            // The display text is set on the bound entity after creation, because the create
            // command takes only the internal name.
            newDataTransfer.DisplayText = newEntityDisplayText;
            return newDataTransfer.GetDataReference();
        }

        /// <summary>
        /// Returns true for an empty selection, since no item fails the check.
        /// </summary>
        private static bool AllTagsAreRegions(UISelection<SCTagInfo> scTags)
        {
            foreach(SCTagInfo scTag in scTags)
            {
                if(scTag.NodeType != SCTreeNodeType.Region)
                {
                    return false;
                }
            }
            return true;
        }
    }
    #region Create solution information 
    /// <summary>
    /// Lets the user pick a solution file and registers it as a solution information entity in the
    /// coupling's Solution container. The new entity then becomes the current entry of
    /// SolutionInformationModel for that container.
    /// </summary>
    [Melmedex.UI.Attributes.GuiOperation("Create Solution Information", ImageName = "filemonitor", IsNestableOperation = true)]
    [ContextMenuEntry(Priority = 30.80f)]
    [Visibility(ToolbarRibbon = true, Menu = true, TreeContext = true)]
    public class CreateSolutionInformation : IGuiOperation, IGuiOperationContainer
    {
        /// <summary>
        /// The open dialog starts two directory levels above the add-in directory. GetFullPath
        /// collapses the .. segments, and the appended separator keeps the result a directory path.
        /// Cancelling the dialog creates nothing.
        /// </summary>
        public void Invoke(GuiOperationContext context)
        {
            // Get the solution container reference
            var container = CommandUtilities.GetOtherCouplingContainer(SCTreeModel.GetSCTreeModel(context.Workspace).ContainerReference, "Solution");
            // Get the reference to the add-in install location
            string path = (CouplingComponentsFactory.Instance.GetComponent(container) as CouplingSolutionComponent).FilesHandler.AddinDirectory;
            // Go up one directory level
            path = SystemIO.Path.Combine(path, "..");
            // Go up another directory level
            path = SystemIO.Path.Combine(path, "..");
            // Resolve the full path of the resulting directory
            path = SystemIO.Path.GetFullPath(path + SystemIO.Path.DirectorySeparatorChar);
            string fileName;
            // Show open dialog box
            if (FileDialog.ShowOpenDialog(initialFileOrDirectory: path, fileName: out fileName) == DialogResult.OK)
            {
                string uniqueName;
                // The unique display name is computed under a read lock on the Solution container;
                // the create command then runs after the lock is released.
                using (context.CommandContext.ContainerReadLock(container))
                {
                    uniqueName = SolutionInformationEntity.BuildUniqueDisplayName(context.CommandContext, container, Message.Format("Solution Information"));
                }
                var solutionFileRef = Melmedex.MultiphysicsCoupling.Core.Commands.CreateSolutionInformation.InvokeAndWait(context.CommandContext, container, uniqueName, fileName);
                // Update the solution information model with the new entity
                SolutionInformationModel.GetInstance(container).SolutionInformation = context.CommandContext.Project.TryBind<SolutionInformationEntity>(solutionFileRef);                
            }
        }

        /// <summary>
        /// Calculate whether operations should be shown or enabled
        /// </summary>
        /// <param name="context"></param>
        public void GuiItemCallBack(GuiInformationContext context)
        {
            // Hidden by default; only when IsBeta returns true is the beta label set and the
            // selection checked.
            context.Visible = context.Enabled = false;
            if (Melmedex.MultiphysicsCoupling.Core.Utilities.IsBeta())
            {
                context.Text = Message.Format("Create Solution Information (Beta)");
                // Enabled only in the view named Data, with a single selected tag of the LogFile
                // node type; a null tag gives false.
                if (context.View != null && context.View.Name == "Data")
                {
                    SCTagInfo info = context.View.GetSingleUISelection<SCTagInfo>();                   
                    context.Visible = context.Enabled = info != null ? info.NodeType == SCTreeNodeType.LogFile : false;                    
                }
            }
        }
    }
    #endregion    
}
