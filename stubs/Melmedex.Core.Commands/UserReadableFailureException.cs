// Stand-in for the host application's failure that the user is shown as a message.
namespace Melmedex.Core.Commands
{
    using System;
    using Melmedex.Core.Messaging;

    public class UserReadableFailureException : Exception
    {
        public UserReadableFailureException(string message)
            : base(message)
        {
        }

        public UserReadableFailureException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public MessageType MessageType { get; private set; } = MessageType.Error;

        public bool IncludeCallStack { get; private set; } = true;

        public void SetMessageType(MessageType type)
        {
            this.MessageType = type;
        }

        public void OverrideVisibility(MessageType type)
        {
            this.MessageType = type;
        }

        public void SetIncludeCallStack(bool include)
        {
            this.IncludeCallStack = include;
        }
    }
}
