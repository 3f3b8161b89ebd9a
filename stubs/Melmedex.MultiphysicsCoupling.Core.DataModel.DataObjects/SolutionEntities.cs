// Stand-in for the coupling core's Solution entities: solution information entries, convergence charts and their variables.
namespace Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects
{
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses;
    using Melmedex.Core.DataModel;
    using Melmedex.MultiphysicsCoupling.Core.Chart.DataObjects;
    using Melmedex.ProjectSchematic;
    using Melmedex.Utilities;

    public class SolutionInformationEntity : CouplingEntity
    {
        public override string TypeName
        {
            get { return "SolutionInformation"; }
        }

        private string filePath;

        /// <summary>The log file; setting it also records where it lies from the Solution's folder.</summary>
        public string FilePath
        {
            get { return this.filePath; }
            set
            {
                this.filePath = value;
                this.RelativePath = value == null ? null : Utilities.GetRelativePath(value, this.FilesHandler.AddinDirectory);
            }
        }

        public string RelativePath { get; private set; }

        public FilesHandler FilesHandler
        {
            get { return ((CouplingSolutionComponent)CouplingComponentsFactory.Instance.GetComponent(this.Container.ContainerReference)).FilesHandler; }
        }

        /// <summary>Forgets the log file.</summary>
        public void Reset()
        {
            this.filePath = null;
            this.RelativePath = null;
        }

        public static string BuildUniqueDisplayName(Melmedex.Core.Commands.IQueryContext context, Melmedex.Core.DataModel.ProjectSystem.DataContainerReference container, string baseName)
        {
            return UniqueName(CouplingData.Get(context.Project, container), "SolutionInformation", baseName);
        }

        /// <summary>The run's own log entry, made with the Solution; the user's entries are not default.</summary>
        public bool IsDefault { get; set; }

        public DataReference Participant { get; set; }
    }

    /// <summary>The Setup's names as the Solution shows them: a data transfer's name to its display name.</summary>
    public class SolutionConnectionsDataObject : CouplingEntity
    {
        public override string TypeName
        {
            get { return "SolutionConnections"; }
        }

        public Dictionary<string, string> NameDisplayNameMap
        {
            get
            {
                var setup = Melmedex.MultiphysicsCoupling.Core.Commands.CommandUtilities.GetOtherCouplingContainer(this.Container.ContainerReference, "Setup");
                return CouplingData.Get(this.Container.Project, setup).GetDataObjectsByType<DataTransferEntity>()
                    .Where(transfer => transfer.Name != null)
                    .GroupBy(transfer => transfer.Name)
                    .ToDictionary(group => group.Key, group => group.First().DisplayText);
            }
        }
    }

    /// <summary>Properties of the Solution cell that the run reads.</summary>
    public class SolutionComponentPropertiesEntity : CouplingEntity
    {
        public override string TypeName
        {
            get { return "SolutionComponentProperties"; }
        }

        public string CommandLineOptions { get; set; } = string.Empty;
    }

    public class ConvergenceChartEntity : CouplingEntity
    {
        /// <summary>The quantities the x axis can show.</summary>
        private static readonly string[] AxisOptions = { "Iteration", "Step" };

        public override string TypeName
        {
            get { return "ConvergenceChart"; }
        }

        public List<DataReference> Variables { get; } = new List<DataReference>();

        public static string BuildUniqueDisplayName(Melmedex.Core.DataModel.DataObjects.DataObjectContainer container, string baseName)
        {
            return UniqueName(container, "ConvergenceChart", baseName);
        }

        public DataReference AxisX { get; set; }

        public DataReference AxisY { get; set; }

        /// <summary>The x axis' quantity, by its name.</summary>
        public string XAxis
        {
            get { return this.GetXAxisQuantityName(); }
            set { this.Bind<AxisContinuousEntity>(this.AxisX).QuantityName = value; }
        }

        public string GetXAxisQuantityName()
        {
            return this.Bind<AxisContinuousEntity>(this.AxisX)?.QuantityName;
        }

        public string[] GetAvailableAxisOptions()
        {
            return AxisOptions.ToArray();
        }

        /// <summary>What can be plotted: "participant:transfer:quantity" of each data transfer of the Setup.</summary>
        public string[] GetAvailableVariables()
        {
            var setup = Melmedex.MultiphysicsCoupling.Core.Commands.CommandUtilities.GetOtherCouplingContainer(this.Container.ContainerReference, "Setup");
            var project = this.Container.Project;
            return CouplingData.Get(project, setup).GetDataObjectsByType<DataTransferEntity>()
                .Where(transfer => transfer.Name != null && project.TryBind<SystemCouplingParticipant>(transfer.TargetParticipant) != null)
                .SelectMany(transfer => ChartVariableEntity.Quantities.Select(quantity =>
                    project.TryBind<SystemCouplingParticipant>(transfer.TargetParticipant).Name + ":" + transfer.Name + ":" + quantity))
                .ToArray();
        }

        /// <summary>The name, or the name with " 2", " 3"... when a variable of the chart has it.</summary>
        public string BuildUniqueVariableDisplayName(Melmedex.Core.Commands.IQueryContext context, string baseName)
        {
            var names = new HashSet<string>(this.Variables.Select(context.Project.TryBind<ChartVariableEntity>).Where(variable => variable != null).Select(variable => variable.DisplayText));
            string name = baseName;
            for (int i = 2; names.Contains(name); i++)
            {
                name = baseName + " " + i;
            }
            return name;
        }

        public override Dictionary<string, string> Errors
        {
            get
            {
                var errors = new Dictionary<string, string>();
                foreach (var axis in new[] { this.AxisX, this.AxisY }.Select(this.Bind<AxisContinuousEntity>).Where(axis => axis != null))
                {
                    foreach (var error in axis.Errors)
                    {
                        errors[axis.DisplayText + error.Key] = error.Value;
                    }
                }
                return errors;
            }
        }

        public override State ObjectState
        {
            get { return this.Errors.Count > 0 ? State.Error : State.UpToDate; }
        }
    }

    public class ChartVariableEntity : CouplingEntity
    {
        /// <summary>What a transfer's variable can plot.</summary>
        public static readonly string[] Quantities = { "RMS Change", "Sum" };

        public override string TypeName
        {
            get { return "ChartVariable"; }
        }

        public DataReference ContainingChart { get; set; }

        public ConvergenceChartEntity ContainingChartEntity
        {
            get { return this.Bind<ConvergenceChartEntity>(this.ContainingChart); }
        }

        /// <summary>The Setup's data transfer whose values the variable plots.</summary>
        public DataReference DataTransfer { get; set; }

        /// <summary>What it plots, e.g. "RMS Change".</summary>
        public string Quantity { get; set; }

        public Color Color { get; set; } = new Color(255, 0, 0);

        public float LineWidth { get; set; } = 1;

        public uint SymbolSize { get; set; } = 4;

        /// <summary>What it plots, as the chart's available variables name it: "participant:transfer:quantity".</summary>
        public string QualifiedName { get; set; }

        public string RefinementLevel { get; set; } = "Iteration";

        public string[] GetAvailableRefinementLevels()
        {
            return new[] { "Iteration", "Step" };
        }
    }
}
