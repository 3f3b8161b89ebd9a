// Stand-in for the host application's component state.
namespace Melmedex.ProjectSchematic
{
    public enum State
    {
        None,
        NotUpdated,
        UpToDate,
        RefreshRequired,
        AttentionRequired,
        ValidationFailed,
        SolveRequired,
        StateOutOfDate,
        Dirty,
        Pending,
        FinishingCreation,
        Interrupted,
        Error,
    }
}
