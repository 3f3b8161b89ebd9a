/*
 * Keeps the convergence chart view in step with the workspace. RefreshChartsIfRequired reacts to a
 * selection event by attaching the selected chart, or the chart that owns a selected chart
 * variable, to the workspace's ChartModel and rebinding the scene view. ClearChartIfRequired
 * reacts to a deletion event by clearing the chart model. Both find the view by the name from
 * GetChartViewName and set its tab text to the base text plus either the chart's display text or
 * the default text. ChartVariableToolTip builds the hover text for plotted variables, and
 * EnableToolTip installs it as the scene view's tooltip delegate.
 */
using System;
using System.Globalization;

using Melviren.SceneGraphChart;
using Melviren.SceneGraphChart.Nodes;

using Melmedex.Addins.Infrastructure.StaticHelpers;
using Melmedex.Core;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.Core.Events;
using Melmedex.Core.Messaging;

using Melmedex.UI;
using Melmedex.UI.Toolkit;
using Melmedex.UI.Views;
using Melmedex.UI.Workspaces;
using Melmedex.Utilities;
using Melmedex.MultiphysicsCoupling.Core.DataModel;
using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
using Melmedex.MultiphysicsCoupling.Core.Commands;
using Melmedex.MultiphysicsCoupling.Core;
using Melmedex.MultiphysicsCoupling.Core.Chart;
using Melmedex.MultiphysicsCoupling.Core.Queries;

namespace Melmedex.MultiphysicsCoupling.GUI.Chart
{
    static class ChartUtils
    {

        #region Refresh Chart
        internal static void RefreshChartsIfRequired(UISelectionEvent selectionEvent)
        {
            // Stays null unless the selection is exactly one chart or one chart variable; while it
            // is null, the chart already attached stays in place.
            DataReference chartReference = null;
            Workspace workspace;

            workspace = selectionEvent.View.Workspace;

            SCDetailModel scModel = SCDetailModel.GetSCDetailModel(workspace);

            // When no entity or several entities are selected, the attached chart does not change,
            // and only the tab text below is refreshed.
            if (scModel.EntityReferences.Count == 1)
            {
                DataReference reference = scModel.EntityReferences[0];

                switch (reference.Type)
                {
                    case "ConvergenceChart":
                        chartReference = reference;
                        break;

                    case "ChartVariable":
                        // The bind and the read of ContainingChart happen while the container is
                        // read-locked; a failed bind gives null through the ?. operator, so
                        // nothing is attached.
                        using (CurrentContext.AsQueryContext.ContainerReadLock(reference.Container))
                        {
                            ChartVariableEntity cv =
                                CurrentContext.AsQueryContext.Project.TryBind<ChartVariableEntity>(reference);

                            chartReference = cv?.ContainingChart;
                        }
                        break;
                }
            }


            // Attach selected chart
            string sceneViewName = Core.Addin.GraphicsFactory.GetChartViewName();
            View chartView = workspace.GetView(sceneViewName, true);
            ChartModel chartModel = Addin.GetChartModel(workspace);

            if (null != chartReference)
            {
                chartModel.AttachChart(chartReference);


                if (null != chartView)
                {
                    // The view is rebound to the chart model's scene graph model before it is
                    // marked dirty, so the redraw shows the newly attached chart.
                    Core.Addin.GraphicsFactory.SetChartViewModel(workspace, chartModel.SceneGraphChartModel);
                    chartView.Dirty = true;
                }
            }

            // update the "Chart: <displayText>" message
            string chartName = string.Empty;
            // Reads the model's attached chart, not chartReference, so a selection that is not a
            // chart still labels the tab with the chart attached earlier, or with the default text
            // when no chart is attached.
            DataReference attachedChartRef = chartModel.ChartReference;
            if (null != attachedChartRef)
            {
                chartName = CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(
                    attachedChartRef).DisplayText; 
            }
            else
            {
                chartName = Locale.SceneViewTabTextDefault();
            }

            // Only a scene graph view gets the new tab text; a view of any other type keeps its
            // own.
            if ((null != chartView) && 
                (chartView is Melviren.SceneGraphChart.View.SceneGraphView))
            {
                chartView.TabText = Locale.SceneViewTabTextBase() + chartName;
            }
        }
        #endregion Refresh Chart






        #region Clear Chart
        internal static void ClearChartIfRequired(
            IExecutionContext context, 
            StandardDataEvent dataEvent, 
            Workspace workspace)
        {
            // Every event other than a non-null EntitiesDeleted event is ignored.
            if ((null == dataEvent) ||
                ("EntitiesDeleted" != dataEvent.Name)) { return; }

            DataReference chartRef = null;

            // Only the first deleted ConvergenceChart reference is used; when two charts are
            // deleted in one event, ClearChart runs once.
            foreach (DataReference reference in dataEvent.GetDataEntities())
            {
                if ("ConvergenceChart" == reference.Type)
                {
                    chartRef = reference;
                    break;
                }
            }
            // When no chart is among the deleted entities, the chart model is left untouched;
            // otherwise the model is cleared by the chart's container, not by the chart reference
            // itself.
            if (null == chartRef) { return; }

            // the deleted entity represents an attached chart
            Addin.GetChartModel(workspace).ClearChart(context, chartRef.Container); 

            // fix the view label(!)
            string sceneViewName = Core.Addin.GraphicsFactory.GetChartViewName();

            View chartView = workspace.GetView(sceneViewName, true);
            if (null != chartView)
            {
                // Resets the tab to the default label and marks the view dirty so it redraws
                // without the cleared chart.
                chartView.TabText = Locale.SceneViewTabTextBase() + Locale.SceneViewTabTextDefault();
                chartView.Dirty = true;
            }

        }
        #endregion Clear Chart


        #region ChartVariableToolTip

        internal static string ChartVariableToolTip(HitRecord record)
        {
            string result = string.Empty;
            // Any exception is swallowed, and whatever text was built so far is returned: either
            // empty or the bare label.
            try 
            {
                // A null record, a null node or a node that is not a VariableXY gives an empty
                // tooltip.
                if ((record != null) && 
                    (record.Node != null) && 
                    (record.Node is VariableXY))
                {
                    result = record.Node.Label;
                    if (record.Position.HasValue)
                    {
                        // Coordinates use the current culture: a label Force at (1.5, 2) reads
                        // "Force { 1.5, 2 }" under en-US but "Force { 1,5, 2 }" under de-DE.
                        result = result + " { " +
                                            record.Position.Value.X.ToString(System.Globalization.CultureInfo.CurrentCulture) +
                                            ", " +
                                            record.Position.Value.Y.ToString(System.Globalization.CultureInfo.CurrentCulture) +
                                            " }";
                    }

                }
            }
            catch 
            {
            }
            return result;
        }
        #endregion ChartVariableToolTip
    }
}
