// Stand-in for the host infrastructure's region topology kinds.
namespace Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants
{
    public enum TopologyType
    {
        Undefined,
        Surface,
        Face = Surface,
        Curve,
        Point,
        Volume,
    }
}
