// Stand-in for the coupling core's Solution entities: solution information entries, convergence charts and their variables.
namespace Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects
{
    using System.Collections.Generic;
    using Melmedex.Core.DataModel;

    public class SolutionInformationEntity : CouplingEntity
    {
        public override string TypeName
        {
            get { return "SolutionInformation"; }
        }

        public string FilePath { get; set; }

        /// <summary>The run's own log entry, made with the Solution; the user's entries are not default.</summary>
        public bool IsDefault { get; set; }

        public DataReference Participant { get; set; }
    }

    public class ConvergenceChartEntity : CouplingEntity
    {
        public override string TypeName
        {
            get { return "ConvergenceChart"; }
        }

        public List<DataReference> Variables { get; } = new List<DataReference>();
    }

    public class ChartVariableEntity : CouplingEntity
    {
        public override string TypeName
        {
            get { return "ChartVariable"; }
        }

        public DataReference ContainingChart { get; set; }

        /// <summary>The Setup's data transfer whose values the variable plots.</summary>
        public DataReference DataTransfer { get; set; }
    }
}
