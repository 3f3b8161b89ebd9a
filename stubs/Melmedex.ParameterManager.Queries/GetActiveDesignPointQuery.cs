// Stand-in for the host's parameter manager: the design point being worked on.
namespace Melmedex.ParameterManager.Queries
{
    using Melmedex.Core.DataModel;

    public static class GetActiveDesignPointQuery
    {
        /// <summary>The shell's project has one design point, the current one.</summary>
        public static DataReference ActiveDesignPoint { get; set; }

        public static DataReference InvokeAndWait()
        {
            return ActiveDesignPoint;
        }
    }
}
