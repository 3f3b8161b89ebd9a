/*
 * Builds and edits the property rows that a detail table shows for one selected chart entity.
 * GetChildren walks the held entity references and, by reference type, builds rows for a
 * convergence chart's X and Y axes or for a chart variable's refinement level and drawing style.
 * Each row carries an SCDetailTag that pairs the entity reference with an ESelectionType, and
 * CreateAppendixCells fills the row's cells from the entity's current values. When a cell is
 * edited, SetCellData reads that tag back and writes the change through SetEntityPropertyCommand.
 * Some edits also switch an axis to automatic range and notify scDetailModel's observers, because
 * the range rows exist only while automatic range is off. Callers fill EntityReferences before
 * asking for children, and rows come back only for a top-level request with exactly one reference
 * held.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Melviren.SceneGraphChart.View;
using Melmedex.Core;
using Melmedex.Core.Commands;
using Melmedex.Core.Commands.Standard;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.DataSpecs;
using Melmedex.Core.Locale;
using Melmedex.MultiphysicsCoupling.Core.Chart.DataObjects;
using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
using Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI.Models;
using Melmedex.UI;
using Melmedex.UI.Views;
using Melmedex.Utilities;

namespace Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI.Chart
{
    public class SCDetailModelChartExtension
    {
        /// <summary>
        /// Maps each axis Scale to its localized label, and is read in both directions.
        /// CreateAppendixCells shows the label for the axis's current scale and offers all labels
        /// as choices. SetCellData turns a chosen label back into a Scale by its position in Values
        /// and takes the key at that same position in Keys, which works because a Dictionary lists
        /// its Keys and Values in matching order.
        /// </summary>
        private readonly Dictionary<Scale, string> scaleOptions =
            new Dictionary<Scale, string>
            {
                { Scale.Linear, Message.Format("Linear") },
                { Scale.CommonLog, Message.Format("Common Log") },
                { Scale.NaturalLog, Message.Format("Natural Log") }
            };

        /// <summary>
        /// Receives NotifyObservers(ViewModelEvent.UPDATE) after edits that change which rows
        /// should exist or what they show, such as turning automatic range on or off.
        /// </summary>
        private SCDetailModel scDetailModel;

        /// <summary>
        /// References to the entities being shown; the list is filled from outside through
        /// EntityReferences and read by GetChildren and both child builders.
        /// </summary>
        private List<DataReference> entityRefs;

        /// <summary>
        /// Stores the model for later notifications and starts with no references, so GetChildren
        /// returns an empty list until a caller adds one.
        /// </summary>
        public SCDetailModelChartExtension(SCDetailModel scDetailModel)
        {
            this.scDetailModel = scDetailModel;
            entityRefs = new List<DataReference>();
        }

        /// <summary>
        /// Hands out the live list rather than a copy, so adding or removing references here
        /// directly changes what the next GetChildren call builds.
        /// </summary>
        public List<DataReference> EntityReferences
        {
            get
            {
                // If the field is null, a new empty list is created, stored and returned, so
                // callers always receive a list they can add to.
                return entityRefs ?? (entityRefs = new List<DataReference>());
            }
        }

        /// <summary>
        /// Returns the rows for the table under parent. The loop assigns rather than appends, so
        /// the result comes from the last reference with a known type. Both helpers return an empty
        /// list unless exactly one reference is held, so at most one reference ever contributes
        /// rows. With no references, or only references of another Type, the empty list made here
        /// is returned.
        /// </summary>
        public List<TreeNodeInfo> GetChildren(TreeNodeInfo parent)
        {
            List<TreeNodeInfo> treeNodeInfoList = new List<TreeNodeInfo>();

            foreach (DataReference entityRef in entityRefs)
            {
                // Reference types are matched as plain strings; a reference whose Type is neither
                // string is skipped and adds nothing.
                switch (entityRef.Type)
                {
                    case "ConvergenceChart":
                        treeNodeInfoList = GetChildrenForConvergenceCharts(parent, entityRef);
                        break;
                    case "ChartVariable":
                        treeNodeInfoList = GetChildrenForChartVariables(parent, entityRef);
                        break;
                }
            }

            return treeNodeInfoList;
        }

        /// <summary>
        /// Applies an edited cell value to the entity named by the cell's tag. Returns false only
        /// to reject an edit, which happens when a manual range bound would not stay strictly on
        /// its side of the other bound; in every other case it returns true, including for
        /// selection types it does not handle. Each write goes through
        /// SetEntityPropertyCommand.InvokeAndWait, and several cases bind the axis again after
        /// writing so the following check reads the updated flag.
        /// </summary>
        public bool SetCellData(TableCellInfo cellInfo, string value)
        {
            // A cell whose Tag is not an SCDetailTag is accepted without changing anything.
            if (!(cellInfo.Tag is SCDetailTag tag))
            {
                return true;
            }

            switch (tag.SelectionType)
            {
                case ESelectionType.eChartXAxis:
                    // The chart-level X axis is changed through the chart's XAxis property, and
                    // only when the value differs from the current X quantity name, so choosing
                    // the shown value again issues no command.
                    if (CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(tag.Reference).GetXAxisQuantityName() != value)
                    {
                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, "XAxis", value);
                    }
                    break;
                case ESelectionType.eXAxisQuantityName:
                    // The chart is bound once here because both the comparison and the writes
                    // below need its AxisX and AxisY references.
                    ConvergenceChartEntity xQuantityChartEntity = CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                    if (xQuantityChartEntity.GetXAxisQuantityName() != value)
                    {
                        // A new quantity is written on the X axis entity itself, and then
                        // automatic range is turned on for both axes. Observers are notified last;
                        // with automatic range on, GetChildrenForConvergenceCharts leaves out the
                        // range minimum and maximum rows of both axes.
                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, xQuantityChartEntity.AxisX, "QuantityName", value);
                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, xQuantityChartEntity.AxisX, "AutomaticRange", true);
                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, xQuantityChartEntity.AxisY, "AutomaticRange", true);
                        scDetailModel.NotifyObservers(ViewModelEvent.UPDATE);
                    }
                    break;
                case ESelectionType.eChartVariable:
                    // The variable is chosen by its display text; the cell for this row offers the
                    // containing chart's available variable names, and the chosen name is written
                    // as DisplayText only when it differs.
                    if (CurrentContext.AsQueryContext.Project.TryBind<ChartVariableEntity>(tag.Reference).DisplayText != value)
                    {
                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, "DisplayText", value);
                    }
                    break;
                case ESelectionType.eRefinementLevel:
                    // Refinement levels are compared as strings, so an unchanged choice issues no
                    // command.
                    if (CurrentContext.AsQueryContext.Project.TryBind<ChartVariableEntity>(tag.Reference).RefinementLevel != value)
                    {
                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, "RefinementLevel", value);
                    }
                    break;
                case ESelectionType.eLineColor:
                    // The scene view is looked up by name in the active workspace; the cast gives
                    // null when it is not a SceneGraphView, and then clearing the selection is
                    // skipped.
                    SceneGraphView sceneView = UIManager.Instance.GetActiveWorkspace().GetView(Addin.RootSceneViewName, true) as SceneGraphView;

                    // Clear selection to update highlight.
                    if (sceneView != null)
                    {
                        sceneView.ClearSelection<Melviren.SceneGraphChart.HitRecord>();
                    }

                    // The color is written without comparing it to the current one, so every edit
                    // of this cell issues a command.
                    SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, "Color", value);
                    break;

                case ESelectionType.eLineWidth:
                    // The text is parsed with the invariant culture, so "2.5" means two and a half
                    // whatever the user's locale. Zero or a negative width is replaced with "1":
                    // "0" and "-3" both store "1", while "0.5" is kept as typed. Text that is not
                    // a number makes Convert.ToSingle throw before anything is written.
                    if (Convert.ToSingle(value, CultureInfo.InvariantCulture) <= 0)
                    {
                        value = "1";
                    }

                    SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, "LineWidth", value);
                    break;
                case ESelectionType.eSymbolSize:
                    // Symbol size is passed on as the edited string with no check here.
                    SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, tag.Reference, "SymbolSize", value);
                    break;
                case ESelectionType.eYAxisScale:
                    {
                        ConvergenceChartEntity convergenceChartEntity = CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        // Both lists come from the same dictionary, so index i in one matches
                        // index i in the other.
                        List<string> scaleOptionNames = scaleOptions.Values.ToList();
                        List<Scale> scaleOptionValues = scaleOptions.Keys.ToList();
                        // The label is turned back into a Scale by position: "Common Log" is at
                        // index 1 in the names, so Scale.CommonLog at index 1 in the values is
                        // written. A label not in the list gives IndexOf -1, and indexing with -1
                        // throws ArgumentOutOfRangeException.
                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, convergenceChartEntity.AxisY, "Scale", scaleOptionValues[scaleOptionNames.IndexOf(value)]);
                        // The Y axis is bound after the scale write so AutomaticRange is read from
                        // its current state.
                        AxisContinuousEntity convergenceChartYAxisEntity = CurrentContext.AsQueryContext.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisY);

                        // After a scale change a manual Y range is dropped in favour of automatic
                        // range, and observers are notified only when the flag actually changes,
                        // which removes the Y range rows. If the axis was already automatic, no
                        // notification is sent.
                        if (!convergenceChartYAxisEntity.AutomaticRange)
                        {
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, convergenceChartEntity.AxisY, "AutomaticRange", true);
                            scDetailModel.NotifyObservers(ViewModelEvent.UPDATE);
                        }
                    }

                    break;
                case ESelectionType.eYAxisTitle:
                    {
                        ConvergenceChartEntity convergenceChartEntity = CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        // The title is written on the Y axis entity, not on the chart, and is
                        // written even when unchanged.
                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, convergenceChartEntity.AxisY, "Title", value);
                    }

                    break;
                case ESelectionType.eYAxisAutomaticRange:
                    {
                        ConvergenceChartEntity convergenceChartEntity = CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        // The edited value is written as given; the next line binds the axis again
                        // so the check below sees the flag after the write.
                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, convergenceChartEntity.AxisY, "AutomaticRange", value);
                        AxisContinuousEntity convergenceChartYAxisEntity = CurrentContext.AsQueryContext.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisY);

                        // When automatic range has just been turned off, the range the axis
                        // currently reports is read through GetRangePropertyValue under the
                        // container's read lock. The lock is released at the end of the using
                        // block, before both values are written back as explicit RangeMinimum and
                        // RangeMaximum doubles.
                        if (!convergenceChartYAxisEntity.AutomaticRange)
                        {
                            double min;
                            double max;
                            using (CurrentContext.AsQueryContext.ContainerReadLock(convergenceChartYAxisEntity.Container.ContainerReference))
                            {
                                min = (double)convergenceChartYAxisEntity.GetRangePropertyValue("RangeMinimum");
                                max = (double)convergenceChartYAxisEntity.GetRangePropertyValue("RangeMaximum");
                            }

                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, convergenceChartEntity.AxisY, "RangeMinimum", min);
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, convergenceChartEntity.AxisY, "RangeMaximum", max);
                        }

                        // Observers are notified on every toggle, because the Y range rows appear
                        // or disappear with this flag.
                        scDetailModel.NotifyObservers(ViewModelEvent.UPDATE);
                    }

                    break;
                case ESelectionType.eYAxisRangeMinimum:
                    {
                        ConvergenceChartEntity convergenceChartEntity = CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        AxisContinuousEntity convergenceChartYAxisEntity = CurrentContext.AsQueryContext.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisY);
                        // The new minimum must stay strictly below the stored maximum. With a
                        // maximum of 10, entering "10" or "12" returns false and writes nothing,
                        // while "9.5" is written. Parsing uses the invariant culture, as with line
                        // width.
                        if (Convert.ToDouble(value, CultureInfo.InvariantCulture) >= convergenceChartYAxisEntity.RangeMaximum)
                        {
                            return false;
                        }

                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, convergenceChartEntity.AxisY, "RangeMinimum", value);
                    }

                    break;
                case ESelectionType.eYAxisRangeMaximum:
                    {
                        ConvergenceChartEntity convergenceChartEntity = CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        AxisContinuousEntity convergenceChartYAxisEntity = CurrentContext.AsQueryContext.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisY);
                        // The new maximum must stay strictly above the stored minimum; with a
                        // minimum of 0, entering "0" or "-1" is rejected and "0.1" is written.
                        if (Convert.ToDouble(value, CultureInfo.InvariantCulture) <= convergenceChartYAxisEntity.RangeMinimum)
                        {
                            return false;
                        }

                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, convergenceChartEntity.AxisY, "RangeMaximum", value);
                    }

                    break;
                case ESelectionType.eXAxisScale:
                    {
                        // The X axis handles a scale change the same way as the Y axis: the label
                        // is mapped back by position, and a manual range is switched back to
                        // automatic with a notification only when the flag changes.
                        ConvergenceChartEntity convergenceChartEntity = CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        List<string> scaleOptionNames = scaleOptions.Values.ToList();
                        List<Scale> scaleOptionValues = scaleOptions.Keys.ToList();
                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, convergenceChartEntity.AxisX, "Scale", scaleOptionValues[scaleOptionNames.IndexOf(value)]);
                        AxisContinuousEntity convergenceChartXAxisEntity = CurrentContext.AsQueryContext.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisX);

                        if (!convergenceChartXAxisEntity.AutomaticRange)
                        {
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, convergenceChartEntity.AxisX, "AutomaticRange", true);
                            scDetailModel.NotifyObservers(ViewModelEvent.UPDATE);
                        }
                    }

                    break;

                case ESelectionType.eXAxisAutomaticRange:
                    {
                        ConvergenceChartEntity convergenceChartEntity = CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        // The X axis handles a toggle the same way as the Y axis: after the write
                        // a now-manual axis gets its reported range written back explicitly, and
                        // observers are always notified so the X range rows are added or removed.
                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, convergenceChartEntity.AxisX, "AutomaticRange", value);
                        AxisContinuousEntity convergenceChartXAxisEntity = CurrentContext.AsQueryContext.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisX);

                        if (!convergenceChartXAxisEntity.AutomaticRange)
                        {
                            double min;
                            double max;
                            using (CurrentContext.AsQueryContext.ContainerReadLock(convergenceChartXAxisEntity.Container.ContainerReference))
                            {
                                min = (double)convergenceChartXAxisEntity.GetRangePropertyValue("RangeMinimum");
                                max = (double)convergenceChartXAxisEntity.GetRangePropertyValue("RangeMaximum");
                            }

                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, convergenceChartEntity.AxisX, "RangeMinimum", min);
                            SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, convergenceChartEntity.AxisX, "RangeMaximum", max);
                        }

                        scDetailModel.NotifyObservers(ViewModelEvent.UPDATE);
                    }

                    break;
                case ESelectionType.eXAxisRangeMinimum:
                    {
                        ConvergenceChartEntity convergenceChartEntity = CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        AxisContinuousEntity convergenceChartXAxisEntity = CurrentContext.AsQueryContext.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisX);
                        // The same strict check as for Y applies: a minimum equal to or above the
                        // stored X maximum is rejected.
                        if (Convert.ToDouble(value, CultureInfo.InvariantCulture) >= convergenceChartXAxisEntity.RangeMaximum)
                        {
                            return false;
                        }

                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, convergenceChartEntity.AxisX, "RangeMinimum", value);
                    }

                    break;

                case ESelectionType.eXAxisRangeMaximum:
                    {
                        ConvergenceChartEntity convergenceChartEntity = CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        AxisContinuousEntity convergenceChartXAxisEntity = CurrentContext.AsQueryContext.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisX);
                        // A maximum equal to or below the stored X minimum is rejected, which
                        // keeps RangeMinimum < RangeMaximum for manual ranges.
                        if (Convert.ToDouble(value, CultureInfo.InvariantCulture) <= convergenceChartXAxisEntity.RangeMinimum)
                        {
                            return false;
                        }

                        SetEntityPropertyCommand.InvokeAndWait(CurrentContext.AsCommandContext, convergenceChartEntity.AxisX, "RangeMaximum", value);
                    }

                    break;
            }

            return true;
        }

        /// <summary>
        /// Builds the value cells for one row from the entity's current state, binding through the
        /// given context. Range values, refinement levels and style values are read while holding a
        /// read lock on the entity's container. With a null tag the node's cells are left as they
        /// were. A selection type with no case here still replaces them, with an empty list.
        /// </summary>
        private void CreateAppendixCells(TreeNodeInfo node, IExecutionContext context, SCDetailTag tag)
        {
            if (tag is null)
            {
                return;
            }

            var cells = new List<TableCellInfo>();

            switch (tag.SelectionType)
            {
                // The chart-level X axis row and the quantity row build identical cells: a choice
                // among the chart's available axis options with the current X quantity name
                // selected. No cell is added when the chart returns no options at all.
                case ESelectionType.eChartXAxis:
                    {
                        ConvergenceChartEntity convergenceChartEntity = context.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        string[] availableXAxes = convergenceChartEntity.GetAvailableAxisOptions();

                        if (availableXAxes != null)
                        {
                            int i = 0;
                            // The options are copied one by one into a new array, and that copy
                            // goes in as the first argument of CreateBasicOptionSpec while the
                            // original array goes in as the second.
                            var availableXAxesStrings = new string[availableXAxes.Length];
                            foreach (var axisOption in availableXAxes)
                            {
                                availableXAxesStrings[i++] = axisOption;
                            }

                            string selectedXAxis = convergenceChartEntity.GetXAxisQuantityName();

                            // With exactly one option the third argument is true and the cell
                            // takes the read-only color; with two or more it takes the read-write
                            // color. An empty array gets the read-only color while still passing
                            // false.
                            var cell = new TableCellInfo(
                               SCDetailModelUtils.CreateBasicOptionSpec(availableXAxesStrings, availableXAxes),
                               selectedXAxis,
                               availableXAxesStrings.Length == 1)
                            {
                                BackColor = availableXAxesStrings.Length > 1 ? TableView.ReadWriteCellColor : TableView.ReadOnlyCellColor,
                                Tag = tag,
                                CanEditDuringBusy = true
                            };

                            cells.Add(cell);
                        }
                    }

                    break;

                case ESelectionType.eXAxisQuantityName:
                    {
                        ConvergenceChartEntity convergenceChartEntity = context.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        string[] availableXAxes = convergenceChartEntity.GetAvailableAxisOptions();

                        if (availableXAxes != null)
                        {
                            int i = 0;
                            var availableXAxesStrings = new string[availableXAxes.Length];
                            foreach (var axisOption in availableXAxes)
                            {
                                availableXAxesStrings[i++] = axisOption;
                            }

                            string selectedXAxis = convergenceChartEntity.GetXAxisQuantityName();

                            var cell = new TableCellInfo(
                               SCDetailModelUtils.CreateBasicOptionSpec(availableXAxesStrings, availableXAxes),
                               selectedXAxis,
                               availableXAxesStrings.Length == 1)
                            {
                                BackColor = availableXAxesStrings.Length > 1 ? TableView.ReadWriteCellColor : TableView.ReadOnlyCellColor,
                                Tag = tag,
                                CanEditDuringBusy = true
                            };

                            cells.Add(cell);
                        }
                    }

                    break;
                // Scale cells use the labels both for display and as values, so SetCellData
                // receives a label and maps it back to a Scale. A Scale missing from the three
                // dictionary keys would make the lookup throw KeyNotFoundException.
                case ESelectionType.eYAxisScale:
                    {
                        ConvergenceChartEntity convergenceChartEntity = context.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        AxisContinuousEntity convergenceChartYAxisEntity = context.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisY);
                        List<string> scaleOptionNames = scaleOptions.Select(scaleOption => scaleOption.Value).ToList();

                        var cell = new TableCellInfo(
                               SCDetailModelUtils.CreateBasicOptionSpec(scaleOptionNames.ToArray(), scaleOptionNames.ToArray()),
                               scaleOptions[convergenceChartYAxisEntity.Scale],
                               false)
                        {
                            BackColor = TableView.ReadWriteCellColor,
                            Tag = tag,
                            CanEditDuringBusy = true
                        };

                        cells.Add(cell);
                    }

                    break;
                case ESelectionType.eYAxisTitle:
                    {
                        ConvergenceChartEntity convergenceChartEntity = context.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        AxisContinuousEntity convergenceChartYAxisEntity = context.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisY);
                        // The title cell holds the axis title as plain text, and edits are written
                        // back to the Y axis Title.
                        var cell = new TableCellInfo(convergenceChartYAxisEntity.Title, false)
                        {
                            BackColor = TableView.ReadWriteCellColor,
                            Tag = tag,
                            CanEditDuringBusy = true
                        };

                        cells.Add(cell);
                    }

                    break;
                case ESelectionType.eYAxisAutomaticRange:
                    {
                        ConvergenceChartEntity convergenceChartEntity = context.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        AxisContinuousEntity convergenceChartYAxisEntity = context.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisY);
                        // The cell holds the boolean AutomaticRange value; SetCellData then writes
                        // whatever value it receives for this row.
                        var cell = new TableCellInfo(convergenceChartYAxisEntity.AutomaticRange, false)
                        {
                            BackColor = TableView.ReadWriteCellColor,
                            Tag = tag,
                            CanEditDuringBusy = true
                        };

                        cells.Add(cell);
                    }

                    break;
                case ESelectionType.eYAxisRangeMaximum:
                    {
                        ConvergenceChartEntity convergenceChartEntity = context.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        AxisContinuousEntity convergenceChartYAxisEntity = context.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisY);
                        // The value is read through GetRangePropertyValue under the container's
                        // read lock and cast to double, the same reading SetCellData uses when it
                        // fixes a range on switching to manual.
                        double value;
                        using (CurrentContext.AsQueryContext.ContainerReadLock(convergenceChartYAxisEntity.Container.ContainerReference))
                        {
                            value = (double)convergenceChartYAxisEntity.GetRangePropertyValue("RangeMaximum");
                        }

                        var cell = new TableCellInfo(value, false)
                        {
                            BackColor = TableView.ReadWriteCellColor,
                            Tag = tag,
                            CanEditDuringBusy = true
                        };

                        cells.Add(cell);
                    }

                    break;
                case ESelectionType.eYAxisRangeMinimum:
                    {
                        ConvergenceChartEntity convergenceChartEntity = context.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        AxisContinuousEntity convergenceChartYAxisEntity = context.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisY);
                        double value;
                        using (CurrentContext.AsQueryContext.ContainerReadLock(convergenceChartYAxisEntity.Container.ContainerReference))
                        {
                            value = (double)convergenceChartYAxisEntity.GetRangePropertyValue("RangeMinimum");
                        }

                        var cell = new TableCellInfo(value, false)
                        {
                            BackColor = TableView.ReadWriteCellColor,
                            Tag = tag,
                            CanEditDuringBusy = true
                        };

                        cells.Add(cell);
                    }

                    break;
                // The X scale cell mirrors the Y scale cell, with the label of the X axis's
                // current scale selected.
                case ESelectionType.eXAxisScale:
                    {
                        ConvergenceChartEntity convergenceChartEntity = context.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        AxisContinuousEntity convergenceChartXAxisEntity = context.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisX);
                        List<string> scaleOptionNames = scaleOptions.Select(scaleOption => scaleOption.Value).ToList();
                        var cell = new TableCellInfo(
                               SCDetailModelUtils.CreateBasicOptionSpec(scaleOptionNames.ToArray(), scaleOptionNames.ToArray()),
                               scaleOptions[convergenceChartXAxisEntity.Scale],
                               false)
                        {
                            BackColor = TableView.ReadWriteCellColor,
                            Tag = tag,
                            CanEditDuringBusy = true
                        };

                        cells.Add(cell);
                    }

                    break;
                case ESelectionType.eXAxisAutomaticRange:
                    {
                        ConvergenceChartEntity convergenceChartEntity = context.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        AxisContinuousEntity convergenceChartXAxisEntity = context.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisX);
                        // The X automatic-range cell mirrors the Y one and holds the X axis's
                        // boolean flag.
                        var cell = new TableCellInfo(convergenceChartXAxisEntity.AutomaticRange, false)
                        {
                            BackColor = TableView.ReadWriteCellColor,
                            Tag = tag,
                            CanEditDuringBusy = true
                        };

                        cells.Add(cell);
                    }

                    break;
                case ESelectionType.eXAxisRangeMaximum:
                    {
                        ConvergenceChartEntity convergenceChartEntity = context.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        AxisContinuousEntity convergenceChartXAxisEntity = context.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisX);
                        // The X range cells read their bounds under the read lock exactly as the Y
                        // range cells do.
                        double value;
                        using (CurrentContext.AsQueryContext.ContainerReadLock(convergenceChartXAxisEntity.Container.ContainerReference))
                        {
                            value = (double)convergenceChartXAxisEntity.GetRangePropertyValue("RangeMaximum");
                        }

                        var cell = new TableCellInfo(value, false)
                        {
                            BackColor = TableView.ReadWriteCellColor,
                            Tag = tag,
                            CanEditDuringBusy = true
                        };

                        cells.Add(cell);
                    }

                    break;
                case ESelectionType.eXAxisRangeMinimum:
                    {
                        ConvergenceChartEntity convergenceChartEntity = context.Project.TryBind<ConvergenceChartEntity>(tag.Reference);
                        AxisContinuousEntity convergenceChartXAxisEntity = context.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisX);
                        double value;
                        using (CurrentContext.AsQueryContext.ContainerReadLock(convergenceChartXAxisEntity.Container.ContainerReference))
                        {
                            value = (double)convergenceChartXAxisEntity.GetRangePropertyValue("RangeMinimum");
                        }

                        var cell = new TableCellInfo(value, false)
                        {
                            BackColor = TableView.ReadWriteCellColor,
                            Tag = tag,
                            CanEditDuringBusy = true
                        };

                        cells.Add(cell);
                    }

                    break;
                case ESelectionType.eChartVariable:
                    {
                        ChartVariableEntity variableEntity = context.Project.TryBind<ChartVariableEntity>(tag.Reference);
                        // The choices come from the chart that contains this variable, and the
                        // variable's DisplayText is the selected value, which is the text
                        // SetCellData compares against.
                        string[] availableVariables = variableEntity.ContainingChartEntity.GetAvailableVariables();

                        if (availableVariables != null)
                        {
                            int i = 0;
                            // As with the axis options, a single available variable gives a
                            // read-only cell, and a null list adds no cell.
                            var availableVariablesStrings = new string[availableVariables.Length];
                            foreach (var variableName in availableVariables)
                            {
                                availableVariablesStrings[i++] = variableName;
                            }

                            string selectedVariable = variableEntity.DisplayText;

                            var cell = new TableCellInfo(
                               SCDetailModelUtils.CreateBasicOptionSpec(availableVariablesStrings, availableVariables),
                               selectedVariable,
                               availableVariablesStrings.Length == 1)
                            {
                                BackColor = availableVariablesStrings.Length > 1 ? TableView.ReadWriteCellColor : TableView.ReadOnlyCellColor,
                                Tag = tag,
                                CanEditDuringBusy = true
                            };

                            cells.Add(cell);
                        }
                    }

                    break;
                case ESelectionType.eRefinementLevel:
                    var availableRefinementLevels = new string[] { };
                    var selectedRefinementLevel = string.Empty;

                    // Binding and both reads happen inside one read lock on the reference's
                    // container, so the options and the selected level are taken together.
                    using (CurrentContext.AsQueryContext.ContainerReadLock(tag.Reference.Container))
                    {
                        ChartVariableEntity variableEntity = context.Project.TryBind<ChartVariableEntity>(tag.Reference);
                        availableRefinementLevels = variableEntity.GetAvailableRefinementLevels();
                        selectedRefinementLevel = variableEntity.RefinementLevel;
                    }

                    // The same single-option rule applies: one level gives a read-only cell, two
                    // or more an editable one.
                    if (availableRefinementLevels != null)
                    {
                        int i = 0;
                        var availableRefinementLevelStrings = new string[availableRefinementLevels.Length];
                        foreach (var level in availableRefinementLevels)
                        {
                            availableRefinementLevelStrings[i++] = level;
                        }

                        var cell = new TableCellInfo(
                           SCDetailModelUtils.CreateBasicOptionSpec(availableRefinementLevelStrings, availableRefinementLevels),
                           selectedRefinementLevel,
                           availableRefinementLevelStrings.Length == 1)
                        {
                            BackColor = availableRefinementLevelStrings.Length > 1 ? TableView.ReadWriteCellColor : TableView.ReadOnlyCellColor,
                            Tag = tag,
                            CanEditDuringBusy = true
                        };

                        cells.Add(cell);
                    }

                    break;
                case ESelectionType.eLineColor:
                    {
                        // This default is replaced by the variable's stored color inside the lock
                        // before the cell is built.
                        Utilities.Color variableColor = new Utilities.Color(255, 0, 0);
                        using (CurrentContext.AsQueryContext.ContainerReadLock(tag.Reference.Container))
                        {
                            variableColor = context.Project.TryBind<ChartVariableEntity>(tag.Reference).Color;
                        }

                        // The color cell uses an RGB color spec and sets no BackColor, unlike the
                        // axis rows.
                        var cell = new TableCellInfo(
                           new RgbColorSpec(),
                           variableColor,
                           false)
                        {
                            Tag = tag,
                            CanEditDuringBusy = true
                        };

                        cells.Add(cell);
                        break;
                    }

                case ESelectionType.eLineWidth:
                    {
                        // The starting value is replaced by the stored line width read under the
                        // lock.
                        float lineWidth = 1;
                        using (CurrentContext.AsQueryContext.ContainerReadLock(tag.Reference.Container))
                        {
                            lineWidth = context.Project.TryBind<ChartVariableEntity>(tag.Reference).LineWidth;
                        }

                        var cell = new TableCellInfo(
                           lineWidth,
                           false)
                        {
                            Tag = tag,
                            CanEditDuringBusy = true
                        };

                        cells.Add(cell);
                        break;
                    }

                case ESelectionType.eSymbolSize:
                    {
                        // The stored symbol size, an unsigned integer, replaces this starting
                        // value.
                        uint symbolSize = 1;
                        using (CurrentContext.AsQueryContext.ContainerReadLock(tag.Reference.Container))
                        {
                            symbolSize = context.Project.TryBind<ChartVariableEntity>(tag.Reference).SymbolSize;
                        }

                        var cell = new TableCellInfo(
                           symbolSize,
                           false)
                        {
                            Tag = tag,
                            CanEditDuringBusy = true
                        };

                        cells.Add(cell);
                        break;
                    }
            }

            // The new list replaces any cells the node already had.
            node.Cells = cells;
        }

        /// <summary>
        /// Builds the rows for a convergence chart: for the X axis, quantity, scale and automatic
        /// range, then for the Y axis, title, scale and automatic range. Each axis gets its range
        /// minimum and maximum rows only while its automatic range is off. With both axes automatic
        /// this gives 6 rows, and with both manual it gives 10. X rows share one DataReferenceSpec
        /// grouped as "Axis X" and Y rows share one grouped as "Axis Y".
        /// </summary>
        private List<TreeNodeInfo> GetChildrenForConvergenceCharts(TreeNodeInfo parent, DataReference chart)
        {
            var treeNodeInfoList = new List<TreeNodeInfo>();

            // Rows are offered only when exactly one entity reference is held; with several or
            // none, the result is empty.
            if (entityRefs.Count != 1)
            {
                return treeNodeInfoList;
            }

            // Only the top-level request gets rows; a request for children of an existing row
            // returns an empty list.
            if (parent is null)
            {
                ConvergenceChartEntity convergenceChartEntity = CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(chart);

                var axisXspec = new DataReferenceSpec { Group = Message.Format("Axis X"), Access = SpecAccess.ReadWrite };

                var xQuantityTag = new SCDetailTag(chart, ESelectionType.eXAxisQuantityName);
                var xQuantityTreeNode = SCDetailModelUtils.AddNode(xQuantityTag, Message.Format("Quantity"), null, true, TableView.ReadWriteCellColor);
                xQuantityTreeNode.Spec = axisXspec;
                // Each row is given its cells right after it is created, from the same tag that
                // the row carries, so SetCellData later finds the same reference and selection
                // type.
                CreateAppendixCells(xQuantityTreeNode, CurrentContext.AsQueryContext, xQuantityTag);
                treeNodeInfoList.Add(xQuantityTreeNode);

                var xScaleTag = new SCDetailTag(chart, ESelectionType.eXAxisScale);
                var xScaleTreeNode = SCDetailModelUtils.AddNode(xScaleTag, Message.Format("Scale"), null, true, TableView.ReadWriteCellColor);
                xScaleTreeNode.Spec = axisXspec;
                CreateAppendixCells(xScaleTreeNode, CurrentContext.AsQueryContext, xScaleTag);
                treeNodeInfoList.Add(xScaleTreeNode);

                var xAutoRangeTag = new SCDetailTag(chart, ESelectionType.eXAxisAutomaticRange);
                var xAutoRangeTreeNode = SCDetailModelUtils.AddNode(xAutoRangeTag, Message.Format("Automatic Range"), null, true, TableView.ReadWriteCellColor);
                xAutoRangeTreeNode.Spec = axisXspec;
                CreateAppendixCells(xAutoRangeTreeNode, CurrentContext.AsQueryContext, xAutoRangeTag);
                treeNodeInfoList.Add(xAutoRangeTreeNode);

                // The range rows depend on the axis flag at build time, which is why SetCellData
                // notifies observers whenever it changes AutomaticRange.
                if (!CurrentContext.AsQueryContext.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisX).AutomaticRange)
                {
                    var xRangeMinimumTag = new SCDetailTag(chart, ESelectionType.eXAxisRangeMinimum);
                    var xRangeMinimumTreeNode = SCDetailModelUtils.AddNode(xRangeMinimumTag, Message.Format("Range Minimum"), null, true, TableView.ReadWriteCellColor);
                    xRangeMinimumTreeNode.Spec = axisXspec;
                    CreateAppendixCells(xRangeMinimumTreeNode, CurrentContext.AsQueryContext, xRangeMinimumTag);
                    treeNodeInfoList.Add(xRangeMinimumTreeNode);

                    var xRangeMaximumTag = new SCDetailTag(chart, ESelectionType.eXAxisRangeMaximum);
                    var xRangeMaximumTreeNode = SCDetailModelUtils.AddNode(xRangeMaximumTag, Message.Format("Range Maximum"), null, true, TableView.ReadWriteCellColor);
                    xRangeMaximumTreeNode.Spec = axisXspec;
                    CreateAppendixCells(xRangeMaximumTreeNode, CurrentContext.AsQueryContext, xRangeMaximumTag);
                    treeNodeInfoList.Add(xRangeMaximumTreeNode);
                }

                // The Y group adds a title row that the X group does not have; otherwise its rows
                // follow the same order as the X group.
                var axisYspec = new DataReferenceSpec { Group = Message.Format("Axis Y"), Access = SpecAccess.ReadWrite };

                var yTitleTag = new SCDetailTag(chart, ESelectionType.eYAxisTitle);
                var yTitleTreeNode = SCDetailModelUtils.AddNode(yTitleTag, Message.Format("Title"), null, true, TableView.ReadWriteCellColor);
                yTitleTreeNode.Spec = axisYspec;
                CreateAppendixCells(yTitleTreeNode, CurrentContext.AsQueryContext, yTitleTag);
                treeNodeInfoList.Add(yTitleTreeNode);

                var yScaleTag = new SCDetailTag(chart, ESelectionType.eYAxisScale);
                var yScaleTreeNode = SCDetailModelUtils.AddNode(yScaleTag, Message.Format("Scale"), null, true, TableView.ReadWriteCellColor);
                yScaleTreeNode.Spec = axisYspec;
                CreateAppendixCells(yScaleTreeNode, CurrentContext.AsQueryContext, yScaleTag);
                treeNodeInfoList.Add(yScaleTreeNode);

                var yAutoRangeTag = new SCDetailTag(chart, ESelectionType.eYAxisAutomaticRange);
                var yAutoRangeTreeNode = SCDetailModelUtils.AddNode(yAutoRangeTag, Message.Format("Automatic Range"), null, true, TableView.ReadWriteCellColor);
                yAutoRangeTreeNode.Spec = axisYspec;
                CreateAppendixCells(yAutoRangeTreeNode, CurrentContext.AsQueryContext, yAutoRangeTag);
                treeNodeInfoList.Add(yAutoRangeTreeNode);

                // Y range rows follow the same rule as the X ones and are left out while the Y
                // axis uses automatic range.
                if (!CurrentContext.AsQueryContext.Project.TryBind<AxisContinuousEntity>(convergenceChartEntity.AxisY).AutomaticRange)
                {
                    var yRangeMinimumTag = new SCDetailTag(chart, ESelectionType.eYAxisRangeMinimum);
                    var yRangeMinimumTreeNode = SCDetailModelUtils.AddNode(yRangeMinimumTag, Message.Format("Range Minimum"), null, true, TableView.ReadWriteCellColor);
                    yRangeMinimumTreeNode.Spec = axisYspec;
                    CreateAppendixCells(yRangeMinimumTreeNode, CurrentContext.AsQueryContext, yRangeMinimumTag);
                    treeNodeInfoList.Add(yRangeMinimumTreeNode);

                    var yRangeMaximumTag = new SCDetailTag(chart, ESelectionType.eYAxisRangeMaximum);
                    var yRangeMaximumTreeNode = SCDetailModelUtils.AddNode(yRangeMaximumTag, Message.Format("Range Maximum"), null, true, TableView.ReadWriteCellColor);
                    yRangeMaximumTreeNode.Spec = axisYspec;
                    CreateAppendixCells(yRangeMaximumTreeNode, CurrentContext.AsQueryContext, yRangeMaximumTag);
                    treeNodeInfoList.Add(yRangeMaximumTreeNode);
                }
            }

            return treeNodeInfoList;
        }

        /// <summary>
        /// Builds the rows for a chart variable: a refinement level row with no group spec, then
        /// color, line width and symbol size rows sharing one DataReferenceSpec grouped as "Style".
        /// The same single-reference and top-level checks as for charts apply.
        /// </summary>
        private List<TreeNodeInfo> GetChildrenForChartVariables(TreeNodeInfo parent, DataReference entityRef)
        {
            var treeNodeInfoList = new List<TreeNodeInfo>();

            if (entityRefs.Count != 1)
            {
                return treeNodeInfoList;
            }

            if (parent is null)
            {
                var refinementLevelTag = new SCDetailTag(entityRef, ESelectionType.eRefinementLevel);
                var refinementTreeNode = SCDetailModelUtils.AddNode(refinementLevelTag, Message.Format("Refinement Level"), null, true, TableView.ReadWriteCellColor);
                CreateAppendixCells(refinementTreeNode, CurrentContext.AsQueryContext, refinementLevelTag);
                treeNodeInfoList.Add(refinementTreeNode);

                // The tag and node variables are reused for each style row; every row still gets
                // its own new tag and node objects.
                var chartVariableTag = new SCDetailTag(entityRef, ESelectionType.eLineColor);
                var chartVariableTreeNode = SCDetailModelUtils.AddNode(chartVariableTag, Message.Format("Color"), null, true, TableView.ReadWriteCellColor);

                var styleSpec = new DataReferenceSpec { Group = Message.Format("Style"), Access = SpecAccess.ReadWrite };
                chartVariableTreeNode.Spec = styleSpec;
                CreateAppendixCells(chartVariableTreeNode, CurrentContext.AsQueryContext, chartVariableTag);
                treeNodeInfoList.Add(chartVariableTreeNode);

                chartVariableTag = new SCDetailTag(entityRef, ESelectionType.eLineWidth);
                chartVariableTreeNode = SCDetailModelUtils.AddNode(chartVariableTag, Message.Format("Line Width"), null, true, TableView.ReadWriteCellColor);
                chartVariableTreeNode.Spec = styleSpec;
                CreateAppendixCells(chartVariableTreeNode, CurrentContext.AsQueryContext, chartVariableTag);
                treeNodeInfoList.Add(chartVariableTreeNode);

                // Symbol size is the last style row, and its cell holds the stored unsigned size
                // value.
                chartVariableTag = new SCDetailTag(entityRef, ESelectionType.eSymbolSize);
                chartVariableTreeNode = SCDetailModelUtils.AddNode(chartVariableTag, Message.Format("Symbol Size"), null, true, TableView.ReadWriteCellColor);
                chartVariableTreeNode.Spec = styleSpec;
                CreateAppendixCells(chartVariableTreeNode, CurrentContext.AsQueryContext, chartVariableTag);
                treeNodeInfoList.Add(chartVariableTreeNode);
            }

            return treeNodeInfoList;
        }
    }
}
