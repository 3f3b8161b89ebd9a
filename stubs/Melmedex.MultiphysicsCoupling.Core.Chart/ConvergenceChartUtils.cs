// Stand-in for the coupling core's chart naming.
namespace Melmedex.MultiphysicsCoupling.Core.Chart
{
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;

    public static class ConvergenceChartUtils
    {
        /// <summary>"Chart", then "Chart 2"...: the first name no chart of the Solution has.</summary>
        public static string BuildUniqueDisplayName(IQueryContext context, DataContainerReference solution, string baseName)
        {
            return ConvergenceChartEntity.BuildUniqueDisplayName(CouplingData.Get(context.Project, solution), baseName);
        }
    }
}
