// Stand-in for the scene-graph chart library's axis scales.
namespace Melviren.SceneGraphChart.View
{
    public enum Scale
    {
        Linear,
        CommonLog,
        NaturalLog,
    }
}
