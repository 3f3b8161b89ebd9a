// Stand-in for the host infrastructure's six participant kinds.
namespace Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.ConcreteClasses
{
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses;

    public class SystemCouplingCoSimulationParticipant : SystemCouplingParticipant
    {
        public override bool IsCoSimulation
        {
            get { return true; }
        }
    }

    public class SystemCouplingSteadyCoSimulationParticipant : SystemCouplingCoSimulationParticipant
    {
    }

    public class SystemCouplingTransientCoSimulationParticipant : SystemCouplingCoSimulationParticipant
    {
    }

    public class SystemCouplingStaticDataParticipant : SystemCouplingParticipant
    {
        public override bool IsCoSimulation
        {
            get { return false; }
        }
    }

    public class SystemCouplingSteadyStaticDataParticipant : SystemCouplingStaticDataParticipant
    {
    }

    public class SystemCouplingTransientStaticDataParticipant : SystemCouplingStaticDataParticipant
    {
    }
}
