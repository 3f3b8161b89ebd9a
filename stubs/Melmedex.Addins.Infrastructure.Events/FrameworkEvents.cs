// Stand-in for the host infrastructure's framework events and the design point update events.
namespace Melmedex.Addins.Infrastructure.Events
{
    using System;
    using Melmedex.Core.Events;

    public class FrameworkEventArgs : EventArgs
    {
        public FrameworkEventArgs(IEvent eventInformation)
        {
            this.EventInformation = eventInformation;
        }

        public IEvent EventInformation { get; }
    }

    public class UIEvents
    {
        public event EventHandler<FrameworkEventArgs> ContextMenuShown;

        public void RaiseContextMenuShown(IEvent eventInformation)
        {
            this.ContextMenuShown?.Invoke(this, new FrameworkEventArgs(eventInformation));
        }
    }

    public class FrameworkEvents
    {
        public static FrameworkEvents Instance { get; } = new FrameworkEvents();

        public event EventHandler<FrameworkEventArgs> EntityModified;

        public event EventHandler<FrameworkEventArgs> DesignPointChanged;

        public event EventHandler<FrameworkEventArgs> ProjectAboutToReplace;

        public UIEvents UIEvents { get; } = new UIEvents();

        public void RaiseEntityModified(IEvent eventInformation)
        {
            this.EntityModified?.Invoke(this, new FrameworkEventArgs(eventInformation));
        }

    }

    public enum ActionState
    {
        Begin,
        Finish,
        Fail,
    }

    /// <summary>Identifies one action, e.g. one update of all design points.</summary>
    public class ActionId
    {
    }

    public class UpdateEventArgs : EventArgs
    {
        public UpdateEventArgs(ActionId actionId, ActionState actionState, bool allDesignPoints)
        {
            this.ActionId = actionId;
            this.ActionState = actionState;
            this.AllDesignPoints = allDesignPoints;
        }

        public ActionId ActionId { get; }

        public ActionState ActionState { get; }

        public bool AllDesignPoints { get; }
    }

    public static class UpdateEventHelper
    {
        public static bool IsUpdateAllDesignPointsUpdate(UpdateEventArgs e)
        {
            return e.AllDesignPoints;
        }
    }

    public class DesignPointEventSource
    {
        private static readonly DesignPointEventSource Source = new DesignPointEventSource();

        public event EventHandler<UpdateEventArgs> Update;

        public static DesignPointEventSource GetEventSource()
        {
            return Source;
        }

        public void RaiseUpdate(UpdateEventArgs e)
        {
            this.Update?.Invoke(this, e);
        }
    }
}
