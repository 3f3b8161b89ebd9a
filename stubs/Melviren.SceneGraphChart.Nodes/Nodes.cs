// Stand-in for the scene-graph chart library's nodes: a chart with its axes and x-y series; nothing is rendered.
namespace Melviren.SceneGraphChart.Nodes
{
    using System.Collections.Generic;
    using Melviren.SceneGraphChart.View;

    public class Node
    {
        public string Label { get; set; }
    }

    public struct AxisRange
    {
        public AxisRange(double min, double max)
        {
            this.Min = min;
            this.Max = max;
        }

        public double Min { get; }

        public double Max { get; }
    }

    public class AxisContinuous : Node
    {
        public Scale Scale { get; set; }

        /// <summary>The shown range; null while it follows the data.</summary>
        public AxisRange? Range { get; set; }
    }

    public class VariableXY : Node
    {
        public List<KeyValuePair<double, double>> Points { get; } = new List<KeyValuePair<double, double>>();
    }

    public class ChartNode : Node
    {
        public AxisContinuous XAxis { get; set; }

        public AxisContinuous YAxis { get; set; }

        public List<VariableXY> Series { get; } = new List<VariableXY>();

        /// <summary>Where the legend sits, from the chart's corner.</summary>
        public double LegendOffset { get; set; }
    }

    /// <summary>What a scene view shows.</summary>
    public class Viewport : Node
    {
        public ChartNode Chart { get; set; }
    }
}
