// Stand-in for the coupling core's migration of names saved by older versions; projects made here have none to migrate.
namespace Melmedex.MultiphysicsCoupling.Core.Migration
{
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel.ProjectSystem;

    public static class MigrationUtils
    {
        /// <summary>A chart variable name in the current form is kept as it is; nothing here writes the older form.</summary>
        public static string MigrateChartVariables145(ICommandContext context, DataContainerReference setup, string variable, string displayName, ref string migratedVariable)
        {
            return variable;
        }
    }
}
