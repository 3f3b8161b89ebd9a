// Stand-in for the host infrastructure's message publishing: messages go to the host's message list.
namespace Melmedex.Addins.Infrastructure.StaticHelpers
{
    using System;
    using Melmedex.Core.Messaging;

    public static class ErrorHelper
    {
        /// <summary>Raised for each published message, so the host can show it.</summary>
        public static event Action<MessageType, string> Published;

        public static void PublishInfoMessage(string message)
        {
            Published?.Invoke(MessageType.Info, message);
        }

        public static void PublishWarningMessage(string message)
        {
            Published?.Invoke(MessageType.Warning, message);
        }
    }
}

namespace Melmedex.Addins.Infrastructure.StaticHelpers
{
    using System;
    using System.IO;
    using Melmedex.UI.Toolkit;

    public static class PathHelper
    {
        /// <summary>Where the host keeps its add-ins: three folders above the running program.</summary>
        public static string AddinsBaseDirectory
        {
            get { return Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..")); }
        }
    }

    public static class UIHelpers
    {
        /// <summary>Asks whether to refresh the upstream data first; the user's queued answer decides.</summary>
        public static bool PromptToRefreshUpstreamData()
        {
            return DialogAnswers.NextResult("Question: The upstream data has changed. Refresh it before editing?", DialogResult.No) == DialogResult.Yes;
        }
    }
}
