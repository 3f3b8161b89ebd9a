/*
 * Builds the detail table for whatever is selected in the coupling model view. The selected entity
 * references decide which builder makes the tree rows. Each row carries an SCDetailTag that names
 * an entity and the kind of row, and CreateAppendixCells fills that row's value column from the
 * bound entity. Edits come back through SetCellData, which routes on the type of the tag's
 * reference to a setter; the setter compares the typed text with the current property and issues a
 * property command only when they differ. Rows are built on demand: the root with a null parent,
 * and deeper rows when the view expands a heading, so every builder handles both cases. The
 * reference list is saved with the view context and restored with dead references dropped.
 */
namespace Melmedex.MultiphysicsCoupling.GUI
{
    using Melmedex.Addins.Infrastructure.StaticHelpers;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.ConcreteClasses;
    using Melmedex.Core;
    using Melmedex.Core.Commands;
    using Melmedex.Core.Commands.Standard;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.DataObjects;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.Core.DataSpecs;
    using Melmedex.Core.Locale;
    using Melmedex.Core.Units;
    using Melmedex.MultiphysicsCoupling.Core;
    using Melmedex.MultiphysicsCoupling.Core.Commands;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
    using Melmedex.MultiphysicsCoupling.Core.Queries;
    using Melmedex.MultiphysicsCoupling.Core.Rules;
    using Utilities = Melmedex.MultiphysicsCoupling.Core.Utilities;
    using Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI;
    using Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI.Chart;
    using Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI.Models;
    using Melmedex.UI.Toolkit;
    using Melmedex.UI.Toolkit.Base.Attributes;
    using Melmedex.UI.Views;
    using Melmedex.UI.Workspaces;
    using Melmedex.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// Tree-table model behind the detail view. It keeps the selection in entityRefs, builds rows
    /// per entity type in the GetChildrenFor… methods, fills their cells in the
    /// CreateAppendixCellsFor… helpers, and writes edits back in the Set…CellData methods. Chart
    /// entities are handed to a separate extension object.
    /// </summary>
    [TreeModelEntity("AnalysisSettings", true)]
    [TreeModelEntity("SystemCouplingRegion", true)]
    public class SCDetailModel : TreeTableModel
    {
        protected const string SCDetailViewName = "Detail view model";

        /// <summary>
        /// Rebuilt on every read of ColumnLabels. AdjustSavedUIState sizes its auto-size list from
        /// this field, so the field holds whatever the last read of ColumnLabels produced.
        /// </summary>
        protected List<string> columns;
        /// <summary>
        /// Created empty on the first read of ColumnImages. Nothing in this class adds images to
        /// it, so the column headers show none.
        /// </summary>
        protected List<Image> colImages;

        /// <summary>
        /// The selection this table describes. AddEntityReference refuses duplicates. Order
        /// matters: Label joins names in this order, and in GetChildren the last reference decides
        /// which builder's rows are shown.
        /// </summary>
        private List<DataReference> entityRefs;
        /// <summary>
        /// Receives a copy of entityRefs each time a chart entity is expanded, and handles rows and
        /// edits for chart entities.
        /// </summary>
        private SCDetailModelChartExtension scDetailModelChartExtension;

        protected string selectedCellDisplayText = string.Empty;
        protected int propertiesRowStartIndex = -1;

        /// <summary>
        /// Localized labels for the analysis types. The same text is used as option value and as
        /// label, so SetAnalysisSettingsEntityCellData maps the edited text back through this
        /// table. Any type returned by GetValidAnalysisTypes, or stored on the entity, needs an
        /// entry here, or the indexer throws KeyNotFoundException while cells are built.
        /// </summary>
        private static readonly Dictionary<CoupledAnalysisType, string> AnalysisTypeStrings = new Dictionary<CoupledAnalysisType, string>
        {
            { CoupledAnalysisType.General, Message.Format("General") },
            { CoupledAnalysisType.Transient, Message.Format("Transient") },
            { CoupledAnalysisType.Harmonic, Message.Format("Harmonic") },
        };

        /// <summary>
        /// Localized duration labels. They are used both to fill the Duration Defined By option
        /// list and to decode it on edit; any text other than the Number Of Steps label is read
        /// back as EndTime.
        /// </summary>
        private static readonly Dictionary<DurationType, string> DurationTypeStrings = new Dictionary<DurationType, string>
        {
            { DurationType.NumberOfSteps, Message.Format("Number Of Steps") },
            { DurationType.EndTime, Message.Format("End Time") },
        };

        /// <summary>
        /// Maps each editable analysis-settings row kind to the property name used as a key in the
        /// entity's Errors dictionary. A row whose property has an error gets its first cell
        /// flagged. Every selection type listed here must add at least one cell in
        /// CreateAppendixCellsForAnalysisSettings, because the flagging indexes cells[0].
        /// </summary>
        private static readonly Dictionary<ESelectionType, string> AnalysisSettingProperties = new Dictionary<ESelectionType, string>
        {
            { ESelectionType.eAnalysisSettingsAnalysisType, "AnalysisType" },
            { ESelectionType.eAnalysisSettingsCouplingInitialization, "Initialization" },
            { ESelectionType.eAnalysisSettingsDurationDefinedBy, "DurationDefinedBy" },
            { ESelectionType.eAnalysisSettingsDurationEndTime, "EndTime" },
            { ESelectionType.eAnalysisSettingsDurationSteps, "NumberOfSteps" },
            { ESelectionType.eAnalysisSettingsMaximumIterations, "MaximumIteration" },
            { ESelectionType.eAnalysisSettingsMinimumIterations, "MinimumIteration" },
            { ESelectionType.eAnalysisSettingsStepSize, "StepSize" },
            { ESelectionType.eAnalysisSettingsStartTime, "StartTime" },
        };

        /// <summary>
        /// Same role as AnalysisSettingProperties for data-transfer rows. The four settings rows
        /// are looked up against the settings entity's errors, and the rest against the transfer's
        /// own errors. Each listed selection type adds exactly one cell, which cells[0] relies on.
        /// </summary>
        private static readonly Dictionary<ESelectionType, string> DataTransferProperties = new Dictionary<ESelectionType, string>
        {
            { ESelectionType.eDTSourceParticipant, "SourceParticipant" },
            { ESelectionType.eDTSourceRegion, "SourceRegion" },
            { ESelectionType.eDTSourceVariable, "SourceVariable" },
            { ESelectionType.eDTTargetParticipant, "TargetParticipant" },
            { ESelectionType.eDTTargetRegion, "TargetRegion" },
            { ESelectionType.eDTTargetVariable, "TargetVariable" },
            { ESelectionType.eDTSettingsTransferAt, "TransferAt" },
            { ESelectionType.eDTSettingsUnderRelaxation, "UnderRelaxationFactor" },
            { ESelectionType.eDTSettingsConvergenceTarget, "ConvergenceTarget" },
            { ESelectionType.eDTSettingsRamping, "Ramping" },
        };

        /// <summary>
        /// Display labels for the transfer-timing options. The option values are the enum names, so
        /// the setter compares the edited text with ToString() of each member. Every member
        /// returned by GetValidTransferAtOptions needs an entry here.
        /// </summary>
        private static readonly Dictionary<TransferAtType, string> TransferAtTypeStrings = new Dictionary<TransferAtType, string>
        {
            { TransferAtType.StartOfIteration, Message.Format("Start Of Iteration") },
            { TransferAtType.StartOfStep, Message.Format("Start Of Step") },
        };

        /// <summary>
        /// Display labels for the ramping options. As with transfer timing, the option value is the
        /// enum name and the label comes from here, so every member returned by
        /// GetValidRampingOptions needs an entry.
        /// </summary>
        private static readonly Dictionary<RampingType, string> RampingTypeStrings = new Dictionary<RampingType, string>
        {
            { RampingType.None, Message.Format("None") },
            { RampingType.LinearToMinimumIteration, Message.Format("Linear to Minimum Iteration") },
        };

        /// <summary>
        /// Static, so it is shared by every instance. Each read of TreeColumnTitle overwrites it.
        /// </summary>
        private static TableCellInfo treeColumnHeader = null;

        /// <summary>
        /// The chart extension is given this model so it can work against the same selection. The
        /// list starts empty, so GetChildren yields nothing until a reference is added.
        /// </summary>
        public SCDetailModel()
        {
            scDetailModelChartExtension = new SCDetailModelChartExtension(this);
            entityRefs = new List<DataReference>();
        }

        /// <summary>
        /// Gets the string labels for the entity table columns.
        /// </summary>
        public override List<string> ColumnLabels
        {
            // Produces one value column, titled Sequence when the whole selection is a single
            // SequenceControl and Value otherwise. When entityRefs is null the list is empty. The
            // result is also stored in the columns field for AdjustSavedUIState.
            get
            {
                columns = new List<string>();

                if (entityRefs != null)
                {
                    // A single SequenceControl gets its own column title, because its rows list
                    // participants against their sequence numbers instead of properties against
                    // values.
                    if (entityRefs.Count == 1 && entityRefs[0].Type == "SequenceControl")
                    {
                        columns.Add(Message.Format("Sequence"));
                        return columns;
                    }

                    columns.Add(Message.Format("Value"));
                }

                return columns;
            }
        }

        /// <summary>
        /// Gets the images for the entity table column headers.
        /// </summary>
        public override List<Image> ColumnImages
        {
            // Lazily creates the image list so callers never receive null.
            get
            {
                if (colImages == null)
                {
                    colImages = new List<Image>();
                }

                return colImages;
            }
        }

        /// <summary>
        /// The default tree column title.
        /// </summary>
        public override TableCellInfo TreeColumnTitle
        {
            // Mirrors ColumnLabels: the tree column is titled Participant for a lone
            // SequenceControl, because GetChildrenForSequenceControl labels each row with a
            // participant name, and Property for every other selection.
            get
            {
                if (entityRefs != null && entityRefs.Count == 1 && entityRefs[0].Type == "SequenceControl")
                {
                    treeColumnHeader = new TableCellInfo(Message.Format("Participant"), true);
                    return treeColumnHeader;
                }

                treeColumnHeader = new TableCellInfo(Message.Format("Property"), true);
                return treeColumnHeader;
            }
        }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        public override string Label
        {
            // Joins one caption per live reference with ", ". For example, a region R1 plus an
            // analysis settings entity give "Region : R1, Analysis Settings". With a null list the
            // base label is returned unchanged.
            get
            {
                string str = string.Empty;

                if (entityRefs != null)
                {
                    foreach (DataReference entry in entityRefs)
                    {
                        if (!entry.IsAlive)
                        {
                            // it is possible that the entity has been deleted
                            // but the detail model has not been updated since
                            // there is no event being triggered for the detail
                            // model to recompute
                            // skip this entry and wait for next refresh
                            continue;
                        }

                        // The separator is added before each part except the first, so skipped
                        // dead references leave no stray commas.
                        if (str.Length > 0)
                        {
                            str += ", ";
                        }
                        // Entry types are matched as strings. The nameof cases yield the bare
                        // class name, so a reference's Type must equal that name exactly to be
                        // treated as a region or participant.
                        switch (entry.Type)
                        {
                            case nameof(SystemCouplingRegion):
                                SystemCouplingRegion scRegion = CurrentContext.AsCommandContext.Project.TryBind<SystemCouplingRegion>(entry);
                                str += Message.Format("Region") + " : " + scRegion.DisplayText;
                                break;
                            // All six participant classes share one caption and are bound through
                            // the common SystemCouplingParticipant base.
                            case nameof(SystemCouplingStaticDataParticipant):
                            case nameof(SystemCouplingCoSimulationParticipant):
                            case nameof(SystemCouplingSteadyStaticDataParticipant):
                            case nameof(SystemCouplingSteadyCoSimulationParticipant):
                            case nameof(SystemCouplingTransientStaticDataParticipant):
                            case nameof(SystemCouplingTransientCoSimulationParticipant):
                                SystemCouplingParticipant scParticipant = CurrentContext.AsCommandContext.Project.TryBind<SystemCouplingParticipant>(entry);
                                str += Message.Format("Participant") + " : " + scParticipant.DisplayText;
                                break;
                            case "AnalysisSettings":
                                str += Message.Format("Analysis Settings");
                                break;
                            case "SequenceControl":
                                str += Message.Format("Solution Control");
                                break;
                            case "DataTransfer":
                                // A data transfer's caption may be decorated from its message keys
                                // before being appended.
                                var dataTransferEntity = CurrentContext.AsQueryContext.Project.TryBind<DataTransferEntity>(entry);
                                string dataTransferDisplayText = dataTransferEntity.DisplayText;
                                if (dataTransferEntity.Messages.Count > 0)
                                {
                                    // Keys are compared in upper case, so "beta" or "Expert" in
                                    // any casing match. The loop stops at the first key that
                                    // causes a mark, so at most one mark is applied, and whichever
                                    // key is met first wins. Suppressed transfers are never
                                    // marked.
                                    foreach (string message in dataTransferEntity.Messages.Keys)
                                    {
                                        if (message.ToUpperInvariant().Contains("BETA") && !dataTransferEntity.IsSuppressed)
                                        {
                                            dataTransferDisplayText = Utils.MarkAsBeta(dataTransferDisplayText);
                                            break;
                                        }

                                        if (message.ToUpperInvariant().Contains("EXPERT") && !dataTransferEntity.IsSuppressed)
                                        {
                                            dataTransferDisplayText = Utils.MarkAsExpert(dataTransferDisplayText);
                                            break;
                                        }
                                    }
                                }
                                str += Message.Format("DataTransfer") + " : " + dataTransferDisplayText;
                                break;
                            case "ConvergenceChart":
                                var convergenceChartEntity = CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(entry);
                                str += Message.Format("Convergence Chart") + " : " + convergenceChartEntity.DisplayText;
                                break;
                            case "ChartVariable":
                                var chartVariableEntity = CurrentContext.AsQueryContext.Project.TryBind<ChartVariableEntity>(entry);
                                str += Message.Format("Chart Variable") + " : " + chartVariableEntity.DisplayText;
                                break;
                            case "ExpertSettings":
                                str += Message.Format("Expert Settings");
                                break;
                            case "IntermediateResultFilesOutputControls":
                                str += Message.Format("Intermediate Restart Data Output");
                                break;
                            case "SolutionInformation":
                                var solInfoEntity = CurrentContext.AsQueryContext.Project.TryBind<SolutionInformationEntity>(entry);
                                str += Message.Format("Solution Information") + " : " + solInfoEntity.DisplayText;
                                break;
                            // Unrecognised types contribute the base label as their part of the
                            // joined caption.
                            default:
                                str += base.Label;
                                break;
                        }
                    }

                    return str;
                }

                // Only reached when entityRefs is null.
                return base.Label;
            }

            set
            {
                // Setting the label only updates the base value. The getter rebuilds the caption
                // from the selection whenever entityRefs is not null, so a set label shows only in
                // the default case or when the list is null.
                base.Label = value;
            }
        }

        /// <summary>
        /// Gets the entities.
        /// </summary>
        public List<DataReference> EntityReferences
        {
            // Recreates the list if it was nulled and returns the live list itself, so callers
            // such as RestoreContext change the model's selection directly.
            get
            {
                if (entityRefs == null)
                {
                    entityRefs = new List<DataReference>();
                }

                return entityRefs;
            }
        }

        /// <summary>
        /// Gets the chart extension object.
        /// </summary>
        public SCDetailModelChartExtension DetailModelChartExtension
        {
            get
            {
                // Created once in the constructor, so this never returns null.
                return scDetailModelChartExtension;
            }
        }

        /// <summary>
        /// Adds a new entity reference to the detail model list.
        /// </summary>
        /// <param name="entityToAdd">The entity to add to the model.</param>
        public void AddEntityReference(DataReference entityToAdd)
        {
            // Duplicates are ignored using the reference's equality, so adding the same selection
            // twice keeps one row set and one caption.
            if (entityRefs != null && !entityRefs.Contains(entityToAdd))
            {
                entityRefs.Add(entityToAdd);
            }
        }

        /// <summary>
        /// Removes an entity from the detail model list.
        /// </summary>
        /// <param name="entityToRemove">The entity to remove from the model.</param>
        public void RemoveEntityReference(DataReference entityToRemove)
        {
            // Removing a reference that is not present does nothing.
            if (entityRefs != null && entityRefs.Contains(entityToRemove))
            {
                entityRefs.Remove(entityToRemove);
            }
        }

        /// <summary>
        /// The children for the root node.
        /// </summary>
        /// <param name="parent">Parent node in focus.</param>
        /// <returns>The child nodes of the root node.</returns>
        public override IEnumerable<TreeNodeInfo> GetChildren(TreeNodeInfo parent)
        {
            // Iterator method, so none of this runs until the view enumerates the result. A null
            // parent asks for the top rows; a non-null parent is a heading being expanded, and the
            // same builders are called with it.
            if (entityRefs == null)
            {
                yield break;
            }

            // No selection means an empty table.
            if (entityRefs.Count == 0)
            {
                // if nothing is selected in the model view, the resulting 
                // detail view will be empty
                yield break;
            }

            // Dead references (deleted entities still listed) are counted, and if none are alive
            // the table stays empty rather than binding a deleted entity.
            int deadEntityCount = 0;

            foreach (DataReference entry in entityRefs)
            {
                if (!entry.IsAlive)
                {
                    deadEntityCount++;
                }
            }

            // Example: with two references, both deleted, the count is 2 and equals Count, so
            // nothing is yielded. With one of them still alive the builders run.
            if (deadEntityCount == entityRefs.Count)
            {
                yield break;
            }

            List<TreeNodeInfo> children = new List<TreeNodeInfo>();

            // children is replaced on each pass, so only the rows built for the last reference in
            // entityRefs are yielded. Builders that loop over entityRefs themselves, such as the
            // multi-region and multi-transfer cases, cover the whole selection in one call.
            foreach (DataReference entry in entityRefs)
            {
                switch (entry.Type)
                {
                    case "AnalysisSettings":
                        children = GetChildrenForAnalysisSettings(parent);
                        break;
                    case nameof(SystemCouplingRegion):
                        children = this.GetChildrenForParticipant(parent);
                        break;
                    case "DataTransfer":
                        children = this.GetChildrenForDataTransferEntity(parent);
                        break;
                    case "SequenceControl":
                        children = this.GetChildrenForSequenceControl(parent);
                        break;
                    case "ExpertSettings":
                        children = this.GetChildrenForExpertSettings(parent);
                        break;
                    case "IntermediateResultFilesOutputControls":
                        children = this.GetChildrenForResultFileOutputControls(parent);
                        break;
                    case "ExecutionControlSettings":
                        children = this.GetChildrenForExecutionControl(parent);
                        break;
                    case "SolutionInformation":
                        children = this.GetChildrenForSolutionInformation(parent);
                        break;
                    case "ConvergenceChart":
                    case "ChartVariable":
                        // The extension keeps its own reference list, so it is refreshed from this
                        // model's selection before every chart expansion.
                        scDetailModelChartExtension.EntityReferences.Clear();
                        scDetailModelChartExtension.EntityReferences.AddRange(this.EntityReferences);
                        children = scDetailModelChartExtension.GetChildren(parent);
                        break;
                    // A reference of any other type, participants included, ends the enumeration
                    // with no rows, even if earlier references were handled.
                    default:
                        yield break;
                }
            }

            // Rows are yielded only after the loop finishes, so a default case met on any
            // reference suppresses them all.
            foreach (TreeNodeInfo node in children)
            {
                yield return node;
            }
        }

        /// <summary>
        /// Sets the string value of a cell based on the node and column index.
        /// </summary>
        /// <param name="node">Node to access.</param>
        /// <param name="index">Index of the column.</param>
        /// <param name="value">New value for the cell.</param>
        /// <returns>True if set, otherwise false.</returns>
        public override bool SetCellData(TreeNodeInfo node, int index, string value)
        {
            // Edits are routed on the type of the entity the row's tag points at, not on the row
            // kind. Rows under Data Transfer Control are tagged with the transfer's settings
            // reference, so their edits reach the settings setter. Rows without an SCDetailTag
            // report false.
            bool returnValue = false;

            if (node.Tag is SCDetailTag tag)
            {
                switch (tag.Reference.Type)
                {
                    case "DataTransfer":
                        returnValue = this.SetDataTransferEntityCellData(node, value);
                        break;
                    case "DataTransferSettings":
                        returnValue = this.SetDataTransferSettingsEntityCellData(node, value);
                        break;
                    case "AnalysisSettings":
                        returnValue = this.SetAnalysisSettingsEntityCellData(node, value);
                        break;
                    case "SequenceControl":
                        returnValue = this.SetSequenceControlEntityCellData(node, value);
                        break;
                    case "ExpertSettings":
                        returnValue = this.SetExpertSettingsEntityCellData(node, value);
                        break;
                    case "ConvergenceChart":
                    case "ChartVariable":
                        returnValue = this.scDetailModelChartExtension.SetCellData(node, value);
                        break;
                    case "IntermediateResultFilesOutputControls":
                        returnValue = this.SetResultFilesOutputControlsEntityCellData(node, value);
                        break;
                    case "ExecutionControlSettings":
                        returnValue = this.SetExecutionControlEntityCellData(node, value);
                        break;
                    // Reference types that have no setter, such as regions, solution information
                    // and participants, reject the edit.
                    default:
                        return false;
                }
            }

            return returnValue;
        }

        #region Utils
        /// <summary>
        /// Gets the SCDetailModel associated with workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <returns>Detail model.</returns>
        internal static SCDetailModel GetSCDetailModel(Workspace workspace)
        {
            // A null workspace means the currently active one. The model is stored as typed custom
            // data under an empty key, so each workspace holds at most one of these models.
            if (workspace == null)
            {
                return Workspace.GetCurrentCustomData<SCDetailModel>(string.Empty);
            }

            return workspace.GetCustomData<SCDetailModel>(string.Empty);
        }

        /// <summary>
        /// Sets the SCDetailModel associated with the currently active Workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="value">Detail model.</param>
        internal static void SetSCDetailModel(Workspace workspace, SCDetailModel value)
        {
            // Same null convention as GetSCDetailModel: attach to the current workspace when none
            // is given.
            if (workspace == null)
            {
                Workspace.AttachCustomDataToCurrentWorkspace(value);
                return;
            }

            workspace.AttachCustomData(value);
        }

        /// <summary>
        /// Removes the SCDetailModel from the workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        internal static void RemoveSCDetailModel(Workspace workspace)
        {
            // Removal is skipped when no model is attached, so calling this twice is harmless.
            if (GetSCDetailModel(workspace) == null)
            {
                return;
            }

            if (workspace == null)
            {
                Workspace.RemoveCustomDataFromCurrentWorkspace<SCDetailModel>();
                return;
            }

            workspace.RemoveCustomData<SCDetailModel>();
        }

        /// <summary>
        /// Creates the appendix cells for the node according to its selection type.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="context">The execution context used to bind the entities.</param>
        /// <param name="tag">The tag.</param>
        protected static void CreateAppendixCells(TreeNodeInfo node, IExecutionContext context, SCDetailTag tag)
        {
            // Dispatches on the row kind to the helper for its entity family. Each helper replaces
            // node.Cells with a freshly built list. Row kinds not listed leave node.Cells
            // untouched, and a null tag does nothing.
            if (tag == null)
            {
                return;
            }

            // The context is passed on only to the families that bind through it. The other
            // helpers bind through CurrentContext.AsQueryContext themselves.
            switch (tag.Selection)
            {
                case ESelectionType.eInputVariable:
                case ESelectionType.eOutputVariable:
                case ESelectionType.eTopology:
                case ESelectionType.eInputSubNode:
                case ESelectionType.eOutputSubNode:
                case ESelectionType.eRegionHeading:
                    CreateAppendixCellsForParticipant(node, context, tag);
                    break;
                case ESelectionType.eDTSetting:
                case ESelectionType.eDTTransferName:
                case ESelectionType.eDTSettingsTransferAt:
                case ESelectionType.eDTSettingsUnderRelaxation:
                case ESelectionType.eDTSettingsConvergenceTarget:
                case ESelectionType.eDTSourceHeading:
                case ESelectionType.eDTTargetHeading:
                case ESelectionType.eDTSourceParticipant:
                case ESelectionType.eDTSourceRegion:
                case ESelectionType.eDTSourceVariable:
                case ESelectionType.eDTTargetParticipant:
                case ESelectionType.eDTTargetRegion:
                case ESelectionType.eDTTargetVariable:
                case ESelectionType.eDataTransferHeading:
                case ESelectionType.eDTSettingsRamping:
                    CreateAppendixCellsForDataTransferEntities(node, context, tag);
                    break;
                case ESelectionType.eAnalysisSettingsAnalysisType:
                case ESelectionType.eAnalysisSettingsInitializationControls:
                case ESelectionType.eAnalysisSettingsDurationControls:
                case ESelectionType.eAnalysisSettingsIterationControls:
                case ESelectionType.eAnalysisSettingsCouplingInitialization:
                case ESelectionType.eAnalysisSettingsDurationDefinedBy:
                case ESelectionType.eAnalysisSettingsStartTime:
                case ESelectionType.eAnalysisSettingsDurationEndTime:
                case ESelectionType.eAnalysisSettingsDurationSteps:
                case ESelectionType.eAnalysisSettingsStepSize:
                case ESelectionType.eAnalysisSettingsMinimumIterations:
                case ESelectionType.eAnalysisSettingsMaximumIterations:
                    CreateAppendixCellsForAnalysisSettings(node, context, tag);
                    break;
                case ESelectionType.eSequenceControlEntry:
                    CreateAppendixCellsForSequenceControl(node, tag);
                    break;
                case ESelectionType.eIntermediateResultFileOutputControlsEntity:
                    CreateAppendixCellsForResultFilesOutputControls(node, tag);
                    break;
                case ESelectionType.eExpertSettingsEntity:
                    CreateAppendixCellsForExpertSettings(node, tag);
                    break;
                case ESelectionType.eSolutionInformationEntity:
                    CreateAppendixCellsForSolutionInformation(node, tag);
                    break;
                case ESelectionType.eExecutionControl:
                    CreateAppendixCellsForExecutionControl(node, tag);
                    break;
            }
        }

        /// <summary>
        /// Creates the appendix cells.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="context">     whatever context is needed to execute the commands - either 
        ///                         from context.QueryContext or context.CommandContext.  </param>
        /// <param name="tag">The tag.</param>
        internal static void CreateAppendixCellsForParticipant(TreeNodeInfo node, IExecutionContext context, SCDetailTag tag)
        {
            // Builds the single value cell for region and variable rows. The cell text is
            // read-only display taken from the bound region or variable.
            List<TableCellInfo> cells = new List<TableCellInfo>(1);

            switch (tag.SelectionType)
            {
                case ESelectionType.eRegionHeading:
                    // A heading row gets an empty group-coloured cell with a string spec so the
                    // band spans the value column.
                    TableCellInfo cellDetails = new TableCellInfo(string.Empty, true);
                    cellDetails.Tag = tag;
                    cellDetails.Spec = new StringSpec();
                    cellDetails.BackColor = TableView.GroupColor;
                    cells.Add(cellDetails);
                    break;
                case ESelectionType.eTopology:
                    SystemCouplingRegion region = context.Project.TryBind<SystemCouplingRegion>(tag.Reference);
                    string topology = string.Empty;
                    // Any topology other than Point, Curve or Surface is labelled Volume.
                    switch (region.Topology)
                    {
                        case TopologyType.Point:
                            topology = Message.Format("Point");
                            break;
                        case TopologyType.Curve:
                            topology = Message.Format("Curve");
                            break;
                        case TopologyType.Surface:
                            topology = Message.Format("Surface");
                            break;
                        default:
                            topology = Message.Format("Volume");
                            break;
                    }

                    TableCellInfo cellTopology = new TableCellInfo(topology, true);
                    cellTopology.BackColor = TableView.ReadWriteCellColor;
                    cellTopology.Tag = tag;
                    cells.Add(cellTopology);
                    break;
                case ESelectionType.eInputVariable:
                case ESelectionType.eOutputVariable:
                    SystemCouplingVariable variableInput = context.Project.TryBind<SystemCouplingVariable>(tag.Reference);
                    // Variable rows show the variable's display name. Their Physical Type child
                    // row, built from the same reference, shows PhysicalType instead.
                    TableCellInfo cellInputOutput = new TableCellInfo(variableInput.DisplayText, true);
                    cellInputOutput.BackColor = TableView.ReadWriteCellColor;
                    cellInputOutput.Tag = tag;
                    cells.Add(cellInputOutput);
                    break;
                case ESelectionType.eInputSubNode:
                case ESelectionType.eOutputSubNode:
                    SystemCouplingVariable variableSubNode = context.Project.TryBind<SystemCouplingVariable>(tag.Reference);
                    TableCellInfo cellSubNode = new TableCellInfo(variableSubNode.PhysicalType, true);
                    cellSubNode.BackColor = TableView.ReadWriteCellColor;
                    cellSubNode.Tag = tag;
                    cells.Add(cellSubNode);
                    break;
            }

            // Node kinds not handled above end with an empty cell list.
            node.Cells = cells;
        }

        /// <summary>
        /// Creates the appendix cells for data transfer entities.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="context">     whatever context is needed to execute the commands - either 
        ///                         from context.QueryContext or context.CommandContext.  </param>
        /// <param name="tag">The tag.</param>
        internal static void CreateAppendixCellsForDataTransferEntities(TreeNodeInfo node, IExecutionContext context, SCDetailTag tag)
        {
            // Builds the value cell for data-transfer rows. Participant, region and variable rows
            // get drop-downs whose values and labels are both display texts; settings rows bind
            // the settings entity from the same tag reference.
            List<TableCellInfo> cells = new List<TableCellInfo>();
            DataTransferEntity dataTransfer = context.Project.TryBind<DataTransferEntity>(tag.Reference);
            // Stays null for the non-settings rows. The error lookup below then falls back to the
            // transfer's own Errors.
            DataTransferSettingsEntity dataTransferSettings = null;

            string value = string.Empty;
            OptionSpec source = null, target = null;
            switch (tag.SelectionType)
            {
                case ESelectionType.eDataTransferHeading:
                case ESelectionType.eDTSourceHeading:
                case ESelectionType.eDTTargetHeading:
                    // Dummy entity to get the header to show.
                    TableCellInfo cellHeader = new TableCellInfo(string.Empty, true);
                    // Source and Target headings are drawn as groups. The per-transfer heading
                    // used in multi-selection is drawn read-only.
                    cellHeader.BackColor = tag.SelectionType != ESelectionType.eDataTransferHeading ? TableView.GroupColor : TableView.ReadOnlyCellColor;
                    cellHeader.Tag = tag;
                    cellHeader.Spec = new StringSpec();
                    cells.Add(cellHeader);
                    break;
                case ESelectionType.eDTSourceParticipant:
                    // Offers every participant the container reports as a possible source. The
                    // strings shown and stored are display texts, which
                    // SetDataTransferEntityCellData later resolves with GetParticipant.
                    var availableSourceParticipants = DataTransferUtilities.GetAvailableSourceParticipants(tag.Reference.Container);

                    // Get display names for AvailableInputs
                    List<string> optionSourceParticipants = new List<string>();
                    foreach (DataReference entry in availableSourceParticipants)
                    {
                        SystemCouplingParticipant participant = context.Project.TryBind<SystemCouplingParticipant>(entry);
                        optionSourceParticipants.Add(participant.DisplayText);
                    }

                    source = SCDetailModelUtils.CreateBasicOptionSpec(optionSourceParticipants.ToArray(), optionSourceParticipants.ToArray());
                    // If the current source is not among the available ones, its name is appended
                    // and the spec rebuilt so the drop-down can still display the stored value.
                    // Example: available A and B with current C give options A, B, C with C
                    // selected.
                    if (dataTransfer.SourceParticipant != null)
                    {
                        SystemCouplingParticipant participant = context.Project.TryBind<SystemCouplingParticipant>(dataTransfer.SourceParticipant);
                        if (!optionSourceParticipants.Contains(participant.DisplayText))
                        {
                            optionSourceParticipants.Add(participant.DisplayText);
                            source = SCDetailModelUtils.CreateBasicOptionSpec(optionSourceParticipants.ToArray(), optionSourceParticipants.ToArray());
                        }

                        value = participant.DisplayText;
                        source.Default = value;
                    }

                    TableCellInfo cellSourceParticipant = new TableCellInfo(source, value);
                    cellSourceParticipant.Tag = tag;
                    cells.Add(cellSourceParticipant);
                    break;
                case ESelectionType.eDTTargetParticipant:
                    // Target candidates are computed relative to the currently chosen source
                    // participant, so changing the source can change this list.
                    var availableTargetParticipants = DataTransferUtilities.GetAvailableTargetParticipants(tag.Reference.Container, dataTransfer.SourceParticipant);
                    List<string> optionTargetParticipants = new List<string>();
                    foreach (DataReference entry in availableTargetParticipants)
                    {
                        SystemCouplingParticipant participant = context.Project.TryBind<SystemCouplingParticipant>(entry);
                        optionTargetParticipants.Add(participant.DisplayText);
                    }

                    target = SCDetailModelUtils.CreateBasicOptionSpec(optionTargetParticipants.ToArray(), optionTargetParticipants.ToArray());
                    if (dataTransfer.TargetParticipant != null)
                    {
                        SystemCouplingParticipant participant = CurrentContext.AsCommandContext.Project.TryBind<SystemCouplingParticipant>(dataTransfer.TargetParticipant);
                        if (!optionTargetParticipants.Contains(participant.DisplayText))
                        {
                            optionTargetParticipants.Add(participant.DisplayText);
                            target = SCDetailModelUtils.CreateBasicOptionSpec(optionTargetParticipants.ToArray(), optionTargetParticipants.ToArray());
                        }

                        value = participant.DisplayText;
                        target.Default = value;
                    }

                    TableCellInfo cellTargetParticipant = new TableCellInfo(target, value);
                    cellTargetParticipant.Tag = tag;
                    cells.Add(cellTargetParticipant);
                    break;
                case ESelectionType.eDTSourceRegion:
                    // Region choices depend on the chosen participant. With no participant the
                    // drop-down is given an empty option list and an empty value, which makes the
                    // choice cascade participant → region → variable.
                    if (dataTransfer.SourceParticipant != null)
                    {
                        var availableSourceRegions = DataTransferUtilities.GetAvailableSourceRegions(dataTransfer.SourceParticipant);

                        List<string> optionSourceRegions = new List<string>();
                        foreach (DataReference entry in availableSourceRegions)
                        {
                            SystemCouplingRegion region = context.Project.TryBind<SystemCouplingRegion>(entry);
                            optionSourceRegions.Add(region.DisplayText);
                        }

                        source = SCDetailModelUtils.CreateBasicOptionSpec(optionSourceRegions.ToArray(), optionSourceRegions.ToArray());
                        if (dataTransfer.SourceRegion != null)
                        {
                            SystemCouplingRegion region = context.Project.TryBind<SystemCouplingRegion>(dataTransfer.SourceRegion);
                            if (!optionSourceRegions.Contains(region.DisplayText))
                            {
                                optionSourceRegions.Add(region.DisplayText);
                                source = SCDetailModelUtils.CreateBasicOptionSpec(optionSourceRegions.ToArray(), optionSourceRegions.ToArray());
                            }

                            value = region.DisplayText;
                            source.Default = value;
                        }
                    }
                    else
                    {
                        // An option spec with no choices keeps the cell an empty drop-down instead
                        // of a free-text field.
                        source = SCDetailModelUtils.CreateBasicOptionSpec(new string[0], new string[0]);
                    }

                    TableCellInfo cellSourceRegion = new TableCellInfo(source, value);
                    {
                        cellSourceRegion.BackColor = TableView.ReadWriteCellColor;
                        cellSourceRegion.Tag = tag;
                        cells.Add(cellSourceRegion);
                        break;
                    }

                case ESelectionType.eDTTargetRegion:
                    if (dataTransfer.TargetParticipant != null)
                    {
                        // Target regions are filtered by both the target participant and the
                        // current source variable.
                        var availableTargetRegions = DataTransferUtilities.GetAvailableTargetRegions(dataTransfer.TargetParticipant, dataTransfer.SourceVariable);
                        List<string> optionTargetRegions = new List<string>();
                        foreach (DataReference entry in availableTargetRegions)
                        {
                            SystemCouplingRegion region = context.Project.TryBind<SystemCouplingRegion>(entry);
                            optionTargetRegions.Add(region.DisplayText);
                        }

                        target = SCDetailModelUtils.CreateBasicOptionSpec(optionTargetRegions.ToArray(), optionTargetRegions.ToArray());
                        if (dataTransfer.TargetRegion != null)
                        {
                            SystemCouplingRegion region = context.Project.TryBind<SystemCouplingRegion>(dataTransfer.TargetRegion);
                            if (!optionTargetRegions.Contains(region.DisplayText))
                            {
                                optionTargetRegions.Add(region.DisplayText);
                                target = SCDetailModelUtils.CreateBasicOptionSpec(optionTargetRegions.ToArray(), optionTargetRegions.ToArray());
                            }

                            value = region.DisplayText;
                            target.Default = value;
                        }
                    }
                    else
                    {
                        target = SCDetailModelUtils.CreateBasicOptionSpec(new string[0], new string[0]);
                    }

                    TableCellInfo cellTargetRegion = new TableCellInfo(target, value);
                    {
                        cellTargetRegion.BackColor = TableView.ReadWriteCellColor;
                        cellTargetRegion.Tag = tag;
                        cells.Add(cellTargetRegion);
                        break;
                    }

                case ESelectionType.eDTSourceVariable:
                    // Source variable choices depend on the source region, with the same
                    // append-if-missing rule for the stored variable.
                    if (dataTransfer.SourceRegion != null)
                    {
                        var availableSourceVariables = DataTransferUtilities.GetAvailableSourceVariables(dataTransfer.SourceRegion);

                        List<string> optionSourceVariables = new List<string>();
                        foreach (DataReference entry in availableSourceVariables)
                        {
                            SystemCouplingVariable variable = context.Project.TryBind<SystemCouplingVariable>(entry);
                            optionSourceVariables.Add(variable.DisplayText);
                        }

                        source = SCDetailModelUtils.CreateBasicOptionSpec(optionSourceVariables.ToArray(), optionSourceVariables.ToArray());
                        if (dataTransfer.SourceVariable != null)
                        {
                            SystemCouplingVariable variable = context.Project.TryBind<SystemCouplingVariable>(dataTransfer.SourceVariable);
                            if (!optionSourceVariables.Contains(variable.DisplayText))
                            {
                                optionSourceVariables.Add(variable.DisplayText);
                                source = SCDetailModelUtils.CreateBasicOptionSpec(optionSourceVariables.ToArray(), optionSourceVariables.ToArray());
                            }

                            value = variable.DisplayText;
                            source.Default = value;
                        }
                    }
                    else
                    {
                        source = SCDetailModelUtils.CreateBasicOptionSpec(new string[0], new string[0]);
                    }

                    TableCellInfo cellSourceVariable = new TableCellInfo(source, value);
                    {
                        cellSourceVariable.Tag = tag;
                        cells.Add(cellSourceVariable);
                        break;
                    }

                case ESelectionType.eDTTargetVariable:
                    if (dataTransfer.TargetRegion != null)
                    {
                        // Target variables are filtered by the source variable as well as the
                        // target region.
                        var availableTargetVariables = DataTransferUtilities.GetAvailableTargetVariables(dataTransfer.TargetRegion, dataTransfer.SourceVariable);
                        List<string> optionTargetVariables = new List<string>();
                        foreach (DataReference entry in availableTargetVariables)
                        {
                            SystemCouplingVariable variable = context.Project.TryBind<SystemCouplingVariable>(entry);
                            optionTargetVariables.Add(variable.DisplayText);
                        }

                        target = SCDetailModelUtils.CreateBasicOptionSpec(optionTargetVariables.ToArray(), optionTargetVariables.ToArray());
                        if (dataTransfer.TargetVariable != null)
                        {
                            SystemCouplingVariable variable = context.Project.TryBind<SystemCouplingVariable>(dataTransfer.TargetVariable);
                            if (!optionTargetVariables.Contains(variable.DisplayText))
                            {
                                optionTargetVariables.Add(variable.DisplayText);
                                target = SCDetailModelUtils.CreateBasicOptionSpec(optionTargetVariables.ToArray(), optionTargetVariables.ToArray());
                            }

                            value = variable.DisplayText;
                            target.Default = value;
                        }
                    }
                    else
                    {
                        target = SCDetailModelUtils.CreateBasicOptionSpec(new string[0], new string[0]);
                    }

                    TableCellInfo cellTargetVariable = new TableCellInfo(target, value);
                    {
                        cellTargetVariable.Tag = tag;
                        cells.Add(cellTargetVariable);
                        break;
                    }

                case ESelectionType.eDTSetting:
                    // The Data Transfer Control heading gets a blank group cell only.
                    TableCellInfo cellEmpty = new TableCellInfo(string.Empty, true);
                    cellEmpty.Tag = tag;
                    cellEmpty.BackColor = TableView.GroupColor;
                    cells.Add(cellEmpty);
                    break;
                case ESelectionType.eDTSettingsTransferAt:
                    dataTransferSettings = context.Project.TryBind<DataTransferSettingsEntity>(tag.Reference);
                    // Option values are enum names and labels come from TransferAtTypeStrings. The
                    // cell value is the current TransferAt name, so it matches one option value.
                    target = new OptionSpec();
                    IList<TransferAtType> transferAtOptions = DataTransferSettingsEntity.GetValidTransferAtOptions;
                    List<string> transferAtOptionStrings = new List<string>();
                    List<string> transferAtDisplayStrings = new List<string>();
                    foreach (TransferAtType option in transferAtOptions)
                    {
                        transferAtOptionStrings.Add(option.ToString());
                        transferAtDisplayStrings.Add(TransferAtTypeStrings[option]);
                    }

                    target.Options = transferAtOptionStrings.ToArray();
                    target.OptionLabels = transferAtDisplayStrings.ToArray();
                    target.Default = dataTransferSettings.TransferAt.ToString();

                    TableCellInfo cellTransferAt = new TableCellInfo(target, dataTransferSettings.TransferAt.ToString())
                    {
                        Tag = tag
                    };
                    cells.Add(cellTransferAt);
                    break;
                case ESelectionType.eDTSettingsUnderRelaxation:
                    dataTransferSettings = context.Project.TryBind<DataTransferSettingsEntity>(tag.Reference);
                    RealSpec<double> underRelaxationSpec = new RealSpec<double>();

                    TableCellInfo cellUnderRelaxation = new TableCellInfo(underRelaxationSpec, dataTransferSettings.UnderRelaxationFactor.ToString(CultureInfo.InvariantCulture));
                    cellUnderRelaxation.Tag = tag;
                    cells.Add(cellUnderRelaxation);
                    break;
                case ESelectionType.eDTSettingsConvergenceTarget:
                    dataTransferSettings = context.Project.TryBind<DataTransferSettingsEntity>(tag.Reference);
                    RealSpec<double> convergenceTargetSpec = new RealSpec<double>
                    {
                        // 0.01 is the default R-M-S Convergence target and should be displayed as a placeholder in UI
                        Default = 0.01,
                    };

                    TableCellInfo cellConvergenceTarget = new TableCellInfo(convergenceTargetSpec, dataTransferSettings.ConvergenceTarget.ToString(CultureInfo.InvariantCulture));
                    cellConvergenceTarget.Tag = tag;
                    cells.Add(cellConvergenceTarget);
                    break;
                case ESelectionType.eDTSettingsRamping:
                    dataTransferSettings = context.Project.TryBind<DataTransferSettingsEntity>(tag.Reference);
                    target = new OptionSpec();

                    // Valid ramping options come from the settings instance, so the list can vary
                    // per transfer. Each option must have a label in RampingTypeStrings.
                    IList<RampingType> ramping = dataTransferSettings.GetValidRampingOptions();
                    List<string> rampOptionStrings = new List<string>();
                    List<string> rampDisplayStrings = new List<string>();
                    foreach (RampingType option in ramping)
                    {
                        rampOptionStrings.Add(option.ToString());
                        rampDisplayStrings.Add(RampingTypeStrings[option]);
                    }

                    target.Options = rampOptionStrings.ToArray();
                    target.OptionLabels = rampDisplayStrings.ToArray();
                    target.Default = dataTransferSettings.Ramping.ToString();

                    TableCellInfo cellRamping = new TableCellInfo(target, dataTransferSettings.Ramping.ToString())
                    {
                        Tag = tag
                    };

                    cells.Add(cellRamping);
                    break;
            }

            // Set background color and tool tip
            Dictionary<string, string> errors = (dataTransferSettings != null) ? dataTransferSettings.Errors : ((dataTransfer != null) ? dataTransfer.Errors : new Dictionary<string, string>());

            // Only row kinds listed in DataTransferProperties can be flagged. Headings and the
            // control group row are skipped.
            string propertyName;
            if (DataTransferProperties.TryGetValue(tag.SelectionType, out propertyName))
            {
                // Set background color for first cell if entity property is error-ed.
                string error;
                // An error stored under the row's property name recolours the first cell and puts
                // the message in its tool tip, overriding the colour chosen above.
                if (errors.TryGetValue(propertyName, out error))
                {
                    cells[0].BackColor = TableView.UnderdefinedColor;
                    cells[0].ToolTipText = error;
                }
            }

            node.Cells = cells;
        }

        /// <summary>
        /// Creates the appendix cells for analysis settings.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="context">     whatever context is needed to execute the commands - either 
        ///                         from context.QueryContext or context.CommandContext.  </param>
        /// <param name="tag">The tag.</param>
        internal static void CreateAppendixCellsForAnalysisSettings(TreeNodeInfo node, IExecutionContext context, SCDetailTag tag)
        {
            // Builds the value cell for analysis-settings rows. Editable values are formatted with
            // the invariant culture so the setter can parse them back the same way.
            var cells = new List<TableCellInfo>();
            var analysisSettings = context.Project.TryBind<AnalysisSettingsEntity>(tag.Reference);

            switch (tag.SelectionType)
            {
                case ESelectionType.eAnalysisSettingsAnalysisType:
                    // The current analysis type is appended when it is not among the valid ones,
                    // so a stored but no longer valid type can still be displayed and selected.
                    var analysisTypes = analysisSettings.GetValidAnalysisTypes();

                    if (!analysisTypes.Contains(analysisSettings.AnalysisType))
                    {
                        analysisTypes.Add(analysisSettings.AnalysisType);
                    }

                    var stringOptions = new string[analysisTypes.Count];
                    var index = 0;
                    // When the only participants are of one particular kind (as judged by the
                    // validation rule), every label, including the displayed value, gets a
                    // "(Beta)" suffix. The setter accepts both forms.
                    bool isFluentOnlySimulation = Melmedex.MultiphysicsCoupling.Core.Rules.ValidationRules.FluentOnlyParticipants(analysisSettings.Container.GetDataObjectsByType<SystemCouplingParticipant>());
                    Utilities.IsBeta();

                    // Options are written in the order GetValidAnalysisTypes returns, with any
                    // appended current type last.
                    foreach (var option in analysisTypes)
                    {
                        stringOptions[index] = AnalysisTypeStrings[option];

                        if (isFluentOnlySimulation)
                        {
                            stringOptions[index] = Message.Format("{0} (Beta)", AnalysisTypeStrings[option]);
                        }

                        index++;
                    }

                    // The value uses the same label table and suffix rule as the options, so it
                    // matches one of them exactly.
                    string value = AnalysisTypeStrings[analysisSettings.AnalysisType];

                    if (isFluentOnlySimulation)
                    {
                        value = Message.Format("{0} (Beta)", AnalysisTypeStrings[analysisSettings.AnalysisType]);
                    }

                    // Both the third argument and the colour turn on the option count. A single
                    // option gets ReadOnlyCellColor, and two or more get ReadWriteCellColor.
                    TableCellInfo cellAnalysisType = new TableCellInfo(SCDetailModelUtils.CreateBasicOptionSpec(stringOptions, stringOptions), value, stringOptions.Length == 1)
                    {
                        BackColor = stringOptions.Length > 1 ? TableView.ReadWriteCellColor : TableView.ReadOnlyCellColor,
                        Tag = tag,
                    };

                    cells.Add(cellAnalysisType);
                    break;

                case ESelectionType.eAnalysisSettingsInitializationControls:
                case ESelectionType.eAnalysisSettingsDurationControls:
                case ESelectionType.eAnalysisSettingsIterationControls:
                    // The three group rows carry a blank string cell so their band spans the value
                    // column. Their children are built by GetChildrenForAnalysisSettings.
                    TableCellInfo cellControls = new TableCellInfo(string.Empty, true);
                    cellControls.BackColor = TableView.GroupColor;
                    cellControls.Tag = tag;
                    cellControls.Spec = new StringSpec();
                    cells.Add(cellControls);
                    break;

                case ESelectionType.eAnalysisSettingsCouplingInitialization:
                    List<string> initializationOptions;
                    List<string> initializationPossibleIntValues;
                    string initializationTypeString;

                    // Option values, labels and the current selection all come from Utils. The
                    // setter decodes the edited text with the other GetInitializationOptions
                    // overload, so the two must agree on the format.
                    Utils.GetInitializationOptions(analysisSettings, out initializationOptions, out initializationPossibleIntValues, out initializationTypeString);

                    TableCellInfo cellCouplingInitialization = new TableCellInfo(
                        SCDetailModelUtils.CreateBasicOptionSpec(initializationPossibleIntValues.ToArray(), initializationOptions.ToArray()), initializationTypeString)
                    {
                        BackColor = TableView.ReadWriteCellColor,
                        Tag = tag,
                    };

                    cells.Add(cellCouplingInitialization);
                    break;

                case ESelectionType.eAnalysisSettingsDurationDefinedBy:
                    // As with analysis type, a stored duration mode that is no longer valid is
                    // appended so it still displays. The option text is the localized label, which
                    // the setter maps back.
                    var durationDefinedBy = analysisSettings.GetValidDurationOptions();

                    if (!durationDefinedBy.Contains(analysisSettings.DurationDefinedBy))
                    {
                        durationDefinedBy.Add(analysisSettings.DurationDefinedBy);
                    }

                    stringOptions = new string[durationDefinedBy.Count];
                    index = 0;

                    foreach (var option in durationDefinedBy)
                    {
                        stringOptions[index] = DurationTypeStrings[option];
                        index++;
                    }

                    // Reuses stringOptions, index and value declared in the analysis-type case.
                    // Those locals share the switch's scope.
                    value = DurationTypeStrings[analysisSettings.DurationDefinedBy];

                    TableCellInfo cellDurationDefinedBy = new TableCellInfo(SCDetailModelUtils.CreateBasicOptionSpec(stringOptions, stringOptions), value)
                    {
                        BackColor = TableView.ReadWriteCellColor,
                        Tag = tag,
                    };

                    cells.Add(cellDurationDefinedBy);
                    break;
                case ESelectionType.eAnalysisSettingsStartTime:
                    RealSpec<double> startTimeRealSpec = new RealSpec<double>();
                    string startTimeString = string.Empty;
                    // A missing start time shows as an empty cell rather than zero. Only the
                    // number is shown; the unit stays on the entity and is reused by the setter.
                    if (analysisSettings.StartTime != null)
                    {
                        startTimeString = analysisSettings.StartTime.Value.ToString(CultureInfo.InvariantCulture);
                    }

                    TableCellInfo cellStartTime = new TableCellInfo(startTimeRealSpec, startTimeString)
                    {
                        Tag = tag
                    };

                    cells.Add(cellStartTime);
                    break;
                case ESelectionType.eAnalysisSettingsDurationEndTime:
                    RealSpec<double> endTimeRealSpec = new RealSpec<double>();
                    string endTimeString = string.Empty;
                    if (analysisSettings.EndTime != null)
                    {
                        endTimeString = analysisSettings.EndTime.Value.ToString(CultureInfo.InvariantCulture);
                    }

                    TableCellInfo cellEndTime = new TableCellInfo(endTimeRealSpec, endTimeString)
                    {
                        Tag = tag
                    };

                    cells.Add(cellEndTime);
                    break;
                case ESelectionType.eAnalysisSettingsDurationSteps:
                    // Integer counts are shown with the invariant culture and read back with
                    // Convert.ToInt32 under the same culture.
                    TableCellInfo cellDurationSteps = new TableCellInfo(new IntegerSpec<int>(), analysisSettings.NumberOfSteps.ToString(CultureInfo.InvariantCulture))
                    {
                        Tag = tag
                    };

                    cells.Add(cellDurationSteps);
                    break;
                case ESelectionType.eAnalysisSettingsStepSize:
                    RealSpec<double> stepSizeRealSpec = new RealSpec<double>();
                    string stepSizeString = string.Empty;
                    if (analysisSettings.StepSize != null)
                    {
                        stepSizeString = analysisSettings.StepSize.Value.ToString(CultureInfo.InvariantCulture);
                    }

                    TableCellInfo cellStepSize = new TableCellInfo(stepSizeRealSpec, stepSizeString)
                    {
                        Tag = tag
                    };
                    cells.Add(cellStepSize);
                    break;
                case ESelectionType.eAnalysisSettingsMinimumIterations:
                    TableCellInfo cellIterations = new TableCellInfo(new IntegerSpec<int>(), analysisSettings.MinimumIteration.ToString(CultureInfo.InvariantCulture))
                    {
                        Tag = tag
                    };

                    cells.Add(cellIterations);
                    break;
                case ESelectionType.eAnalysisSettingsMaximumIterations:
                    TableCellInfo cellMaxIterations = new TableCellInfo(new IntegerSpec<int>(), analysisSettings.MaximumIteration.ToString(CultureInfo.InvariantCulture))
                    {
                        Tag = tag
                    };

                    cells.Add(cellMaxIterations);
                    break;
            }

            // Only row kinds mapped in AnalysisSettingProperties can be flagged. The three group
            // rows have no property and are never flagged.
            string propertyName;
            if (AnalysisSettingProperties.TryGetValue(tag.SelectionType, out propertyName))
            {
                // Set background color for first cell if entity property is error-ed.
                string error;
                if (analysisSettings.Errors.TryGetValue(propertyName, out error))
                {
                    cells[0].BackColor = TableView.UnderdefinedColor;
                    cells[0].ToolTipText = error;
                }
            }

            // Row kinds not handled above end with an empty cell list.
            node.Cells = cells;
        }

        /// <summary>
        /// Creates the appendix cells for sequence control.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="tag">The tag.</param>
        internal static void CreateAppendixCellsForSequenceControl(TreeNodeInfo node, SCDetailTag tag)
        {
            // Builds the drop-down for one participant's sequence number. The options are the
            // valid sequence numbers as invariant strings.
            List<TableCellInfo> cells = new List<TableCellInfo>();
            SequenceControlEntity control = CurrentContext.AsQueryContext.Project.TryBind<SequenceControlEntity>(tag.Reference);
            if (tag.SelectionType == ESelectionType.eSequenceControlEntry)
            {
                int[] options = control.GetValidSequenceOptions();
                string[] stringOptions = new string[options.Length];
                for (int index = 0; index < options.Length; index++)
                {
                    stringOptions[index] = options[index].ToString(CultureInfo.InvariantCulture);
                }

                // The tag index is the position counted while GetChildrenForSequenceControl
                // enumerated Sequence. It selects the matching value here on the assumption that
                // Values enumerates in the same order as the pairs. Example: the third participant
                // listed has index 2 and shows sequenceValues[2].
                int[] sequenceValues = new int[control.Sequence.Count];
                control.Sequence.Values.CopyTo(sequenceValues, 0);
                string value = sequenceValues[tag.Index].ToString(CultureInfo.InvariantCulture);

                TableCellInfo cellValue = new TableCellInfo(SCDetailModelUtils.CreateBasicOptionSpec(stringOptions, stringOptions), value)
                {
                    BackColor = TableView.ReadWriteCellColor,
                    Tag = tag,
                };

                cells.Add(cellValue);
            }

            node.Cells = cells;
        }

        /// <summary>
        /// Creates the appendix cells for result files output controls.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="tag">The tag.</param>
        internal static void CreateAppendixCellsForResultFilesOutputControls(TreeNodeInfo node, SCDetailTag tag)
        {
            // Builds the value cell for one intermediate-output property, chosen by the tag's
            // OptionalKey.
            List<TableCellInfo> cells = new List<TableCellInfo>();
            if (tag.SelectionType == ESelectionType.eIntermediateResultFileOutputControlsEntity)
            {
                TableCellInfo cell;
                IntermediateResultFilesOutputControls control = CurrentContext.AsQueryContext.Project.TryBind<IntermediateResultFilesOutputControls>(tag.Reference);
                string keyType = tag.OptionalKey;
                switch (keyType)
                {
                    case "OutputFrequency":
                        {
                            // Option values are the enum names and labels come from
                            // OutputFrequencyStrings. The displayed value is the current enum
                            // name, and SetResultFilesOutputControlsEntityCellData parses the
                            // edited text back with Enum.Parse.
                            var availableOptions = Enum.GetNames(typeof(OutputFrequencyType));
                            string[] displayOptionNames = new string[availableOptions.Length];
                            for (int index = 0; index < availableOptions.Length; index++)
                            {
                                displayOptionNames[index] = IntermediateResultFilesOutputControls.OutputFrequencyStrings[(OutputFrequencyType)Enum.Parse(typeof(OutputFrequencyType), availableOptions[index])];
                            }

                            string displayValueName = control.OutputFrequency.ToString();

                            cell = new TableCellInfo(SCDetailModelUtils.CreateBasicOptionSpec(displayOptionNames, availableOptions), displayValueName)
                            {
                                BackColor = TableView.ReadWriteCellColor,
                                Tag = tag,
                            };
                            cells.Add(cell);
                            break;
                        }

                    case "StepInterval":
                        // Step interval is shown as a plain editable value. The setter parses it
                        // with int.Parse under the invariant culture.
                        cell = new TableCellInfo(control.StepInterval, false)
                        {
                            BackColor = TableView.ReadWriteCellColor,
                            Tag = tag,
                        };
                        cells.Add(cell);
                        break;
                }

                // Dissemination of property notification
                string errorValue;
                // The property key doubles as the error key, so an error recorded for
                // OutputFrequency or StepInterval flags that row's first cell.
                if (control.Errors.TryGetValue(keyType, out errorValue))
                {
                    cells[0].BackColor = TableView.UnderdefinedColor;
                    cells[0].ToolTipText = errorValue;
                }

                node.Cells = cells;
            }

            // Other selection types leave the node with an empty cell list.
            node.Cells = cells;
        }

        /// <summary>
        /// Creates the appendix cells for expert settings.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="tag">The tag.</param>
        private static void CreateAppendixCellsForExpertSettings(TreeNodeInfo node, SCDetailTag tag)
        {
            // Builds the value cell for one expert setting, keyed by OptionalKey.
            List<TableCellInfo> cells = new List<TableCellInfo>();
            if (tag.SelectionType == ESelectionType.eExpertSettingsEntity)
            {
                var expertEntity = CurrentContext.AsQueryContext.Project.TryBind<ExpertSettingsEntity>(tag.Reference);
                string settingValue = expertEntity.Settings[tag.OptionalKey];
                TableCellInfo cell;
                // A setting with a non-empty list of allowed values becomes a drop-down. The third
                // argument is true only when exactly one value is allowed and the current value is
                // that value.
                var valueOptions = expertEntity.GetValueOptions(tag.OptionalKey);
                if (valueOptions != null && valueOptions.Count != 0)
                {
                    string[] options = valueOptions.ToArray();
                    cell = new TableCellInfo(SCDetailModelUtils.CreateBasicOptionSpec(options, options), settingValue, options.Length == 1 && valueOptions.Contains(settingValue));
                }
                else
                {
                    // Settings without an option list become free text.
                    cell = new TableCellInfo(settingValue, false);
                }

                cell.BackColor = TableView.ReadWriteCellColor;
                cell.Tag = tag;
                cells.Add(cell);
            }

            node.Cells = cells;
        }

        /// <summary>
        /// Creates the appendix cells for solution information.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="tag">The tag.</param>
        private static void CreateAppendixCellsForSolutionInformation(TreeNodeInfo node, SCDetailTag tag)
        {
            // Shows the solution information's file path as read-only text.
            List<TableCellInfo> cells = new List<TableCellInfo>();
            if (tag.SelectionType == ESelectionType.eSolutionInformationEntity)
            {
                string filePath = CurrentContext.AsQueryContext.Project.TryBind<SolutionInformationEntity>(tag.Reference).FilePath;
                // A null path shows as empty. Other paths are expanded with Path.GetFullPath,
                // which resolves a relative path against the process's current directory.
                filePath = filePath == null ? string.Empty : Path.GetFullPath(filePath);
                TableCellInfo cell = new TableCellInfo(filePath, true)
                {
                    BackColor = TableView.ReadWriteCellColor,
                    Tag = tag,
                };
                cells.Add(cell);
            }

            node.Cells = cells;
        }

        /// <summary>
        /// Creates the appendix cells for execution control.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="tag">The tag.</param>
        private static void CreateAppendixCellsForExecutionControl(TreeNodeInfo node, SCDetailTag tag)
        {
            // Builds the coupling-engine drop-down. The cell value is the version as plain integer
            // text, for example 1 gives "1", which the setter reads back with int.Parse.
            List<TableCellInfo> cells = new List<TableCellInfo>();
            if (tag.SelectionType == ESelectionType.eExecutionControl)
            {
                var control = CurrentContext.AsQueryContext.Project.TryBind<ExecutionControlSettingsEntity>(tag.Reference);
                string value = control.EngineVersion.ToString();
                string[] optionLabels = new string[] { "1.0", "2.0" };
                string[] options = new string[] { "1", "2" };
                OptionSpec spec = SCDetailModelUtils.CreateBasicOptionSpec(optionLabels, options);
                // Version 2 is shown read-only, but IsBeta below can make it editable again. The
                // beta check runs last, so it wins.
                if (control.EngineVersion == 2)
                {
                    spec.Access = SpecAccess.ReadOnly;
                }

                if (Utilities.IsBeta())
                {
                    spec.Access = SpecAccess.ReadWrite;
                }

                // The tool tip warns that changing the engine clears the solution's generated
                // data, which SetExecutionControlEntityCellData does before it stores the new
                // version.
                TableCellInfo cell = new TableCellInfo(spec, value)
                {
                    BackColor = TableView.ReadWriteCellColor,
                    Tag = tag,
                    ToolTipText = Message.Format("Changing this will immediately clear generated data for this Solution."),
                };
                cells.Add(cell);
            }

            node.Cells = cells;
        }
        #endregion

        #region GetChildren
        /// <summary>
        /// Gets the children for participant.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>List of child tree nodes.</returns>
        internal List<TreeNodeInfo> GetChildrenForParticipant(TreeNodeInfo parent)
        {
            // Builds rows for region selections. With a null parent, several regions get one
            // expandable heading each, while a single region gets its topology, input and output
            // rows directly. Expanding a heading or a variable row calls this again with that row
            // as parent.
            List<TreeNodeInfo> children = new List<TreeNodeInfo>();

            SCDetailTag tag = null;
            TreeNodeInfo current = null;

            if (parent == null)
            {
                // Count is at least 1 here, because GetChildren returns early on an empty list, so
                // the else branch handles exactly one reference.
                if (entityRefs.Count > 1)
                {
                    foreach (var entry in this.entityRefs)
                    {
                        // Each region is read under its container's read lock, which is released
                        // when the using block ends.
                        using (CurrentContext.AsQueryContext.ContainerReadLock(entry.Container))
                        {
                            switch (entry.Type)
                            {
                                case nameof(SystemCouplingRegion):
                                    tag = new SCDetailTag(entry, ESelectionType.eRegionHeading);
                                    var region = CurrentContext.AsQueryContext.Project.TryBind<SystemCouplingRegion>(entry);
                                    // Non-region references are skipped. Each heading starts
                                    // expanded, so the view asks for its topology and variable
                                    // rows at once through the eRegionHeading branch below.
                                    current = SCDetailModelUtils.AddNode(tag, region.DisplayText, "facecomp", true, TableView.GroupColor);
                                    current.IsExpanded = true;
                                    CreateAppendixCells(current, CurrentContext.AsQueryContext, tag);
                                    children.Add(current);
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    using (CurrentContext.AsQueryContext.ContainerReadLock(entityRefs[0].Container))
                    {
                        switch (entityRefs[0].Type)
                        {
                            case nameof(SystemCouplingRegion):
                                // The single reference is assumed to be a region. Any other type
                                // falls through the switch and yields no rows.
                                tag = new SCDetailTag(entityRefs[0], ESelectionType.eTopology);
                                current = SCDetailModelUtils.AddNode(tag, Message.Format("Topology"), null, true, TableView.ReadWriteCellColor);
                                CreateAppendixCells(current, CurrentContext.AsQueryContext, tag);
                                children.Add(current);

                                DataReferenceSet inputs;
                                // The read lock taken above is suspended while GetVariables runs
                                // and is restored when the using block ends, so the query is not
                                // made while this method holds the container lock.
                                using (CurrentContext.AsQueryContext.SuspendContainerLock(entityRefs[0].Container))
                                {
                                    inputs = GetVariables.InvokeAndWait(CurrentContext.AsQueryContext, entityRefs[0], InputOutput.input);
                                }

                                // One Input row per input variable, each expanded so its Physical
                                // Type child shows. Outputs follow the same pattern after all
                                // inputs.
                                foreach (var entry in inputs)
                                {
                                    tag = new SCDetailTag(entry, ESelectionType.eInputVariable);
                                    current = SCDetailModelUtils.AddNode(tag, Message.Format("Input"), "inputvariable", true, TableView.ReadWriteCellColor);
                                    current.IsExpanded = true;
                                    CreateAppendixCells(current, CurrentContext.AsQueryContext, tag);
                                    children.Add(current);
                                }

                                DataReferenceSet outputs;
                                using (CurrentContext.AsQueryContext.SuspendContainerLock(entityRefs[0].Container))
                                {
                                    outputs = GetVariables.InvokeAndWait(CurrentContext.AsQueryContext, entityRefs[0], InputOutput.output);
                                }

                                foreach (var entry in outputs)
                                {
                                    tag = new SCDetailTag(entry, ESelectionType.eOutputVariable);
                                    current = SCDetailModelUtils.AddNode(tag, Message.Format("Output"), "outputvariable", true, TableView.ReadWriteCellColor);
                                    current.IsExpanded = true;
                                    CreateAppendixCells(current, CurrentContext.AsQueryContext, tag);
                                    children.Add(current);
                                }

                                break;
                        }
                    }
                }
            }
            else
            {
                // A parent without an SCDetailTag gets no children.
                if ((parent.Tag as SCDetailTag) != null)
                {
                    SCDetailTag outerTag = parent.Tag as SCDetailTag;
                    switch (outerTag.Selection)
                    {
                        case ESelectionType.eInputVariable:
                            // A variable row's only child shows the variable's physical type,
                            // built on the same variable reference.
                            tag = new SCDetailTag(outerTag.Reference, ESelectionType.eInputSubNode);
                            current = SCDetailModelUtils.AddNode(tag, Message.Format("Physical Type"), null, true, TableView.ReadWriteCellColor);
                            current.TextAlignment = Alignment.eCenterRight;
                            CreateAppendixCells(current, CurrentContext.AsQueryContext, tag);
                            children.Add(current);

                            break;
                        case ESelectionType.eOutputVariable:
                            tag = new SCDetailTag(outerTag.Reference, ESelectionType.eOutputSubNode);
                            current = SCDetailModelUtils.AddNode(tag, Message.Format("Physical Type"), null, true, TableView.ReadWriteCellColor);
                            current.TextAlignment = Alignment.eCenterRight;
                            CreateAppendixCells(current, CurrentContext.AsQueryContext, tag);
                            children.Add(current);

                            break;
                        // Expanding a region heading from the multi-region view rebuilds the same
                        // topology, input and output rows as the single-region case. Here the
                        // variables are queried without the container lock being taken.
                        case ESelectionType.eRegionHeading:
                            tag = new SCDetailTag(outerTag.Reference, ESelectionType.eTopology);
                            current = SCDetailModelUtils.AddNode(tag, Message.Format("Topology"), null, true, TableView.ReadWriteCellColor);
                            CreateAppendixCells(current, CurrentContext.AsQueryContext, tag);
                            children.Add(current);

                            var inputs = GetVariables.InvokeAndWait(CurrentContext.AsQueryContext, outerTag.Reference, InputOutput.input);
                            foreach (var entry in inputs)
                            {
                                tag = new SCDetailTag(entry, ESelectionType.eInputVariable);
                                current = SCDetailModelUtils.AddNode(tag, "Input", "inputvariable", true, TableView.ReadWriteCellColor);
                                current.IsExpanded = true;
                                CreateAppendixCells(current, CurrentContext.AsQueryContext, tag);
                                children.Add(current);
                            }

                            var outputs = GetVariables.InvokeAndWait(CurrentContext.AsQueryContext, outerTag.Reference, InputOutput.output);
                            foreach (var entry in outputs)
                            {
                                tag = new SCDetailTag(entry, ESelectionType.eOutputVariable);
                                current = SCDetailModelUtils.AddNode(tag, "Output", "outputvariable", true, TableView.ReadWriteCellColor);
                                current.IsExpanded = true;
                                CreateAppendixCells(current, CurrentContext.AsQueryContext, tag);
                                children.Add(current);
                            }

                            break;
                    }
                }
            }

            return children;
        }

        /// <summary>
        /// Gets the children for data transfer entity.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>List of child tree nodes.</returns>
        internal List<TreeNodeInfo> GetChildrenForDataTransferEntity(TreeNodeInfo parent)
        {
            // Builds rows for data-transfer selections. Several transfers get one heading each. A
            // single transfer, or an expanded heading, gets Source, Target and Data Transfer
            // Control groups, and each group expands into its own rows.
            List<TreeNodeInfo> children = new List<TreeNodeInfo>();

            SCDetailTag tag = null;
            TreeNodeInfo current = null;

            if (parent == null)
            {
                // Only DataTransfer references produce headings. Other types in a mixed selection
                // are skipped.
                if (entityRefs.Count > 1)
                {
                    foreach (var entry in entityRefs)
                    {
                        using (CurrentContext.AsQueryContext.ContainerReadLock(entry.Container))
                        {
                            switch (entry.Type)
                            {
                                case "DataTransfer":
                                    tag = new SCDetailTag(entry, ESelectionType.eDataTransferHeading);
                                    var dataTransferEntity = CurrentContext.AsQueryContext.Project.TryBind<DataTransferEntity>(entry);
                                    current = SCDetailModelUtils.AddNode(tag, dataTransferEntity.DisplayText, "transferdata24x16", true, TableView.ReadOnlyCellColor);
                                    // Suppressed takes precedence over attention-required when
                                    // picking the state icon.
                                    if (dataTransferEntity.IsSuppressed)
                                    {
                                        current.StateImage = "Suppress24x16";
                                    }
                                    else if (dataTransferEntity.ObjectState == Melmedex.ProjectSchematic.State.AttentionRequired)
                                    {
                                        current.StateImage = "AttentionRequired24x16";
                                    }

                                    current.IsExpanded = true;
                                    CreateAppendixCells(current, CurrentContext.AsQueryContext, tag);
                                    children.Add(current);
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // Single transfer: Count is exactly 1 here, and the three groups are built
                    // without a container lock.
                    tag = new SCDetailTag(entityRefs[0], ESelectionType.eDTSourceHeading);
                    current = SCDetailModelUtils.AddNode(tag, Message.Format("Source"), null, true, TableView.GroupColor);
                    current.IsExpanded = true;
                    CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                    children.Add(current);

                    tag = new SCDetailTag(entityRefs[0], ESelectionType.eDTTargetHeading);
                    current = SCDetailModelUtils.AddNode(tag, Message.Format("Target"), null, true, TableView.GroupColor);
                    CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                    current.IsExpanded = true;
                    children.Add(current);

                    var dataTransferEntity = CurrentContext.AsCommandContext.Project.TryBind<DataTransferEntity>(entityRefs[0]);
                    // The control group is tagged with the transfer's settings reference, not the
                    // transfer itself. Its children therefore bind DataTransferSettingsEntity, and
                    // their edits are routed by SetCellData to the settings setter.
                    tag = new SCDetailTag(dataTransferEntity.TransferSettings, ESelectionType.eDTSetting);
                    current = SCDetailModelUtils.AddNode(tag, Message.Format("Data Transfer Control"), null, true, TableView.GroupColor);
                    current.IsExpanded = true;
                    CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                    children.Add(current);
                }
            }
            else
            {
                if ((parent.Tag as SCDetailTag) != null)
                {
                    SCDetailTag outerTag = parent.Tag as SCDetailTag;
                    // Every nested expansion below runs under the read lock of the tagged entity's
                    // container.
                    using (CurrentContext.AsQueryContext.ContainerReadLock(outerTag.Reference.Container))
                    {
                        switch (outerTag.Selection)
                        {
                            // Same three groups as the single-transfer root, built for the
                            // heading's transfer.
                            case ESelectionType.eDataTransferHeading:
                                tag = new SCDetailTag(outerTag.Reference, ESelectionType.eDTSourceHeading);
                                current = SCDetailModelUtils.AddNode(tag, Message.Format("Source"), null, true, TableView.GroupColor);
                                current.IsExpanded = true;
                                CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                children.Add(current);

                                tag = new SCDetailTag(outerTag.Reference, ESelectionType.eDTTargetHeading);
                                current = SCDetailModelUtils.AddNode(tag, Message.Format("Target"), null, true, TableView.GroupColor);
                                CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                current.IsExpanded = true;
                                children.Add(current);

                                var myDataTransfer = CurrentContext.AsCommandContext.Project.TryBind<DataTransferEntity>(outerTag.Reference);
                                tag = new SCDetailTag(myDataTransfer.TransferSettings, ESelectionType.eDTSetting);
                                current = SCDetailModelUtils.AddNode(tag, Message.Format("Data Transfer Control"), null, true, TableView.GroupColor);
                                current.IsExpanded = true;
                                CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                children.Add(current);
                                break;
                            // Source group: participant, region, then variable. This order matches
                            // the dependency, since each drop-down's options depend on the row
                            // above it.
                            case ESelectionType.eDTSourceHeading:
                                tag = new SCDetailTag(outerTag.Reference, ESelectionType.eDTSourceParticipant);
                                current = SCDetailModelUtils.AddNode(tag, Message.Format("Participant"), null, true, TableView.ReadWriteCellColor);
                                CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                children.Add(current);

                                tag = new SCDetailTag(outerTag.Reference, ESelectionType.eDTSourceRegion);
                                current = SCDetailModelUtils.AddNode(tag, Message.Format("Region"), null, true, TableView.ReadWriteCellColor);
                                CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                children.Add(current);

                                tag = new SCDetailTag(outerTag.Reference, ESelectionType.eDTSourceVariable);
                                current = SCDetailModelUtils.AddNode(tag, Message.Format("Variable"), null, true, TableView.ReadWriteCellColor);
                                CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                children.Add(current);
                                break;
                            case ESelectionType.eDTTargetHeading:
                                tag = new SCDetailTag(outerTag.Reference, ESelectionType.eDTTargetParticipant);
                                current = SCDetailModelUtils.AddNode(tag, Message.Format("Participant"), null, true, TableView.ReadWriteCellColor);
                                CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                children.Add(current);

                                tag = new SCDetailTag(outerTag.Reference, ESelectionType.eDTTargetRegion);
                                current = SCDetailModelUtils.AddNode(tag, Message.Format("Region"), null, true, TableView.ReadWriteCellColor);
                                CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                children.Add(current);

                                tag = new SCDetailTag(outerTag.Reference, ESelectionType.eDTTargetVariable);
                                current = SCDetailModelUtils.AddNode(tag, Message.Format("Variable"), null, true, TableView.ReadWriteCellColor);
                                CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                children.Add(current);
                                break;
                            // Transfer At is always shown. The other three settings apply only
                            // when data is transferred at the start of each iteration.
                            case ESelectionType.eDTSetting:
                                var dataTransferSettings = CurrentContext.AsCommandContext.Project.TryBind<DataTransferSettingsEntity>(outerTag.Reference);
                                tag = new SCDetailTag(outerTag.Reference, ESelectionType.eDTSettingsTransferAt);
                                current = SCDetailModelUtils.AddNode(tag, Message.Format("Transfer At"), null, true, TableView.ReadWriteCellColor);
                                CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                children.Add(current);

                                // Example: switching Transfer At to StartOfStep hides the
                                // under-relaxation, convergence target and ramping rows the next
                                // time this group is expanded.
                                if (dataTransferSettings.TransferAt == TransferAtType.StartOfIteration)
                                {
                                    tag = new SCDetailTag(outerTag.Reference, ESelectionType.eDTSettingsUnderRelaxation);
                                    current = SCDetailModelUtils.AddNode(tag, Message.Format("Under Relaxation Factor"), null, true, TableView.ReadWriteCellColor);
                                    CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                    children.Add(current);

                                    tag = new SCDetailTag(outerTag.Reference, ESelectionType.eDTSettingsConvergenceTarget);
                                    current = SCDetailModelUtils.AddNode(tag, Message.Format("RMS Convergence Target"), null, true, TableView.ReadWriteCellColor);
                                    CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                    children.Add(current);

                                    tag = new SCDetailTag(outerTag.Reference, ESelectionType.eDTSettingsRamping);
                                    string rampTag = $"{Message.Format("Ramping")}";
                                    current = SCDetailModelUtils.AddNode(tag, Message.Format("Ramping"), null, true, TableView.ReadWriteCellColor, rampTag);
                                    CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                    children.Add(current);
                                }

                                break;
                        }
                    }
                }
            }

            return children;
        }

        /// <summary>
        /// Gets the children for  analysis settings.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>List of child tree nodes.</returns>
        internal List<TreeNodeInfo> GetChildrenForAnalysisSettings(TreeNodeInfo parent)
        {
            // Builds analysis-settings rows. The root gets Analysis Type plus three expanded
            // groups, and expanding a group adds the rows its current settings call for.
            List<TreeNodeInfo> children = new List<TreeNodeInfo>();

            SCDetailTag tag = null;
            TreeNodeInfo current = null;

            // Each AnalysisSettings reference in the selection contributes its four root rows.
            // Other types are skipped.
            if (parent == null)
            {
                foreach (var entry in entityRefs)
                {
                    using (CurrentContext.AsQueryContext.ContainerReadLock(entry.Container))
                    {
                        switch (entry.Type)
                        {
                            case "AnalysisSettings":
                                tag = new SCDetailTag(entry, ESelectionType.eAnalysisSettingsAnalysisType);
                                current = SCDetailModelUtils.AddNode(tag, Message.Format("Analysis Type"), null, true, TableView.ReadWriteCellColor);
                                CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                children.Add(current);

                                // Groups start expanded, so the view at once asks for their
                                // children through the parent branch below.
                                tag = new SCDetailTag(entry, ESelectionType.eAnalysisSettingsInitializationControls);
                                current = SCDetailModelUtils.AddNode(tag, Message.Format("Initialization Controls"), null, true, TableView.GroupColor);
                                CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                current.IsExpanded = true;
                                children.Add(current);

                                tag = new SCDetailTag(entry, ESelectionType.eAnalysisSettingsDurationControls);
                                current = SCDetailModelUtils.AddNode(tag, Message.Format("Duration Controls"), null, true, TableView.GroupColor);
                                CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                current.IsExpanded = true;
                                children.Add(current);

                                tag = new SCDetailTag(entry, ESelectionType.eAnalysisSettingsIterationControls);
                                current = SCDetailModelUtils.AddNode(tag, Message.Format("Step Controls"), null, true, TableView.GroupColor);
                                CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                current.IsExpanded = true;
                                children.Add(current);
                                break;
                        }
                    }
                }
            }
            else
            {
                if ((parent.Tag as SCDetailTag) != null)
                {
                    SCDetailTag outerTag = parent.Tag as SCDetailTag;
                    using (CurrentContext.AsQueryContext.ContainerReadLock(outerTag.Reference.Container))
                    {
                        // The entity is bound once for the whole expansion. Which rows appear
                        // depends on its current analysis type, initialization and duration mode.
                        var analysisSetting = CurrentContext.AsQueryContext.Project.TryBind<AnalysisSettingsEntity>(outerTag.Reference);
                        if (analysisSetting != null)
                        {
                            switch (outerTag.SelectionType)
                            {
                                case ESelectionType.eAnalysisSettingsInitializationControls:
                                    tag = new SCDetailTag(outerTag.Reference, ESelectionType.eAnalysisSettingsCouplingInitialization);
                                    current = SCDetailModelUtils.AddNode(tag, Message.Format("Coupling Initialization"), null, true, TableView.ReadWriteCellColor);
                                    CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                    children.Add(current);

                                    // Start Time is offered only for a transient analysis that
                                    // uses a custom initial solution.
                                    if (analysisSetting.AnalysisType == CoupledAnalysisType.Transient
                                        && analysisSetting.Initialization == InitializationType.UseCustomInitialSolution)
                                    {
                                        tag = new SCDetailTag(outerTag.Reference, ESelectionType.eAnalysisSettingsStartTime);
                                        current = SCDetailModelUtils.AddNode(tag, Message.Format("Start Time"), null, true, TableView.ReadWriteCellColor);
                                        CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                        children.Add(current);
                                    }

                                    break;
                                case ESelectionType.eAnalysisSettingsDurationControls:
                                    tag = new SCDetailTag(outerTag.Reference, ESelectionType.eAnalysisSettingsDurationDefinedBy);
                                    current = SCDetailModelUtils.AddNode(tag, Message.Format("Duration Defined By"), null, true, TableView.ReadWriteCellColor);
                                    CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                    children.Add(current);

                                    // Exactly one duration row follows the mode row: the step
                                    // count or the end time.
                                    switch (analysisSetting.DurationDefinedBy)
                                    {
                                        case DurationType.NumberOfSteps:
                                            tag = new SCDetailTag(outerTag.Reference, ESelectionType.eAnalysisSettingsDurationSteps);
                                            current = SCDetailModelUtils.AddNode(tag, Message.Format("Number Of Steps"), null, true, TableView.ReadWriteCellColor);
                                            break;
                                        case DurationType.EndTime:
                                            tag = new SCDetailTag(outerTag.Reference, ESelectionType.eAnalysisSettingsDurationEndTime);
                                            current = SCDetailModelUtils.AddNode(tag, Message.Format("End Time") + " [s]", null, true, TableView.ReadWriteCellColor);
                                            break;
                                    }

                                    // The appendix cells are created for whichever duration row
                                    // the switch chose.
                                    CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                    children.Add(current);
                                    break;
                                case ESelectionType.eAnalysisSettingsIterationControls:
                                    // Step size applies only to transient analyses. The minimum
                                    // and maximum iteration rows are always added.
                                    if (analysisSetting.AnalysisType == CoupledAnalysisType.Transient)
                                    {
                                        tag = new SCDetailTag(outerTag.Reference, ESelectionType.eAnalysisSettingsStepSize);
                                        current = SCDetailModelUtils.AddNode(tag, Message.Format("Step Size") + " [s]", null, true, TableView.ReadWriteCellColor);
                                        CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                        children.Add(current);
                                    }

                                    tag = new SCDetailTag(outerTag.Reference, ESelectionType.eAnalysisSettingsMinimumIterations);
                                    current = SCDetailModelUtils.AddNode(tag, Message.Format("Minimum Iterations"), null, true, TableView.ReadWriteCellColor);
                                    CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                    children.Add(current);

                                    tag = new SCDetailTag(outerTag.Reference, ESelectionType.eAnalysisSettingsMaximumIterations);
                                    current = SCDetailModelUtils.AddNode(tag, Message.Format("Maximum Iterations"), null, true, TableView.ReadWriteCellColor);
                                    CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                    children.Add(current);
                                    break;
                            }
                        }
                    }
                }
            }

            return children;
        }

        /// <summary>
        /// Gets the children for sequence control.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>List of child tree nodes.</returns>
        internal List<TreeNodeInfo> GetChildrenForSequenceControl(TreeNodeInfo parent)
        {
            // Lists one row per participant in each SequenceControl's Sequence. The row label is
            // the participant name and the editable cell is its sequence number.
            List<TreeNodeInfo> children = new List<TreeNodeInfo>();

            if (parent == null)
            {
                foreach (var entry in this.entityRefs)
                {
                    using (CurrentContext.AsQueryContext.ContainerReadLock(entry.Container))
                    {
                        switch (entry.Type)
                        {
                            case "SequenceControl":
                                var entity = CurrentContext.AsQueryContext.Project.TryBind<SequenceControlEntity>(entry);
                                // The counter records each pair's position so the appendix builder
                                // and setter can find the same entry again by index. It restarts
                                // at 0 for every SequenceControl.
                                int counter = 0;
                                foreach (var pair in entity.Sequence)
                                {
                                    // Each sequence key is bound as a co-simulation participant to
                                    // get its display name.
                                    var participantEntity = CurrentContext.AsQueryContext.Project.TryBind<SystemCouplingCoSimulationParticipant>(pair.Key);
                                    SCDetailTag tag = new SCDetailTag(entry, ESelectionType.eSequenceControlEntry, counter);
                                    TreeNodeInfo current = SCDetailModelUtils.AddNode(tag, participantEntity.DisplayText, null, true, TableView.ReadWriteCellColor);
                                    CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                    children.Add(current);
                                    counter++;
                                }

                                break;
                        }
                    }
                }
            }

            return children;
        }

        /// <summary>
        /// Gets the children for solution information.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>List of child tree nodes.</returns>
        internal List<TreeNodeInfo> GetChildrenForSolutionInformation(TreeNodeInfo parent)
        {
            // Shows one read-only Path row per SolutionInformation reference.
            List<TreeNodeInfo> children = new List<TreeNodeInfo>();

            if (parent == null)
            {
                foreach (var entry in this.entityRefs)
                {
                    using (CurrentContext.AsQueryContext.ContainerReadLock(entry.Container))
                    {
                        switch (entry.Type)
                        {
                            case "SolutionInformation":
                                var entity = CurrentContext.AsQueryContext.Project.TryBind<SolutionInformationEntity>(entry);
                                SCDetailTag tag = new SCDetailTag(entry, ESelectionType.eSolutionInformationEntity);
                                TreeNodeInfo current = SCDetailModelUtils.AddNode(tag, Message.Format("Path"), null, true, TableView.ReadWriteCellColor);
                                // The row spec is a DataReferenceSpec grouped under the entity's
                                // display name, and the row is marked read-only.
                                current.Spec = new DataReferenceSpec() { Group = entity.DisplayText };
                                current.ReadOnly = true;
                                CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                children.Add(current);
                                break;
                        }
                    }
                }
            }

            return children;
        }

        /// <summary>
        /// Gets the children for result files output controls.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>List of child tree nodes.</returns>
        internal List<TreeNodeInfo> GetChildrenForResultFileOutputControls(TreeNodeInfo parent)
        {
            // One row per property that the output-control entity currently reports as visible.
            // The property key travels in the tag's OptionalKey and names both the label and the
            // edited property.
            List<TreeNodeInfo> children = new List<TreeNodeInfo>();

            if (parent == null)
            {
                foreach (var entry in this.entityRefs)
                {
                    using (CurrentContext.AsQueryContext.ContainerReadLock(entry.Container))
                    {
                        switch (entry.Type)
                        {
                            case nameof(IntermediateResultFilesOutputControls):
                                var outputControl = CurrentContext.AsQueryContext.Project.TryBind<IntermediateResultFilesOutputControls>(entry);
                                // Visibility comes from the entity, so the set of rows can change
                                // with the current output settings.
                                var keys = outputControl.GetVisibleProperties();
                                foreach (var key in keys)
                                {
                                    SCDetailTag tag = new SCDetailTag(entry, ESelectionType.eIntermediateResultFileOutputControlsEntity) { OptionalKey = key };
                                    var displayedPropertyValues = IntermediateResultFilesOutputControls.PropertyLabels[key];
                                    var current = SCDetailModelUtils.AddNode(tag, displayedPropertyValues, null, true, TableView.ReadWriteCellColor);
                                    current.ReadOnly = true;
                                    CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                    children.Add(current);
                                }

                                break;
                        }
                    }
                }
            }

            return children;
        }

        /// <summary>
        /// Gets the children for execution control entity.
        /// </summary>
        /// <param name="parent">The parent tree node.</param>
        /// <returns>List of child tree nodes.</returns>
        internal List<TreeNodeInfo> GetChildrenForExecutionControl(TreeNodeInfo parent)
        {
            // Offers the Coupling Engine row only while the engine version is 1 or lower. Once a
            // solution uses version 2 the row disappears from the table.
            List<TreeNodeInfo> children = new List<TreeNodeInfo>();

            if (parent == null)
            {
                foreach (var entry in this.entityRefs)
                {
                    using (CurrentContext.AsQueryContext.ContainerReadLock(entry.Container))
                    {
                        switch (entry.Type)
                        {
                            case "ExecutionControlSettings":
                                var exeControlEntity = CurrentContext.AsQueryContext.Project.TryBind<ExecutionControlSettingsEntity>(entry);
                                // The inner break only leaves the switch, so a version-2 entity
                                // adds nothing and the loop moves on.
                                if (exeControlEntity.EngineVersion <= 1)
                                {
                                    SCDetailTag tag = new SCDetailTag(entry, ESelectionType.eExecutionControl);
                                    TreeNodeInfo current = SCDetailModelUtils.AddNode(tag, Message.Format("Coupling Engine"), null, true, TableView.ReadWriteCellColor);
                                    CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                    children.Add(current);
                                    break;
                                }

                                break;
                        }
                    }
                }
            }

            return children;
        }

        /// <summary>
        /// Gets the children for expert settings.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>List of child tree nodes.</returns>
        internal List<TreeNodeInfo> GetChildrenForExpertSettings(TreeNodeInfo parent)
        {
            // One editable row per expert setting, labelled with the setting's key. The key is
            // stored in OptionalKey for the appendix builder and the setter.
            List<TreeNodeInfo> children = new List<TreeNodeInfo>();

            if (parent == null)
            {
                foreach (var entry in this.entityRefs)
                {
                    using (CurrentContext.AsQueryContext.ContainerReadLock(entry.Container))
                    {
                        switch (entry.Type)
                        {
                            case "ExpertSettings":
                                var expertEntity = CurrentContext.AsQueryContext.Project.TryBind<ExpertSettingsEntity>(entry);
                                foreach (var setting in expertEntity.Settings)
                                {
                                    SCDetailTag tag = new SCDetailTag(entry, ESelectionType.eExpertSettingsEntity) { OptionalKey = setting.Key };
                                    TreeNodeInfo current = SCDetailModelUtils.AddNode(tag, setting.Key, null, true, TableView.ReadWriteCellColor);
                                    CreateAppendixCells(current, CurrentContext.AsCommandContext, tag);
                                    children.Add(current);
                                }

                                break;
                        }
                    }
                }
            }

            return children;
        }
        #endregion

        #region SetCellData
        /// <summary>
        /// Set the value of the execution control entity.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="value">The value.</param>
        /// <returns>True if the value is set successfully, false otherwise.</returns>
        internal bool SetExecutionControlEntityCellData(TreeNodeInfo node, string value)
        {
            // Switches the coupling engine version. A change clears the other Solution container's
            // generated data first, then stores the version, then blanks the solution's
            // CommandLineOptions. Choosing the current version does nothing. Returns true either
            // way.
            var tag = node.Tag as SCDetailTag;
            Dictionary<string, object> propertyValues = new Dictionary<string, object>();
            var control = CurrentContext.AsQueryContext.Project.TryBind<ExecutionControlSettingsEntity>(tag.Reference);
            // The edited text is the plain version number from the option spec, so int.Parse turns
            // "2" into 2.
            int ver = int.Parse(value);
            if (control.EngineVersion != ver)
            {
                // The user is told before the data is cleared, and clearing runs before the new
                // version is stored.
                ErrorHelper.PublishInfoMessage(Message.Format("Changing Coupling Engine Version will clear this component's generated data."));
                var solutionContainerReference = CommandUtilities.GetOtherCouplingContainer(tag.Reference.Container, "Solution");
                CleanSolution.InvokeAndWait(CurrentContext.AsCommandContext, solutionContainerReference);
                var propertyReference = QueryHelper.GetDataReferenceFromContainer(CurrentContext.AsQueryContext, solutionContainerReference, "SolutionComponentProperties");
                propertyValues.Add("EngineVersion", ver);
                SetEntityPropertiesCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, propertyValues);
                SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, propertyReference, "CommandLineOptions", string.Empty);
            }

            return true;
        }

        /// <summary>
        /// Set the value of the data transfer entity.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="value">The value.</param>
        /// <returns>True if the value is set successfully, false otherwise.</returns>
        internal bool SetDataTransferEntityCellData(TreeNodeInfo node, string value)
        {
            // Applies a source or target choice to a data transfer. Choices are resolved from
            // their display texts, and every choice downstream of a changed one is cleared or
            // carried over. Returns false for row kinds it does not handle.
            var tag = node.Tag as SCDetailTag;
            Dictionary<string, object> propertyValues = new Dictionary<string, object>();

            // The entity is bound once, before any command runs. Later checks read its fields
            // after the property commands have been issued.
            var entity = CurrentContext.AsQueryContext.Project.TryBind<DataTransferEntity>(tag.Reference);
            switch (tag.Selection)
            {
                case ESelectionType.eDTSourceParticipant:
                    // The edited value is a participant display text, turned back into a reference
                    // by GetParticipant within the transfer's container.
                    var sourceParticipant = GetParticipant.InvokeAndWait(CurrentContext.AsQueryContext, tag.Reference.Container, value);

                    // A new source participant invalidates the old source region and variable, so
                    // all three are written together.
                    if (entity.SourceParticipant == null || !sourceParticipant.Equals(entity.SourceParticipant))
                    {
                        propertyValues.Clear();
                        propertyValues.Add("SourceParticipant", sourceParticipant);
                        propertyValues.Add("SourceRegion", null);
                        propertyValues.Add("SourceVariable", null);
                        SetEntityPropertiesCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, propertyValues);
                    
                        // If the new source is the participant already used as target, the whole
                        // target side is cleared, so the same participant is never both ends of
                        // one transfer.
                        if (entity.TargetParticipant != null && entity.TargetParticipant.Equals(sourceParticipant))
                        {
                            propertyValues.Clear();
                            propertyValues.Add("TargetParticipant", null);
                            propertyValues.Add("TargetRegion", null);
                            propertyValues.Add("TargetVariable", null);
                            SetEntityPropertiesCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, propertyValues);
                        }
                    }

                    break;
                case ESelectionType.eDTTargetParticipant:
                    // Mirror of the source case: a new target resets target region and variable,
                    // and clears the source side if it now names the same participant.
                    var targetParticipant = GetParticipant.InvokeAndWait(CurrentContext.AsQueryContext, tag.Reference.Container, value);

                    if (entity.TargetParticipant == null || !entity.TargetParticipant.Equals(targetParticipant))
                    {
                        propertyValues.Clear();
                        propertyValues.Add("TargetParticipant", targetParticipant);
                        propertyValues.Add("TargetRegion", null);
                        propertyValues.Add("TargetVariable", null);
                        SetEntityPropertiesCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, propertyValues);

                        if (entity.SourceParticipant != null && entity.SourceParticipant.Equals(targetParticipant))
                        {
                            propertyValues.Clear();
                            propertyValues.Add("SourceParticipant", null);
                            propertyValues.Add("SourceRegion", null);
                            propertyValues.Add("SourceVariable", null);
                            SetEntityPropertiesCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, propertyValues);
                        }
                    }

                    break;
                case ESelectionType.eDTSourceRegion:

                    propertyValues.Clear();
                    // The region is looked up by display text within the current source
                    // participant.
                    var sourceRegion = GetRegion.InvokeAndWait(CurrentContext.AsQueryContext, entity.SourceParticipant, value);
                    if (entity.SourceRegion == null || !sourceRegion.Equals(entity.SourceRegion))
                    {
                        propertyValues.Add("SourceRegion", sourceRegion);

                        // The source variable is carried over to the new region by name when that
                        // region has a variable of the same name. Any failure in the lookup leaves
                        // the variable unset. Example: a variable named Force is kept if the new
                        // region also exposes Force.
                        DataReference sourceVar = null;
                        if (entity.SourceVariable != null)
                        {
                            try
                            {
                                sourceVar = GetVariable.InvokeAndWait(CurrentContext.AsQueryContext, sourceRegion, entity.SourceVariable.Name);
                            }
                            catch
                            {
                                sourceVar = null;
                            }
                        }

                        propertyValues.Add("SourceVariable", sourceVar);
                        SetEntityPropertiesCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, propertyValues);
                    }

                    break;
                case ESelectionType.eDTTargetRegion:
                    propertyValues.Clear();
                    // Same carry-over rule as for the source region, applied to the target
                    // variable.
                    var targetRegion = GetRegion.InvokeAndWait(CurrentContext.AsQueryContext, entity.TargetParticipant, value);
                    if (entity.TargetRegion == null || !targetRegion.Equals(entity.TargetRegion))
                    {
                        propertyValues.Add("TargetRegion", targetRegion);

                        DataReference targetVar = null;
                        if (entity.TargetVariable != null)
                        {
                            try
                            {
                                targetVar = GetVariable.InvokeAndWait(CurrentContext.AsQueryContext, targetRegion, entity.TargetVariable.Name);
                            }
                            catch
                            {
                                targetVar = null;
                            }
                        }

                        propertyValues.Add("TargetVariable", targetVar);

                        // FSI: Update static participant data locations.
                        if (Utilities.AlphaFeatures())
                        {
                            // The static-data handling below runs only when alpha features are on,
                            // the target participant is a static data participant and a source
                            // variable is already chosen. It runs before the new region is stored
                            // on the transfer.
                            var participant = CurrentContext.AsQueryContext.Project.TryBind<SystemCouplingParticipant>(entity.TargetParticipant);
                            if (participant is SystemCouplingStaticDataParticipant
                                && entity.SourceVariable != null)
                            {
                                ManageStaticTargetVariables.InvokeAndWait(targetRegion.Container, entity.TargetParticipant, targetRegion, entity.SourceVariable);
                            }
                        }

                        SetEntityPropertiesCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, propertyValues);
                    }

                    break;
                case ESelectionType.eDTSourceVariable:
                    propertyValues.Clear();
                    // A new source variable is stored alone. The target variable is not touched
                    // here.
                    var sourceVariable = GetVariable.InvokeAndWait(CurrentContext.AsQueryContext, entity.SourceRegion, value);
                    if (entity.SourceVariable == null || !sourceVariable.Equals(entity.SourceVariable))
                    {
                        propertyValues.Add("SourceVariable", sourceVariable);
                        SetEntityPropertiesCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, propertyValues);
                    }

                    break;
                case ESelectionType.eDTTargetVariable:
                    // Only the target variable changes, so the single-property command is used.
                    var targetVariable = GetVariable.InvokeAndWait(CurrentContext.AsQueryContext, entity.TargetRegion, value);
                    if (entity.TargetVariable == null || !targetVariable.Equals(entity.TargetVariable))
                    {
                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, "TargetVariable", targetVariable);
                    }

                    break;
                case ESelectionType.eDTTransferName:
                    // Renaming writes DisplayText directly, without a comparison, so the command
                    // runs even if the name is unchanged.
                    SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, "DisplayText", value);
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Set the value of the data transfer settings entity.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="value">The value.</param>
        /// <returns>True if the value is set successfully, false otherwise.</returns>
        internal bool SetDataTransferSettingsEntityCellData(TreeNodeInfo node, string value)
        {
            // Applies edits to a transfer's settings entity. For the two enum rows, text that
            // matches no member name is ignored, while numeric rows are parsed with the invariant
            // culture.
            var tag = node.Tag as SCDetailTag;
            if (tag != null)
            {
                switch (tag.Selection)
                {
                    case ESelectionType.eDTSettingsTransferAt:
                        // The edited text is the enum name used as option value, not its display
                        // label.
                        if (value.Equals(TransferAtType.StartOfIteration.ToString()))
                        {
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, "TransferAt", TransferAtType.StartOfIteration);
                        }
                        else if (value.Equals(TransferAtType.StartOfStep.ToString()))
                        {
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, "TransferAt", TransferAtType.StartOfStep);
                        }

                        break;
                    case ESelectionType.eDTSettingsUnderRelaxation:
                        double underRelaxFactor = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, "UnderRelaxationFactor", underRelaxFactor);
                        break;
                    case ESelectionType.eDTSettingsConvergenceTarget:
                        double convergenceTarget = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, "ConvergenceTarget", convergenceTarget);
                        break;
                    case ESelectionType.eDTSettingsRamping:
                        // Only the two known ramping names are applied. Other text leaves the
                        // setting unchanged.
                        if (value.Equals(RampingType.None.ToString()))
                        {
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, "Ramping", RampingType.None);
                        }
                        else if (value.Equals(RampingType.LinearToMinimumIteration.ToString()))
                        {
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, "Ramping", RampingType.LinearToMinimumIteration);
                        }

                        break;
                    // Returns false only when the tag is an SCDetailTag of another row kind. A
                    // missing tag still returns true.
                    default:
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Set the value of the analysis settings entity.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="value">The value.</param>
        /// <returns>True if the value is set successfully, false otherwise.</returns>
        internal bool SetAnalysisSettingsEntityCellData(TreeNodeInfo node, string value)
        {
            // Writes one analysis setting. Each branch records in key the property it changed, and
            // after the switch an error recorded under that key is raised to the user as an
            // exception.
            var tag = node.Tag as SCDetailTag;
            string key = string.Empty;
            if (tag != null)
            {
                // The entity to compare against is found through the container's analysis
                // settings, while the property commands target the tag's reference.
                var reference = GetAnalysisSettings.InvokeAndWait(CurrentContext.AsQueryContext, tag.Reference.Container);
                var entity = CurrentContext.AsQueryContext.Project.TryBind<AnalysisSettingsEntity>(reference);

                switch (tag.Selection)
                {
                    case ESelectionType.eAnalysisSettingsAnalysisType:
                        CoupledAnalysisType typeAnalysis;
                        // Any text other than the General or Transient label, with or without its
                        // Beta suffix, is taken as Harmonic.
                        if (value == AnalysisTypeStrings[CoupledAnalysisType.General] || value == Message.Format("{0} (Beta)", AnalysisTypeStrings[CoupledAnalysisType.General]))
                        {
                            typeAnalysis = CoupledAnalysisType.General;
                        }
                        else if (value == AnalysisTypeStrings[CoupledAnalysisType.Transient] || value == Message.Format("{0} (Beta)", AnalysisTypeStrings[CoupledAnalysisType.Transient]))
                        {
                            typeAnalysis = CoupledAnalysisType.Transient;
                        }
                        else
                        {
                            typeAnalysis = CoupledAnalysisType.Harmonic;
                        }

                        // The property command is issued only on a real change, so re-selecting
                        // the current type leaves key empty and skips the error check.
                        if (entity.AnalysisType != typeAnalysis)
                        {
                            key = "AnalysisType";
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, key, typeAnalysis);
                        }

                        break;
                    case ESelectionType.eAnalysisSettingsCouplingInitialization:
                        InitializationType initialization;
                        int restartStep;
                        Quantity restartTime;
                        // Decodes the selected option text into an initialization type plus
                        // restart step and time, interpreted according to the current analysis
                        // type.
                        Utils.GetInitializationOptions(entity.AnalysisType, value, out initialization, out restartStep, out restartTime);

                        if (initialization != entity.Initialization)
                        {
                            key = "Initialization";
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, key, initialization);
                        }

                        // entity.Initialization is read again after the command above, so the
                        // restart step and time are applied when the entity now reports Restart.
                        // Restart time is written only for transient analyses.
                        if (entity.Initialization == InitializationType.Restart)
                        {
                            if (restartStep != entity.RestartStep)
                            {
                                key = "RestartStep";
                                SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, key, restartStep);
                            }

                            if (entity.AnalysisType == CoupledAnalysisType.Transient && restartTime != entity.RestartTime)
                            {
                                key = "RestartTime";
                                SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, key, restartTime);
                            }
                        }

                        // Selecting a restart point that is not the latest only warns; the value
                        // is still kept.
                        if (entity.Messages.ContainsKey("NotLatestRestartStepSelected"))
                        {
                            ErrorHelper.PublishWarningMessage(entity.Messages["NotLatestRestartStepSelected"]);
                        }

                        break;
                    case ESelectionType.eAnalysisSettingsStartTime:
                        // The number typed is taken in the existing unit, or seconds when no start
                        // time is stored yet. Example: a stored 2 ms with 5 typed becomes 5 ms,
                        // not 5 s.
                        Quantity startTime = entity.StartTime;
                        string startTimeUnit = "s";

                        if (startTime != null)
                        {
                            startTimeUnit = entity.StartTime.Unit;
                        }

                        Quantity startTimeAsQuantity = new Quantity(Convert.ToDouble(value, CultureInfo.InvariantCulture), startTimeUnit);
                        if (!startTimeAsQuantity.Equals(startTime))
                        {
                            key = "StartTime";
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, key, startTimeAsQuantity);
                        }

                        break;
                    case ESelectionType.eAnalysisSettingsDurationDefinedBy:
                        // Any text other than the Number Of Steps label is taken as EndTime.
                        DurationType durationType = value == DurationTypeStrings[DurationType.NumberOfSteps] ? DurationType.NumberOfSteps : DurationType.EndTime;
                        if (durationType != entity.DurationDefinedBy)
                        {
                            key = "DurationDefinedBy";
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, key, durationType);
                        }

                        break;
                    case ESelectionType.eAnalysisSettingsDurationEndTime:
                        Quantity endTime = entity.EndTime;
                        string endTimeUnit = "s";

                        if (endTime != null)
                        {
                            endTimeUnit = entity.EndTime.Unit;
                        }

                        Quantity endTimeAsQuantity = new Quantity(Convert.ToDouble(value, CultureInfo.InvariantCulture), endTimeUnit);

                        if (!endTimeAsQuantity.Equals(endTime))
                        {
                            key = "EndTime";
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, key, endTimeAsQuantity);
                        }

                        break;
                    case ESelectionType.eAnalysisSettingsDurationSteps:
                        // Convert.ToInt32 throws on non-integer text, so an invalid count fails
                        // before any command runs.
                        int numberOfSteps = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                        if (!entity.NumberOfSteps.Equals(numberOfSteps))
                        {
                            key = "NumberOfSteps";
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, key, numberOfSteps);
                        }

                        break;
                    case ESelectionType.eAnalysisSettingsStepSize:
                        Quantity stepSize = entity.StepSize;
                        string stepSizeUnit = "s";

                        if (stepSize != null)
                        {
                            stepSizeUnit = entity.StepSize.Unit;
                        }

                        // Same unit rule as start and end time: the new number keeps the stored
                        // unit, or seconds when none is stored.
                        var stepSizeAsQuantity = new Quantity(Convert.ToDouble(value, CultureInfo.InvariantCulture), stepSizeUnit);

                        if (!stepSizeAsQuantity.Equals(stepSize))
                        {
                            key = "StepSize";
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, key, stepSizeAsQuantity);
                        }

                        break;
                    case ESelectionType.eAnalysisSettingsMinimumIterations:
                        int minimumIteration = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                        if (!entity.MinimumIteration.Equals(minimumIteration))
                        {
                            key = "MinimumIteration";
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, key, minimumIteration);
                        }

                        break;
                    case ESelectionType.eAnalysisSettingsMaximumIterations:
                        int maximumIteration = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                        if (!entity.MaximumIteration.Equals(maximumIteration))
                        {
                            key = "MaximumIteration";
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, key, maximumIteration);
                        }

                        break;
                    default:
                        return false;
                }

                // Key stays empty when nothing changed, so only a property that was just written
                // can raise its validation error here.
                if (!string.IsNullOrEmpty(key) && entity.Errors.ContainsKey(key))
                {
                    var ex = new UserReadableFailureException(entity.Errors[key]);
                    ex.OverrideVisibility(Melmedex.Core.Messaging.MessageType.Error);
                    throw ex;
                }
            }

            return true;
        }

        /// <summary>
        /// Set the value of the sequence control entity.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="value">The value.</param>
        /// <returns>True if the value is set successfully, false otherwise.</returns>
        internal bool SetSequenceControlEntityCellData(TreeNodeInfo node, string value)
        {
            // Writes one participant's sequence number. The tag index locates the entry, and
            // SetSequence is called only when the number differs.
            var tag = node.Tag as SCDetailTag;

            if (tag != null)
            {
                var sequenceControlEntity = CurrentContext.AsQueryContext.Project.TryBind<SequenceControlEntity>(tag.Reference);
                if (tag.Selection == ESelectionType.eSequenceControlEntry)
                {
                    // The edited text is one of the invariant integer strings offered by
                    // CreateAppendixCellsForSequenceControl.
                    int val = Convert.ToInt32(value, CultureInfo.InvariantCulture);

                    // GetSequenceEntry returns the participant reference and its current number at
                    // the same index the row was built with.
                    KeyValuePair<DataReference, int> seqEntry = sequenceControlEntity.GetSequenceEntry(tag.Index);
                    if (seqEntry.Value != val)
                    {
                        SetSequence.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, seqEntry.Key, val);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Set the value of the result files output control entity.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="value">The value.</param>
        /// <returns>True if the value is set successfully, false otherwise.</returns>
        internal bool SetResultFilesOutputControlsEntityCellData(TreeNodeInfo node, string value)
        {
            // Writes one intermediate-output property named by OptionalKey. Unknown keys and
            // unchanged values do nothing, and the method always returns true.
            var tag = node.Tag as SCDetailTag;

            if (tag != null && tag.Selection == ESelectionType.eIntermediateResultFileOutputControlsEntity)
            {
                var entity = CurrentContext.AsQueryContext.Project.TryBind<IntermediateResultFilesOutputControls>(tag.Reference);

                var key = tag.OptionalKey;
                if (key != null)
                {
                    switch (key)
                    {
                        case "OutputFrequency":
                            // The cell's option values are enum names, so Enum.Parse converts the
                            // edit directly. Text that names no member throws.
                            OutputFrequencyType outputFrequency = (OutputFrequencyType)Enum.Parse(typeof(OutputFrequencyType), value);
                            if (outputFrequency != entity.OutputFrequency)
                            {
                                SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, key, outputFrequency);
                            }

                            break;
                        case "StepInterval":
                            // Parsed with the invariant culture, matching how the value is shown.
                            int stepInterval = int.Parse(value, CultureInfo.InvariantCulture);
                            if (stepInterval != entity.StepInterval)
                            {
                                SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, key, stepInterval);
                            }

                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Set the value of the expert settings entity.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="value">The value.</param>
        /// <returns>True if the value is set successfully, false otherwise.</returns>
        internal bool SetExpertSettingsEntityCellData(TreeNodeInfo node, string value)
        {
            // Writes one expert setting as text. The current value is read under the container's
            // read lock, and the lock is released before the command runs.
            var tag = node.Tag as SCDetailTag;
            string settingValue;

            if (tag != null && tag.Selection == ESelectionType.eExpertSettingsEntity)
            {
                // Only the read happens under the lock. The property command below is issued
                // outside it.
                using (CurrentContext.AsQueryContext.ContainerReadLock(tag.Reference.Container))
                {
                    var entity = CurrentContext.AsQueryContext.Project.TryBind<ExpertSettingsEntity>(tag.Reference);
                    settingValue = entity.GetParameterValue(tag.OptionalKey);
                }

                // The comparison is an exact string match, so "1.0" and "1" count as different and
                // trigger a write.
                if (settingValue != value)
                {
                    Melmedex.MultiphysicsCoupling.Core.Commands.SetPropertyValue.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, tag.OptionalKey, value);
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// The override method basically just sets some defaults into the UI state for the View
        ///             in the model that is being saved and associated with a View (registered as an Observer of this model)
        ///             
        ///             No reference to the view should be stored outside the scope of this method.
        ///             
        ///             Called immediately before the Save method is called.
        /// </summary>
        /// <param name="view">the view</param>
        /// <param name="forModelHook">Whether the state is saved for the model hook.</param>
        protected override void AdjustSavedUIState(View view, bool forModelHook)
        {
            // Rebuilds the column sizing for the saved view state. The first value column fills
            // the remaining width and every other column keeps its size. It relies on columns
            // having been filled by a read of ColumnLabels.
            base.AdjustSavedUIState(view, forModelHook);

            List<GridViewAutoSizeMode> columnAutoSize = (this.UIState as TableViewUIState).ColumnAutoSizeMode;
            columnAutoSize.Clear();
            // One extra entry for the tree column. Example: one value column gives two entries,
            // NoAutoSize for the tree column and Fill for the value column.
            int count = columns.Count + 1;
            for (int index = 0; index < count; index++)
            {
                if (index == 1)
                {
                    columnAutoSize.Add(GridViewAutoSizeMode.eFill);
                }
                else
                {
                    columnAutoSize.Add(GridViewAutoSizeMode.eNoAutoSize);
                }
            }
        }

        /// <summary>
        /// To persist context in the UI, so that when re-opening the framework
        /// the context is reloaded.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="dict">The dictionary.</param>
        protected override void SaveForContext(View view, IDictionary<string, object> dict)
        {
            // A copy of the selection is stored, so later changes to entityRefs do not alter what
            // was saved.
            dict["Entities"] = new List<DataReference>(EntityReferences);
            base.SaveForContext(view, dict);
        }

        /// <summary>
        /// To reload context in the UI.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="dict">The dictionary.</param>
        protected override void RestoreContext(View view, IDictionary<string, object> dict)
        {
            // Restores the saved selection only when the stored value is a List<DataReference>.
            // Otherwise the current selection is kept.
            if (dict.ContainsKey("Entities"))
            {
                List<DataReference> references = dict["Entities"] as List<DataReference>;
                if (references != null)
                {
                    // The live list is replaced, not appended to, so the restored selection stands
                    // alone.
                    EntityReferences.Clear();
                    foreach (DataReference entry in references)
                    {
                        // References to entities deleted since the save are dropped, so the
                        // builders never bind a dead entity.
                        if (entry.IsAlive)
                        {
                            EntityReferences.Add(entry);
                        }
                    }

                    // Observers are told to refresh only when a selection was actually restored.
                    this.NotifyObservers(ViewModelEvent.UPDATE);
                }
            }

            // The base class restores its own state after the selection has been set.
            base.RestoreContext(view, dict);
        }
    }
}
