/*
 * Gathers helper routines for the coupling GUI: icons for participants and regions, highlighting
 * of table cells linked to a selection, and conversion between initialization settings and option
 * strings. It also covers deletion of selected tree items, name marks and lookup of the solution
 * container from the current tab. Highlighting is a two-step cycle: ResetCellColor paints every
 * cell of a coupling tree table with the read-only color. HighlightLinkedNodes then paints the
 * cells of the linked objects with the out-of-date color, finding cells through the data
 * references in their widget tags. The two GetInitializationOptions overloads form a round trip:
 * the first builds invariant option keys with localized labels, and the second parses a key back
 * into an initialization type, step and time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Addins.Infrastructure.StaticHelpers;
using Melmedex.Core;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.Locale;
using Melmedex.Core.Units;
using Melmedex.MultiphysicsCoupling.Core;
using Melmedex.MultiphysicsCoupling.Core.Commands;
using Melmedex.MultiphysicsCoupling.Core.Core;
using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
using Melmedex.MultiphysicsCoupling.GUI.Models;
using Melmedex.Utilities;
using Melmedex.Utilities.Collections;
using Commands = Melmedex.Core.Commands;
using ProjectSystem = Melmedex.Core.DataModel.ProjectSystem;

namespace Melmedex.MultiphysicsCoupling.GUI
{
    namespace MultiphysicsCoupling.GUI
    {
        internal static class Utils
        {
            /// <summary>
            /// Follows a chain of references to find the icon. The participant's container holds a
            /// connections object whose SystemRecords maps the participant to a system; that
            /// system's CreatedFromTemplate gives a template, and the template's ImageName is the
            /// icon. A failure in the template part returns an empty string, and an ImageName that
            /// is not a string gives null.
            /// </summary>
            internal static string GetIconForParticipant(DataReference participant)
            {
                string icon = String.Empty;
                // This lookup sits outside the try block below, so any exception from binding the
                // participant or reading SystemRecords reaches the caller.
                DataReference systemDataRef = 
                    ListOperations.TryFirst(Commands.CurrentContext.AsQueryContext.Project.TryBind<Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses.SystemCouplingParticipant>(participant).Container

                    .GetDataObjectsByType<ParticipantConnectionsDataObject>())
                    .SystemRecords[participant];

                try
                {
                    DataReference templateReference = null;
                    using (Commands.CurrentContext.AsQueryContext.ContainerReadLock(systemDataRef.Container))
                    {
                        templateReference =
                        Commands.CurrentContext.AsQueryContext.Project.GetProperty(systemDataRef, "CreatedFromTemplate") as DataReference;
                    }

                    // The template may belong to a different container from the system, so a
                    // separate read lock is taken on the template's own container.
                    using (Commands.CurrentContext.AsQueryContext.ContainerReadLock(templateReference.Container))
                    {
                        icon = Commands.CurrentContext.AsQueryContext.Project.GetProperty(templateReference, "ImageName") as string;
                }
                
                }
                catch (Exception) // when the system template does not have an icon
                {
                }
                return icon;
            }

            /// <summary>
            /// Only face topology maps to an icon; every other topology returns an empty string.
            /// </summary>
            internal static string GetIconForRegion(Addins.Infrastructure.SystemCouplingDataTransfer.Participants.TopologyType topology)
            {
                string icon = String.Empty;
                if (topology == Addins.Infrastructure.SystemCouplingDataTransfer.Participants.TopologyType.Face)
                {
                    icon = "facecomp";
                }
                return icon;
            }

            /// <summary>
            /// Clears earlier highlights by painting every cell with the read-only color. This
            /// happens only for a TableView whose adapter wraps an SCTreeModel; any other view is
            /// left as it is.
            /// </summary>
            internal static void ResetCellColor(UI.Views.View view)
            {
                UI.Views.TableView tableView = view as UI.Views.TableView;
                if (tableView == null)
                {
                    return;
                }
                SCTreeTableAdapter adapter = view.Model as SCTreeTableAdapter;
                if (adapter == null)
                {
                    return;
                }
                if (!(adapter.TreeModel is SCTreeModel))
                {
                    return;
                }
                foreach (UI.Toolkit.GridViewCell cell in tableView.GridView.Cells)
                {
                    cell.BackColor = UI.Views.TableView.ReadOnlyCellColor;
                }
            }

            internal static void HighlightLinkedNodes(UI.Views.View view, List<DataReference> selections)
            {
                UI.Views.TableView tableView = view as UI.Views.TableView;
                if (tableView == null)
                {
                    return;
                }
                // An empty selection highlights nothing. This check also guarantees that
                // selections[0], used below, exists.
                if (selections.Count == 0)
                {
                    return;
                }
                SCTreeTableAdapter adapter = view.Model as SCTreeTableAdapter;
                if (adapter == null)
                {
                    return;
                }
                if (!(adapter.TreeModel is SCTreeModel))
                {
                    return;
                }

                // Get targets
                Set<DataReference> targets;
                // The first selection's type decides the direction for the whole list. Data
                // transfers highlight their source and target regions; anything else, such as
                // participants or regions, highlights the data transfers connected to all of them.
                if (selections[0].Type == "DataTransfer")
                {
                    targets = GetLinkedRegions(selections);
                }
                else
                {
                    targets = GetLinkedDataTransfers(selections);
                }

                // Get model map
                Dictionary<DataReference, UI.Toolkit.GridViewCell> map = new Dictionary<DataReference, UI.Toolkit.GridViewCell>();
                // Only cells in visible rows enter the map, so objects under collapsed groups are
                // never painted. When two visible cells carry the same reference, the one later in
                // the Cells order replaces the earlier one.
                foreach (UI.Toolkit.GridViewCell cell in tableView.GridView.Cells)
                {
                    if (Visible(tableView.GridView.Rows[cell.StartRowIndex]))
                    {
                        UI.Widgets.WidgetBase widget = cell.Tag as UI.Widgets.WidgetBase;
                        if (widget == null)
                        {
                            continue;
                        }
                        if (widget.Tag == null)
                        {
                            continue;
                        }
                        SCTagInfo info = widget.Tag as SCTagInfo;
                        if (info == null)
                        {
                            continue;
                        }
                        if (info.DataReference == null)
                        {
                            continue;
                        }
                        if (map.ContainsKey(info.DataReference))
                        {
                            map[info.DataReference] = cell;
                        }
                        else
                        {
                            map.Add(info.DataReference, cell);
                        }
                    }
                }


                // The reads below, including the region-to-participant lookup, run under a read
                // lock on the first selection's container.
                using (Commands.CurrentContext.AsQueryContext.ContainerReadLock(selections[0].Container))
                {
                    foreach (DataReference target in targets)
                    {
                        // A target without a visible cell is skipped, except a region, which falls
                        // back to its participant's cell. In that way a linked region inside a
                        // collapsed participant still marks the participant row.
                        if (!map.TryGetValue(target, out UI.Toolkit.GridViewCell cell))
                        {
                            if (target.Type == "SystemCouplingRegion")
                            {
                                if (map.TryGetValue(Core.DataTransferUtilities.GetParticipantReferenceForRegion(target), out cell))
                                {
                                    cell.BackColor = UI.Views.TableView.OutOfDateColor;
                                }
                            }
                            // Couldn't find correct cell for this reference in the tree
                            continue;
                        }
                        cell.BackColor = UI.Views.TableView.OutOfDateColor;
                    }
                }
            }

            /// <summary>
            /// Fills two parallel lists in which index i of options (invariant keys such as
            /// "ProgramControlled" or "Step 3") pairs with index i of labels (localized text). Only
            /// the types returned by GetValidInitializationOptions contribute entries.
            /// selectedDisplayText describes the entity's current Initialization in the same label
            /// style.
            /// </summary>
            internal static void GetInitializationOptions(AnalysisSettingsEntity analysisSettingsEntity, out List<string> options, out List<string> labels, out string selectedDisplayText)
            {
                options = new List<string>();
                labels = new List<string>();
                IEnumerable<InitializationType> validOptions = analysisSettingsEntity.GetValidInitializationOptions();
                foreach (InitializationType option in validOptions)
                {
                    switch (option)
                    {
                        case InitializationType.FromInput:
                            options.Add("ProgramControlled");
                            labels.Add(Message.Format("Program Controlled"));
                            break;
                        case InitializationType.FromStartTime:
                            options.Add("StartTime");
                            labels.Add(Message.Format("Start Time"));
                            break;
                        case InitializationType.FromStep:
                            // FromStep adds one entry per restart step, in dictionary order. A
                            // transient analysis adds "Step <n> Time <quantity>", and any other
                            // analysis type adds "Step <n>".
                            IDictionary<int, Quantity> restartStepTime = analysisSettingsEntity.RestartStepTime;
                            foreach (var kvp in restartStepTime)
                            {
                                if (analysisSettingsEntity.AnalysisType == CoupledAnalysisType.Transient)
                                {
                                    // The key keeps the unrounded time text, so parsing it back in
                                    // the other overload returns the stored time, while only the
                                    // label is rounded.
                                    options.Add("Step" + " " + kvp.Key.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                        + " " + "Time" + " " + kvp.Value.ToString());

                                    // The label time is cut to about seven significant digits.
                                    // digit is the power of ten of the leading digit, so round = 6
                                    // - digit decimals. For example, 1.23456789 gives digit 0,
                                    // round 6 and 1.234568, and 0.00123 gives digit -3 and 9
                                    // decimals. Values of 10^7 or more give a negative round, so
                                    // they are rounded to an integer here and handled below.
                                    int digit = System.Convert.ToInt32(System.Math.Floor(System.Math.Log10(kvp.Value.Value)));
                                    int round = 6 - digit;
                                    Quantity timeValue = kvp.Value.Round(System.Math.Max(0, round), MidpointRounding.ToEven);   // round to 0 decimal places or clean up trailing floating point errors
                                    // A negative round drops whole digits by scaling down,
                                    // rounding and scaling back. For example, 12345678.9 gives
                                    // digit 7 and round -1: the first rounding gives 12345679,
                                    // scaling by 0.1 and rounding gives 1234568, and scaling by 10
                                    // gives 12345680.
                                    if (round < 0)
                                    {
                                        timeValue = new Quantity(System.Math.Round(System.Math.Round(timeValue.Value * System.Math.Pow(10, round), 0, MidpointRounding.ToEven)
                                            * System.Math.Pow(10, -round), 0, MidpointRounding.ToEven), kvp.Value.Unit);
                                    }

                                    labels.Add(Message.Format("Step") + " " + kvp.Key.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                    + " " + Message.Format("Time") + " " + timeValue.ToString());
                                }
                                else
                                {
                                    options.Add("Step" + " " + kvp.Key.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                    labels.Add(Message.Format("Step") + " " + kvp.Key.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                }
                            }
                            break;
                    }
                }
                // Stays empty when Initialization matches none of the three handled types.
                selectedDisplayText = string.Empty;
                switch (analysisSettingsEntity.Initialization)
                {
                    case InitializationType.FromInput:
                        selectedDisplayText = Message.Format("Program Controlled");
                        break;
                    case InitializationType.FromStartTime:
                        selectedDisplayText = Message.Format("Start Time");
                        break;
                    case InitializationType.FromStep:
                        if (analysisSettingsEntity.AnalysisType == CoupledAnalysisType.Transient)
                        {
                            selectedDisplayText = Message.Format("Step") + " " + analysisSettingsEntity.RestartStep.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                                    + " " + Message.Format("Time") + " " + analysisSettingsEntity.RestartTime.ToString();
                        }
                        else
                        {
                            selectedDisplayText = Message.Format("Step") + " " + analysisSettingsEntity.RestartStep.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                        break;
                }
            }

            /// <summary>
            /// Parses an option key from the other overload. The step defaults to 0 and the time to
            /// 0 s, and both stay that way for "ProgramControlled" and "StartTime". Any other
            /// string is treated as a step key and parsed according to the analysis type.
            /// </summary>
            internal static void GetInitializationOptions(CoupledAnalysisType analysisType, string option, out InitializationType initializationType, out int step, out Quantity time)
            {
                step = 0;
                time = new Quantity(0.0, "s");
                switch (option)
                {
                    case "ProgramControlled":
                        initializationType = InitializationType.FromInput;
                        return;
                    case "StartTime":
                        initializationType = InitializationType.FromStartTime;
                        return;
                }

                initializationType = InitializationType.FromStep;
                if (analysisType == CoupledAnalysisType.Transient)
                {
                    // Trace for "Step 12 Time " plus the quantity text: "Time" is found at index
                    // 8, so Substring(4, 4) gives " 12 ", which is trimmed to 12. The text after
                    // index 12 is trimmed and parsed as the Quantity that the other overload wrote
                    // with ToString. The search ignores case and uses the first match.
                    int indexTime = option.IndexOf("Time", StringComparison.OrdinalIgnoreCase);
                    string stepString = option.Substring("Step".Length, indexTime - "Step".Length);
                    stepString = stepString.Trim();
                    step = System.Convert.ToInt32(stepString, System.Globalization.CultureInfo.InvariantCulture);
                    string timeString = option.Substring(indexTime + "Time".Length);
                    timeString = timeString.Trim();
                    time = Quantity.Parse(timeString);
                }
                else
                {
                    // Non-transient keys hold only a step, for example "Step 7" gives 7, using
                    // invariant culture to match how the key was built.
                    string stepString = option.Substring("Step".Length);
                    stepString = stepString.Trim();
                    step = System.Convert.ToInt32(stepString, System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            /// <summary>
            /// Fits the Comparison&lt;DataReference&gt; shape, so it can be passed to List.Sort. It
            /// orders by the DisplayText property with current-culture rules, and a null name sorts
            /// before any non-null name.
            /// </summary>
            internal static int CompareDataReferencesByDisplayName(DataReference dataRef1, DataReference dataRef2)
            {
                string name1 = DataModelHelper.GetProperty<string>(Commands.CurrentContext.AsQueryContext, dataRef1, "DisplayText");
                string name2 = DataModelHelper.GetProperty<string>(Commands.CurrentContext.AsQueryContext, dataRef2, "DisplayText");
                return System.String.Compare(name1, name2, System.StringComparison.CurrentCulture);
            }

            /// <summary>
            /// Deletes each selected item by its reference type: data transfers, convergence
            /// charts, chart variables, and solution information entries that are neither default
            /// nor tied to a live participant. Deleted tags get a null reference, and tags with
            /// null references, including those nulled earlier, are skipped.
            /// </summary>
            internal static void PerformDeleteSelectionsOperation(UI.UISelection<SCTagInfo> selections)
            {
                if (selections == null || selections.Items == null)
                {
                    return;
                }
                // deleteAll records that the warning has been shown, and proceed holds the answer.
                // The first answer is reused for every later data transfer in the same call,
                // including transfers without chart variables.
                bool deleteAll = false;
                bool proceed = true;

                foreach (SCTagInfo tag in selections.Items)
                {
                    if (tag.DataReference == null)
                    {
                        continue;
                    }
                    if (tag.DataReference.Type == "DataTransfer")
                    {
                        // The warning appears only for a transfer that has chart variables, and at
                        // most once per call.
                        if (Core.Utilities.GetDataTransferChartVariables(Commands.CurrentContext.AsCommandContext, tag.DataReference).Count > 0 && !deleteAll)
                        {
                            UI.Toolkit.DialogResult result = UI.Toolkit.MessageBox.Show(UI.UIManager.Instance.MainWindow.Window,
                                Message.Format("Deleting a data transfer will also delete related chart variables and chart data. If you wish to retain the chartable data, then suppress the data transfer rather than delete it. Do you want to continue deleting?"), 
                                Message.Format("Delete Data Transfer"),
                                UI.Toolkit.MessageBoxType.Warning, 
                                UI.Toolkit.MessageBoxButtons.YesNoAll);
                            deleteAll = true;
                            // After No, this transfer and every later data transfer are kept. Any
                            // other result, such as Yes or All, lets this and later transfers be
                            // deleted without asking again.
                            if (result == UI.Toolkit.DialogResult.No)
                            {
                                proceed = false;
                                continue;
                            }
                            else
                            {
                                proceed = true;
                            }
                        }

                        if (proceed)
                        {
                            DeleteDataTransfer.InvokeAndWait(Commands.CurrentContext.AsCommandContext, tag.DataReference);
                            // Clearing the reference marks the tag as deleted for the caller and
                            // for any later pass over the same selection.
                            tag.DataReference = null;
                        }
                    }
                    else if (tag.DataReference.Type == "ConvergenceChart")
                    {
                        DeleteConvergenceChart.InvokeAndWait(Commands.CurrentContext.AsCommandContext, tag.DataReference);
                        tag.DataReference = null;
                    }
                    else if (tag.DataReference.Type == "ChartVariable")
                    {
                        DeleteChartVariable.InvokeAndWait(Commands.CurrentContext.AsCommandContext, tag.DataReference);
                        tag.DataReference = null;
                    }
                    else if (tag.DataReference.Type == "SolutionInformation")
                    {
                        using (Commands.CurrentContext.AsQueryContext.ContainerReadLock(tag.DataReference.Container))
                        {
                            SolutionInformationEntity solutionInformation = Commands.CurrentContext.AsQueryContext.Project.TryBind<SolutionInformationEntity>(tag.DataReference);
                            // Default entries, and entries whose participant is still alive, are
                            // never deleted.
                            if (solutionInformation.IsDefault ||
                                (solutionInformation.Participant != null && solutionInformation.Participant.IsAlive))
                            {
                                continue;
                            }
                        }
                        // The delete command runs after the read lock is released.
                        DeleteSolutionInformation.InvokeAndWait(Commands.CurrentContext.AsCommandContext, tag.DataReference);
                        tag.DataReference = null;
                    }
                }
            }


            /// <summary>
            /// Appends the localized " (Beta)" mark once. For example, "Foo" becomes "Foo (Beta)",
            /// and marking it again returns it unchanged.
            /// </summary>
            internal static string MarkAsBeta(string name)
            {
                string mark = " (" + Message.Format("Beta") + ")";
                return AddMarkToName(name, mark);
            }

            internal static string MarkAsExpert(string name)
            {
                string mark = " (" + Message.Format("Expert") + ")";
                return AddMarkToName(name, mark);
            }

            /// <summary>
            /// Returns null when any part of the chain from context to the current tab's source is
            /// missing; otherwise the source is resolved by the private overload.
            /// </summary>
            internal static ProjectSystem.DataContainerReference GetSolutionContainerReference(UI.GuiInformationContext context)
            {
                if (context == null || context.Workspace == null || context.Workspace.CurrentTab == null || context.Workspace.CurrentTab.Source == null)
                {
                    return null;
                }
                return GetSolutionContainerReference(context.Workspace.CurrentTab.Source);
            }

            /// <summary>
            /// Same as the information-context overload, but taking an operation context.
            /// </summary>
            internal static ProjectSystem.DataContainerReference GetSolutionContainerReference(UI.GuiOperationContext context)
            {
                if (context == null || context.Workspace == null || context.Workspace.CurrentTab == null || context.Workspace.CurrentTab.Source == null)
                {
                    return null;
                }
                return GetSolutionContainerReference(context.Workspace.CurrentTab.Source);
            }

            /// <summary>
            /// Only a Setup container maps to its paired Solution container; any other source, or a
            /// source that is not a container reference, gives null.
            /// </summary>
            private static ProjectSystem.DataContainerReference GetSolutionContainerReference(object source)
            {
                ProjectSystem.DataContainerReference reference = source as ProjectSystem.DataContainerReference;
                if (reference != null && reference.Type == "Melmedex.MultiphysicsCoupling.Core.Addin:Setup")
                {
                    return CommandUtilities.GetOtherCouplingContainer(reference, "Solution");
                }
                return null;
            }

            /// <summary>
            /// It is used to pick out nodes "linked" with combobox selection
            /// </summary>
            /// <param name="dataTransfers"></param>
            /// <returns></returns>
            private static Set<DataReference> GetLinkedRegions(IEnumerable<DataReference> dataTransfers)
            {
                // Every transfer is read under the read lock of the first transfer's container.
                ProjectSystem.DataContainerReference container = ListOperations.First(dataTransfers).Container;
                using (Commands.CurrentContext.AsQueryContext.ContainerReadLock(container))
                {
                    var result = new Set<DataReference>();
                    foreach (DataReference dataTransferReference in dataTransfers)
                    {
                        DataTransferEntity dataTransfer = Commands.CurrentContext.AsQueryContext.Project.TryBind<DataTransferEntity>(dataTransferReference);
                        // Missing regions are skipped, and the set keeps a region that is shared
                        // by several transfers only once.
                        if (dataTransfer.SourceRegion != null)
                        {
                            result.Add(dataTransfer.SourceRegion);
                        }
                        if (dataTransfer.TargetRegion != null)
                        {
                            result.Add(dataTransfer.TargetRegion);
                        }
                    }
                    return result;
                }
            }

            /// <summary>
            /// It is used to pick out nodes "linked" with combobox selection
            /// </summary>
            /// <param name="selections"></param>
            /// <returns></returns>
            private static Set<DataReference> GetLinkedDataTransfers(ICollection<DataReference> selections)
            {
                // Selections are split by type: regions go into one list, and every other
                // reference is treated as a participant.
                ProjectSystem.DataContainerReference container = ListOperations.First(selections).Container;
                List<DataReference> participants = new List<DataReference>();    //for select all participants in one tab
                List<DataReference> regions = new List<DataReference>();    //for select all regions in one tab       
                foreach (DataReference dataRef in selections)
                {
                    if (dataRef.Type == "SystemCouplingRegion")
                    {
                        regions.Add(dataRef);
                    }
                    else
                    {
                        participants.Add(dataRef);
                    }
                }
                using (Commands.CurrentContext.AsQueryContext.ContainerReadLock(container))
                {
                    IEnumerable<DataReference> couplings = DataTransferUtilities.GetAllDataTransfers(container);
                    // result starts as every data transfer in the container and is narrowed by
                    // intersection below.
                    Set<DataReference> result = new Set<DataReference>(couplings);
                    // Maps each selected region or participant to the transfers that use it as
                    // source or target; a selection touched by no transfer gets no key.
                    var countMap = new Dictionary<DataReference, Set<DataReference>>();
                    foreach (DataReference dataTransferReference in couplings)
                    {
                        DataTransferEntity dataTransfer =
                            Commands.CurrentContext.AsQueryContext.Project.TryBind<DataTransferEntity>
                            (dataTransferReference);
                        /* Set count map */
                        if (regions.Contains(dataTransfer.SourceRegion))
                        {
                            if (countMap.ContainsKey(dataTransfer.SourceRegion))
                            {
                                countMap[dataTransfer.SourceRegion].Add(dataTransferReference);
                            }
                            else
                            {
                                countMap[dataTransfer.SourceRegion] = new Set<DataReference> { dataTransferReference };
                            }
                        }
                        if (regions.Contains(dataTransfer.TargetRegion))
                        {
                            if (countMap.ContainsKey(dataTransfer.TargetRegion))
                            {
                                countMap[dataTransfer.TargetRegion].Add(dataTransferReference);
                            }
                            else
                            {
                                countMap[dataTransfer.TargetRegion] = new Set<DataReference> { dataTransferReference };
                            }
                        }
                        if (participants.Contains(dataTransfer.SourceParticipant))
                        {
                            if (countMap.ContainsKey(dataTransfer.SourceParticipant))
                            {
                                countMap[dataTransfer.SourceParticipant].Add(dataTransferReference);
                            }
                            else
                            {
                                countMap[dataTransfer.SourceParticipant] = new Set<DataReference> { dataTransferReference };
                            }
                        }
                        if (participants.Contains(dataTransfer.TargetParticipant))
                        {
                            if (countMap.ContainsKey(dataTransfer.TargetParticipant))
                            {
                                countMap[dataTransfer.TargetParticipant].Add(dataTransferReference);
                            }
                            else
                            {
                                countMap[dataTransfer.TargetParticipant] = new Set<DataReference> { dataTransferReference };
                            }
                        }
                    }
                    // If any selection has no transfer, or the selections come from another tab's
                    // container, the key count falls below the selection count and the result is
                    // empty. A duplicated selection also makes the counts differ, so it also gives
                    // an empty result.
                    if (countMap.Count == 0 || selections.Count != countMap.Count)
                    {
                        //in another tab            
                        result.Clear();
                        return result;
                    }
                    //get intersection
                    foreach (Set<DataReference> set in countMap.Values)
                    {
                        // Keeps only transfers linked to every selected item. For example, with
                        // participant A and region R selected, the result holds the transfers that
                        // have A as source or target and R as source or target.
                        result = result.Intersection(set);
                    }
                    return result;
                }
            }

            /// <summary>
            /// Climbs through expanded parent groups. The row counts as visible only if the climb
            /// reaches a top-level row; a collapsed ancestor stops the loop while MemberOf is still
            /// set, which gives false.
            /// </summary>
            private static bool Visible(UI.Toolkit.GridViewRow row)
            {
                while (row.AssociatedGroups.MemberOf != null && row.AssociatedGroups.MemberOf.IsExpanded)
                {
                    row = row.AssociatedGroups.MemberOf.Parent;
                }
                return row.AssociatedGroups.MemberOf == null;
            }

            private static string AddMarkToName(string name, string mark)
            {
                // An ordinal suffix check makes marking idempotent; a name that already ends with
                // the mark is returned as it is.
                if (name.EndsWith(mark, StringComparison.Ordinal))
                {
                    return name;
                }
                return name + mark;
            }
        }

    }
}
