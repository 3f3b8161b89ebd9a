using Melviren.SceneGraphChart.View;
using Melmedex.MultiphysicsCoupling.Core;
using Melmedex.MultiphysicsCoupling.Core.Chart;
using Melmedex.UI.Views;
using Melmedex.UI.Workspaces;
using Melmedex.MultiphysicsCoupling.GUI.Chart;

namespace Melmedex.MultiphysicsCoupling.GUI.Chart
{
    public static class GraphicsFactoryExtensionMethods
    {
        /// <summary>
        /// Returns the non-localized view name for the handler
        /// </summary>
        /// <param name="graphicsFactory">graphicsFactory</param>
        /// <returns>non-localized view name</returns>
        public static string GetChartViewName(this SceneGraphicsFactory graphicsFactory)
        {
            // Every extension method here finds the chart view by this fixed name, so they all
            // address the same view.
            return (Addin.RootSceneViewName);
        }

        /// <summary>
        /// Hook up the chart into the WB scene graph viewer
        /// </summary>
        /// <param name="graphicsFactory">this</param>
        /// <param name="workspace">workspace</param>
        /// <param name="sceneGraphChartModel">sceneGraphChartModel</param>
        public static void ActivateChartView(
            this SceneGraphicsFactory graphicsFactory,
            Workspace workspace,
            SceneGraphChartModel sceneGraphChartModel)
        {
            // Change the message because a chart is now used
            SceneGraphView pView = (workspace.GetView(Addin.RootSceneViewName, true)) as SceneGraphView ;
            if (null != pView)
            {
                // The tab gets the default chart label until a chart is attached and
                // RefreshChartsIfRequired replaces it with the chart's name.
                pView.TabText = Locale.SceneViewTabTextBase() + Locale.SceneViewTabTextDefault();
            }

            // Calls through the shared Core.Addin.GraphicsFactory rather than the instance passed
            // as the extension target.
            Core.Addin.GraphicsFactory.SetChartViewModel(workspace, sceneGraphChartModel);

            // Set a custom tool tip for the chart supporting the variable names to be displayed
            Core.Addin.GraphicsFactory.EnableToolTip(workspace);
        }

        /// <summary>
        /// Deactivates the chart for the handler
        /// </summary>
        /// <param name="graphicsFactory">this</param>
        /// <param name="workspace">workspace</param>
        public static void DeactivateChartView(this SceneGraphicsFactory graphicsFactory, Workspace workspace)
        {
            System.Console.WriteLine(graphicsFactory.ToString());

            // The view is unbound before the tab text is restored, so the tab never names a chart
            // that is no longer shown.
            Core.Addin.GraphicsFactory.ClearChartViewModel(workspace);

            // Restore the tab text because the chart is no longer used
            SceneGraphView pView = (workspace.GetView(Addin.RootSceneViewName, true)) as SceneGraphView;
            if (null != pView)
            {
                // Restoring the view's own name drops the chart prefix.
                pView.TabText = pView.Name;
            }
        }
        /// <summary>
        /// Sets the scene graph view to use the given model for the graph
        /// </summary>
        /// <param name="graphicsFactory">graphicsFactory</param>
        /// <param name="workspace">workspace</param>
        /// <param name="chartModel">chartModel</param>
        public static void SetChartViewModel(this SceneGraphicsFactory graphicsFactory, Workspace workspace,
            SceneGraphChartModel chartModel)
        {
            string viewName = graphicsFactory.GetChartViewName();
            
            View view = workspace.GetView(viewName, true);

            if (null != view)
            {
                SceneGraphView sceneGraphView = view as SceneGraphView;

                if (null != sceneGraphView)
                {
                    // Binding the viewport is what makes the view render this model; the view is
                    // left alone if it is missing or not a SceneGraphView.
                    sceneGraphView.Bind = chartModel.Viewport;
                }
            }
        }

        /// <summary>
        /// Clears the scene graph view 
        /// </summary>
        /// <param name="graphicsFactory">graphicsFactory</param>
        /// <param name="workspace">workspace</param>
        public static void ClearChartViewModel(this SceneGraphicsFactory graphicsFactory, Workspace workspace)
        {
            string viewName = graphicsFactory.GetChartViewName();
            
            View view = workspace.GetView(viewName, true);

            if (null != view)
            {
                // Marked dirty before unbinding, and even when the view is not a SceneGraphView.
                view.Dirty = true;

                SceneGraphView sceneGraphView = view as SceneGraphView;
                if (null != sceneGraphView)
                {
                    // A null binding leaves the scene graph view with nothing to draw.
                    sceneGraphView.Bind = null;
                }
            }
        }

        /// <summary>
        /// Replaces the default tooltip supplied by the scene graph chart with the custom one provided by this solution
        /// </summary>
        /// <param name="graphicsFactory">graphicsFactory</param>
        /// <param name="workspace">workspace</param>
        public static void EnableToolTip(this SceneGraphicsFactory graphicsFactory, Workspace workspace)
        {
            string viewName = graphicsFactory.GetChartViewName();
            View view = workspace.GetView(viewName, true);

            SceneGraphView sceneGraphView = view as SceneGraphView;

            if (null != sceneGraphView)
            {
                sceneGraphView.TooltipDelegate = ChartUtils.ChartVariableToolTip;             
            }
        }
    }
}
