namespace Melmedex.MultiphysicsCoupling.GUI
{
    using System.Collections.Generic;
    using Melmedex.UI.Attributes;
    using Melmedex.UI.Views;
    using Melmedex.Core.Locale;
    using Melmedex.Utilities;

    /// <summary>
    /// Main View that views the coupling solution information
    /// </summary>
    [RegisterView(ViewName, ViewCategory.SolutionInformation, false, true, RestoreVisibilityFromPriorSession = true)]
    public class SCFileMonitorView : View
    {
        #region Constructor

        /// <summary>
        /// The constructor to create an instance of the solution information view
        /// </summary>
        /// <param name="viewName">View name of the class</param>
        public SCFileMonitorView(string viewName)
            : base(viewName)
        {
            // The hosted control is always an SCFileMonitor, which TabText relies on through its
            // type check.
            this.Control = new SCFileMonitor();
        }

        #endregion Constructor

        #region Instance Properties

        /// <summary>
        /// Gets the name of the menu text that is displayed in the View and Window menus
        /// </summary>
        public override string ViewMenuText
        {
            get
            {
                return Locale.SolutionInformation();
            }
        }

        /// <summary>
        /// Gets or sets the name of the tab that is displayed in the view into a tabbed view window
        /// </summary>
        public override string TabText
        {
            get
            {
                // The tab title starts from the constant view name and has the solution's display
                // text appended when there is one, as in "Solution Information : Case1".
                var tabtext = Message.Format(ViewName);
                var monitor = this.Control as SCFileMonitor;
                // Each link is checked because the tab can be drawn before any log is subscribed,
                // or after Unsubscribe has cleared the file.
                if (monitor != null && monitor.InformationFile != null && monitor.InformationFile.SolutionInformation != null &&
                    !string.IsNullOrEmpty(monitor.InformationFile.SolutionInformation.DisplayText))
                {
                    tabtext += " : " + monitor.InformationFile.SolutionInformation.DisplayText;
                }
                return tabtext;
            }

            set
            {
                // The displayed tab text is derived from the current solution information,
                // so the value set here is only passed on to the base view.
                base.TabText = value;
            }
        }

        #endregion Instance Properties

        #region Constants

        /// <summary>
        /// The name of the view.
        /// </summary>
        public const string ViewName = "Solution Information";

        #endregion Constants

        #region Instance Methods

        /// <summary>
        /// Saves the contents of the current context
        /// </summary>
        /// <param name="data">The current context</param>
        protected override void SaveForContext(IDictionary<string, object> data)
        {
            // No view-specific state is added, since scroll and selection are kept per file by the
            // monitor for this session only.
            base.SaveForContext(data);
        }

        /// <summary>
        /// Loads the settings on the context
        /// </summary>
        /// <param name="data">The context to load on the system</param>
        protected override void RestoreContext(IDictionary<string, object> data)
        {
            base.RestoreContext(data);
        }

        #endregion Instance Methods
    }
}
