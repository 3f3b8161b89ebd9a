// Stand-in for the host application's message kinds.
namespace Melmedex.Core.Messaging
{
    public enum MessageType
    {
        Info,
        Warning,
        Error,
    }
}
