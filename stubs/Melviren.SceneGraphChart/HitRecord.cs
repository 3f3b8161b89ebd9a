// Stand-in for the scene-graph chart library's hit records and modification events.
namespace Melviren.SceneGraphChart
{
    using Melmedex.Core.Events;
    using Melviren.SceneGraphChart.Nodes;

    public struct PointD
    {
        public PointD(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    /// <summary>What lies under the pointer: a node, and where on it.</summary>
    public class HitRecord
    {
        public HitRecord(Node node, PointD? position)
        {
            this.Node = node;
            this.Position = position;
        }

        public Node Node { get; }

        public PointD? Position { get; }
    }

    /// <summary>Topic "SceneGraph": a node was changed in the view, e.g. an axis zoomed.</summary>
    public class ModificationEvent : Event
    {
        public ModificationEvent(Node node)
            : base("SceneGraph", "ModificationEvent", "SceneGraph")
        {
            this.Node = node;
        }

        public Node Node { get; }
    }
}
