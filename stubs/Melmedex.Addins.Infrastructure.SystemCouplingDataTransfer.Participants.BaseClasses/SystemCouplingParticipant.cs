// Stand-in for the host infrastructure's coupling participants, their regions and variables, held in the coupling Setup container.
namespace Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses
{
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.DataObjects;

    public enum InputOutput
    {
        input,
        output,
        I = input,
        O = output,
    }

    public abstract class SystemCouplingParticipant : DataObject
    {
        public string DisplayText { get; set; }

        public List<DataReference> RegionReferences { get; } = new List<DataReference>();

        /// <summary>Co-simulation participants solve with the coupling; static ones only send or receive data.</summary>
        public abstract bool IsCoSimulation { get; }

        public IEnumerable<SystemCouplingRegion> Regions
        {
            get { return this.RegionReferences.Select(reference => this.Container.Project.TryBind<SystemCouplingRegion>(reference)).Where(region => region != null); }
        }
    }

    public class SystemCouplingRegion : DataObject
    {
        public string DisplayText { get; set; }

        public TopologyType Topology { get; set; }

        public DataReference Participant { get; set; }

        public List<DataReference> InputVariables { get; } = new List<DataReference>();

        public List<DataReference> OutputVariables { get; } = new List<DataReference>();
    }

    public class SystemCouplingVariable : DataObject
    {
        public string DisplayText { get; set; }

        public string PhysicalType { get; set; }

        public DataReference Region { get; set; }
    }
}
