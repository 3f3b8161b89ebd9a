// Stand-in for the host application's toolkit controls: a control with its events, run on the one shell thread.
namespace Melmedex.UI.Toolkit
{
    using System;
    using Melmedex.UI.Toolkit.Drawing;

    public class EventArgs : System.EventArgs
    {
    }

    public delegate void EventDelegate(object sender, EventArgs args);

    public delegate void KeyEventDelegate(object sender, KeyEventArgs args);

    public delegate void MouseEventDelegate(object sender, MouseEventArgs args);

    public enum Keys
    {
        None,
        Delete,
        End,
        Home,
    }

    public class KeyEventArgs : EventArgs
    {
        public KeyEventArgs(Keys keyCode, bool control = false, bool shift = false, bool alt = false)
        {
            this.KeyCode = keyCode;
            this.Control = control;
            this.Shift = shift;
            this.Alt = alt;
        }

        public Keys KeyCode { get; }

        public bool Control { get; }

        public bool Shift { get; }

        public bool Alt { get; }
    }

    public class MouseEventArgs : EventArgs
    {
    }

    public class Control
    {
        private Font font;

        public event EventDelegate FontChanged;

        public event KeyEventDelegate KeyDown;

        public event MouseEventDelegate MouseDown;

        public event MouseEventDelegate MouseUp;

        public Font Font
        {
            get { return this.font; }
            set
            {
                if (!ReferenceEquals(this.font, value))
                {
                    this.font = value;
                    this.FontChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>There is no separate UI thread in the shell: the delegate runs at once.</summary>
        public object BeginInvoke(Delegate method, params object[] args)
        {
            return method.DynamicInvoke(args);
        }

        /// <summary>Nothing is drawn in the shell.</summary>
        public void Invalidate()
        {
        }

        public void Update()
        {
        }

        protected virtual void OnGotFocus(EventArgs args)
        {
        }
    }
}
