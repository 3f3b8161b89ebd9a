// Stand-in for the host application's event manager and the UI's own events.
namespace Melmedex.UI
{
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.Core.Events;
    using Melmedex.UI.Views;
    using Melmedex.UI.Workspaces;

    /// <summary>Delivers each raised event to the subscribed observers whose filter matches it.</summary>
    public class EventManager
    {
        private readonly List<KeyValuePair<IEventObserver, IEventFilter>> subscriptions = new List<KeyValuePair<IEventObserver, IEventFilter>>();

        public void Subscribe(IEventObserver observer)
        {
            this.Subscribe(observer, null);
        }

        public void Subscribe(IEventObserver observer, IEventFilter filter)
        {
            this.subscriptions.Add(new KeyValuePair<IEventObserver, IEventFilter>(observer, filter));
        }

        public bool IsObserverSubscribed(IEventObserver observer, IEventFilter filter)
        {
            return observer != null && this.subscriptions.Any(s => s.Key == observer && s.Value == filter);
        }

        public void Unsubscribe(IEventObserver observer)
        {
            this.subscriptions.RemoveAll(s => s.Key == observer);
        }

        public void Raise(IEvent eventInformation)
        {
            foreach (var subscription in this.subscriptions.ToList())
            {
                if (this.subscriptions.Contains(subscription) && (subscription.Value == null || subscription.Value.IsMatch(eventInformation)))
                {
                    subscription.Key.Receive(eventInformation);
                }
            }
        }
    }

    /// <summary>Topic "SELECTION": the rows selected in a view.</summary>
    public class UISelectionEvent : Event
    {
        public UISelectionEvent(View view)
            : base("SELECTION", "SelectionChanged", "UI")
        {
            this.View = view;
        }

        public View View { get; }

        public List<T> GetSelection<T>()
            where T : class
        {
            return this.View.GetSelection<T>().Items;
        }
    }

    public class ActiveLayoutChangedEvent : Event
    {
        public ActiveLayoutChangedEvent(Workspace workspace, string newLayout)
            : base("UI", "LayoutChanged", "UI")
        {
            this.ActiveWorkspace = workspace;
            this.NewLayout = newLayout;
        }

        public Workspace ActiveWorkspace { get; }

        public string NewLayout { get; }
    }

    public class ActiveTabContextChangedEvent : Event
    {
        public ActiveTabContextChangedEvent(View view, TabContext prior, TabContext current)
            : base("UI", "TabContextChanged", "UI")
        {
            this.View = view;
            this.Prior = prior;
            this.Current = current;
        }

        public View View { get; }

        public TabContext Prior { get; }

        public TabContext Current { get; }
    }

    /// <summary>Raised when a context menu is shown for a view, so add-ins can add their dynamic entries.</summary>
    public class UIContextMenuManagerEvent : Event
    {
        public UIContextMenuManagerEvent(View view)
            : base("UI", "ContextMenuShown", "UI")
        {
            this.View = view;
        }

        public View View { get; }
    }
}
