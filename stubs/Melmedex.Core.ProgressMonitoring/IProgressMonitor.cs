// Stand-in for the host application's progress monitor interface.
namespace Melmedex.Core.ProgressMonitoring
{
    public interface IProgressMonitor
    {
        bool CanAbort { get; set; }

        bool CanInterrupt { get; set; }

        /// <summary>Set when the user interrupts the work; it stops at the next point it can.</summary>
        bool IsInterrupted { get; }
    }
}
