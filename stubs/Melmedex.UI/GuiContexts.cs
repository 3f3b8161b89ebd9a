// Stand-in for the host application's GUI operation contexts: where an operation is asked about or run, and what it shows.
namespace Melmedex.UI
{
    using Melmedex.Core.Commands;
    using Melmedex.UI.Views;
    using Melmedex.UI.Workspaces;

    /// <summary>Asked of an operation before a menu or toolbar shows it.</summary>
    public class GuiInformationContext
    {
        public GuiInformationContext(Workspace workspace, View view)
        {
            this.Workspace = workspace;
            this.View = view;
        }

        public Workspace Workspace { get; }

        public View View { get; }

        public IQueryContext QueryContext
        {
            get { return CurrentContext.AsQueryContext; }
        }

        public bool Visible { get; set; } = true;

        public bool Enabled { get; set; } = true;

        public bool Checked { get; set; }

        public string Text { get; set; }

        /// <summary>The name of the image the item shows.</summary>
        public string Image { get; set; }
    }

    /// <summary>Given to an operation when the user runs it.</summary>
    public class GuiOperationContext
    {
        public GuiOperationContext(Workspace workspace, View view)
        {
            this.Workspace = workspace;
            this.View = view;
        }

        public Workspace Workspace { get; }

        public View View { get; }

        public IQueryContext QueryContext
        {
            get { return CurrentContext.AsQueryContext; }
        }

        public ICommandContext CommandContext
        {
            get { return CurrentContext.AsCommandContext; }
        }

        public Melmedex.Core.DataModel.ProjectSystem.Project Project
        {
            get { return CurrentContext.AsQueryContext.Project; }
        }
    }
}
