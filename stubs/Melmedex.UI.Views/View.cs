// Stand-in for the host application's view: a named pane that hosts a control.
namespace Melmedex.UI.Views
{
    using System.Collections.Generic;
    using Melmedex.UI.Toolkit;

    public class View
    {
        private string tabText;

        public View(string viewName)
        {
            this.ViewName = viewName;
            this.tabText = viewName;
        }

        public string ViewName { get; }

        public Control Control { get; set; }

        public virtual string ViewMenuText
        {
            get { return this.ViewName; }
        }

        public virtual string TabText
        {
            get { return this.tabText; }
            set { this.tabText = value; }
        }

        /// <summary>The shell keeps no layout between sessions.</summary>
        protected virtual void SaveForContext(IDictionary<string, object> data)
        {
        }

        protected virtual void RestoreContext(IDictionary<string, object> data)
        {
        }
    }
}
