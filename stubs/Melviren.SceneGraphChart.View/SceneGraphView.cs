// Stand-in for the scene-graph chart library's view: shows the viewport it is bound to; nothing is rendered.
namespace Melviren.SceneGraphChart.View
{
    using System;
    using Melviren.SceneGraphChart.Nodes;

    public class SceneGraphView : Melmedex.UI.Views.View
    {
        public SceneGraphView(string viewName, CreationFlags flags)
            : base(viewName)
        {
        }

        [Flags]
        public enum CreationFlags
        {
            None = 0,
        }

        /// <summary>What the view shows.</summary>
        public Viewport Bind { get; set; }

        public Func<HitRecord, string> TooltipDelegate { get; set; }

        public bool IsDisposed { get; private set; }

        public void ClearSelection<T>()
        {
        }

        public void Dispose()
        {
            this.IsDisposed = true;
        }
    }
}
