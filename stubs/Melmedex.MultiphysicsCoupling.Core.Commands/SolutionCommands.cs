// Stand-in for the coupling core's Solution commands: chart variables, the service input file and cleaning the Solution.
namespace Melmedex.MultiphysicsCoupling.Core.Commands
{
    using System.Linq;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
    using Melmedex.Utilities;

    public static class CreateChartVariable
    {
        private static readonly Color[] Colors = { new Color(255, 0, 0), new Color(0, 0, 255), new Color(0, 160, 0), new Color(255, 128, 0), new Color(128, 0, 128) };

        /// <summary>Adds a variable that plots "participant:transfer:quantity" (the name may carry a " 2" suffix) to the chart.</summary>
        public static DataReference InvokeAndWait(ICommandContext context, DataReference chartReference, string name, string displayName, string color)
        {
            var chart = context.Project.Bind<ConvergenceChartEntity>(chartReference);
            string[] parts = name.Split(':');
            string transferName = parts.Length > 1 ? parts[1] : string.Empty;
            string quantity = parts.Length > 2 ? ChartVariableEntity.Quantities.FirstOrDefault(parts[2].StartsWith) : null;
            var setup = CommandUtilities.GetOtherCouplingContainer(chartReference.Container, "Setup");
            var transfer = CouplingData.Get(context.Project, setup).GetDataObjectsByType<DataTransferEntity>().FirstOrDefault(t => t.Name == transferName);
            var variable = chart.Container.Add(new ChartVariableEntity
            {
                Name = name,
                QualifiedName = name,
                DisplayText = displayName,
                ContainingChart = chartReference,
                DataTransfer = transfer?.GetDataReference(),
                Quantity = quantity ?? ChartVariableEntity.Quantities[0],
                Color = color == null ? Colors[chart.Variables.Count % Colors.Length] : Color.Parse(color),
            });
            chart.Variables.Add(variable.GetDataReference());
            context.Project.RaiseDataEvent("EntityModified", new[] { chartReference }, new[] { "Variables" });
            return variable.GetDataReference();
        }
    }

    public static class SetCouplingServiceInputFile
    {
        public static void InvokeAndWait(ICommandContext context, DataContainerReference setup, string path)
        {
            var control = CouplingData.Get(context.Project, setup).GetDataObjectsByType<ExecutionControlSettingsEntity>().Single();
            control.CouplingServiceInputFile = path;
            context.Project.RaiseDataEvent("EntityModified", new[] { control.GetDataReference() });
        }
    }

    public static class CleanSolution
    {
        /// <summary>Deletes what the coupled run generated for the Solution.</summary>
        public static void InvokeAndWait(ICommandContext context, DataContainerReference solution)
        {
            CouplingRun.Clean(context, solution);
        }
    }
}
