// Stand-in for the coupling core's chart model: builds the scene graph of the attached convergence chart from the run's recorded values.
namespace Melmedex.MultiphysicsCoupling.Core.Chart
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.Core.Events;
    using Melmedex.UI;
    using Melmedex.MultiphysicsCoupling.Core.Chart.DataObjects;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
    using Melviren.SceneGraphChart.Nodes;

    public class SceneGraphChartModel
    {
        public Viewport Viewport { get; } = new Viewport();
    }

    public class SceneGraphicsFactory
    {
        public ChartModel CreateChartModel()
        {
            return new ChartModel();
        }
    }

    public static class ChartGenerator
    {
        public static object GetAxisPropertyValue(IQueryContext context, DataReference axis, string name)
        {
            return context.Project.Bind<AxisContinuousEntity>(axis).GetRangePropertyValue(name);
        }
    }

    public class ChartModel : IEventObserver, IEventFilter
    {
        private readonly List<Action> dirtyHandlers = new List<Action>();

        /// <summary>The scene follows the data: a change in the model's container builds it again.</summary>
        public ChartModel()
        {
            UIManager.Instance.EventManager.Subscribe(this, this);
        }

        public bool IsMatch(IEvent eventInformation)
        {
            return eventInformation is StandardDataEvent data && this.Container != null && data.GetDataEntities().Any(reference => reference.Container == this.Container);
        }

        public void Receive(IEvent eventInformation)
        {
            this.MarkDirty();
        }

        public DataContainerReference Container { get; set; }

        public DataReference ChartReference { get; private set; }

        public SceneGraphChartModel SceneGraphChartModel { get; } = new SceneGraphChartModel();

        public void AttachChart(DataReference chart)
        {
            this.ChartReference = chart;
            this.MarkDirty();
        }

        /// <summary>Attaches the container's first chart, or none.</summary>
        public void AttachDefaultChart(IQueryContext context, DataContainerReference container)
        {
            this.AttachChart(CouplingData.Get((context ?? CurrentContext.AsQueryContext).Project, container)
                .GetDataObjectsByType<ConvergenceChartEntity>().FirstOrDefault()?.GetDataReference());
        }

        /// <summary>Detaches the chart when it is gone from the container.</summary>
        public void ClearChart(IExecutionContext context, DataContainerReference container)
        {
            if (this.ChartReference != null && (!this.ChartReference.IsAlive || this.ChartReference.Container == container))
            {
                this.AttachChart(null);
            }
        }

        /// <summary>Builds the scene again from the chart and the recorded values, and tells the handlers.</summary>
        public void MarkDirty()
        {
            var chart = CurrentContext.AsQueryContext?.Project.TryBind<ConvergenceChartEntity>(this.ChartReference);
            this.SceneGraphChartModel.Viewport.Chart = chart == null ? null : Build(chart);
            foreach (var handler in this.dirtyHandlers.ToList())
            {
                handler();
            }
        }

        public void ResetLegendViewport()
        {
            if (this.SceneGraphChartModel.Viewport.Chart != null)
            {
                this.SceneGraphChartModel.Viewport.Chart.LegendOffset = 0;
            }
        }

        public bool IsSubscribed(Action handler)
        {
            return this.dirtyHandlers.Contains(handler);
        }

        public void RegisterGraphicModelSetDirtyHandler(Action handler)
        {
            this.dirtyHandlers.Add(handler);
        }

        public void UnregisterGraphicModelSetDirtyHandler(Action handler)
        {
            this.dirtyHandlers.Remove(handler);
        }

        private static ChartNode Build(ConvergenceChartEntity chart)
        {
            var project = chart.Container.Project;
            var xAxis = project.TryBind<AxisContinuousEntity>(chart.AxisX);
            var yAxis = project.TryBind<AxisContinuousEntity>(chart.AxisY);
            var node = new ChartNode { Label = chart.DisplayText, XAxis = AxisNode(xAxis), YAxis = AxisNode(yAxis) };
            bool bySteps = xAxis?.QuantityName == "Step";
            foreach (var variable in chart.Variables.Select(project.TryBind<ChartVariableEntity>).Where(variable => variable != null))
            {
                var series = new VariableXY { Label = variable.DisplayText };
                var records = ConvergenceHistory.Get(chart.Container.ContainerReference).Where(record => record.DataTransfer == variable.DataTransfer);
                if (bySteps || variable.RefinementLevel == "Step")
                {
                    records = records.GroupBy(record => record.Step).Select(group => group.Last());
                }
                foreach (var record in records)
                {
                    double x = bySteps ? record.Step : record.Iteration;
                    series.Points.Add(new KeyValuePair<double, double>(x, variable.Quantity == "Sum" ? record.Sum : record.RmsChange));
                }
                node.Series.Add(series);
            }
            if (xAxis != null)
            {
                xAxis.SceneGraphAxis = node.XAxis;
            }
            if (yAxis != null)
            {
                yAxis.SceneGraphAxis = node.YAxis;
            }
            return node;
        }

        private static AxisContinuous AxisNode(AxisContinuousEntity axis)
        {
            if (axis == null)
            {
                return new AxisContinuous();
            }
            return new AxisContinuous
            {
                Label = string.IsNullOrEmpty(axis.Title) ? axis.QuantityName : axis.Title,
                Scale = axis.Scale,
                Range = axis.AutomaticRange ? (AxisRange?)null : new AxisRange(axis.RangeMinimum, axis.RangeMaximum),
            };
        }
    }

    /// <summary>One coupling iteration's values of one data transfer.</summary>
    public class ConvergenceRecord
    {
        public DataReference DataTransfer { get; set; }

        public int Step { get; set; }

        public int Iteration { get; set; }

        public double RmsChange { get; set; }

        public double Sum { get; set; }
    }

    /// <summary>The values the coupled run recorded, per Solution container.</summary>
    public static class ConvergenceHistory
    {
        private static readonly Dictionary<DataContainerReference, List<ConvergenceRecord>> Records = new Dictionary<DataContainerReference, List<ConvergenceRecord>>();

        public static List<ConvergenceRecord> Get(DataContainerReference solution)
        {
            if (!Records.TryGetValue(solution, out var records))
            {
                records = new List<ConvergenceRecord>();
                Records[solution] = records;
            }
            return records;
        }
    }
}
