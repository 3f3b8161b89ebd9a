// Stand-in for the coupling core's delete commands: each removes an entity and what depends on it.
namespace Melmedex.MultiphysicsCoupling.Core.Commands
{
    using System.Linq;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.DataObjects;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;

    public static class DeleteDataTransfer
    {
        /// <summary>Deletes the transfer, its settings and the chart variables that plot it.</summary>
        public static void InvokeAndWait(ICommandContext context, DataReference dataTransfer)
        {
            var transfer = context.Project.TryBind<DataTransferEntity>(dataTransfer);
            if (transfer == null)
            {
                return;
            }
            foreach (var chartVariable in Utilities.GetDataTransferChartVariables(context, dataTransfer))
            {
                DeleteChartVariable.InvokeAndWait(context, chartVariable);
            }
            var settings = context.Project.TryBind<DataObject>(transfer.TransferSettings);
            transfer.Container.Remove(transfer);
            if (settings != null)
            {
                settings.Container.Remove(settings);
            }
        }
    }

    public static class DeleteConvergenceChart
    {
        public static void InvokeAndWait(ICommandContext context, DataReference chartReference)
        {
            var chart = context.Project.TryBind<ConvergenceChartEntity>(chartReference);
            if (chart == null)
            {
                return;
            }
            foreach (var variable in chart.Variables.ToList())
            {
                DeleteChartVariable.InvokeAndWait(context, variable);
            }
            chart.Container.Remove(chart);
        }
    }

    public static class DeleteChartVariable
    {
        public static void InvokeAndWait(ICommandContext context, DataReference variableReference)
        {
            var variable = context.Project.TryBind<ChartVariableEntity>(variableReference);
            if (variable == null)
            {
                return;
            }
            context.Project.TryBind<ConvergenceChartEntity>(variable.ContainingChart)?.Variables.Remove(variableReference);
            variable.Container.Remove(variable);
        }
    }

    public static class DeleteSolutionInformation
    {
        public static void InvokeAndWait(ICommandContext context, DataReference reference)
        {
            var entry = context.Project.TryBind<SolutionInformationEntity>(reference);
            entry?.Container.Remove(entry);
        }
    }
}
