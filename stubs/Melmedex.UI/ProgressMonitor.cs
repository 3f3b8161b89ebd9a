// Stand-in for the host application's progress monitor of a long operation; the shell shows no progress bar.
namespace Melmedex.UI
{
    using Melmedex.Core.ProgressMonitoring;

    public class ProgressMonitor : IProgressMonitor
    {
        public ProgressMonitor()
        {
        }

        public ProgressMonitor(bool showProgress)
        {
        }

        public bool CanAbort { get; set; }

        public bool CanInterrupt { get; set; }

        public bool IsInterrupted { get; set; }
    }
}

namespace Melmedex.UI
{
    /// <summary>Lets a background command that waits resume inside the GUI operation that started it.</summary>
    public class ResumeWithinGuiOperation
    {
    }
}
