/*
 * Builds a project with one coupling system for tests that call the core directly, and renders a
 * table view as text. The constructor opens the project as the current context before creating the
 * system. It then keeps the system's single Setup and Solution containers. WithTwoParticipants
 * fills the Setup and returns the host for chaining.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.Tests
{
    using System.IO;
    using System.Linq;
    using System.Text;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.MultiphysicsCoupling.Core;
    using Melmedex.UI.Views;

    /// <summary>A new project with one coupling system, as the host makes it.</summary>
    internal sealed class TestHost
    {
        public TestHost()
        {
            // A Guid in N format keeps each project's temp folder distinct.
            this.Project = new Project("test", Path.Combine(Path.GetTempPath(), "sctest-" + System.Guid.NewGuid().ToString("N")));
            CurrentContext.Open(this.Project);
            CouplingSystems.Create(this.Project, "System Coupling");
            // Single throws unless the system created exactly one container of each type.
            this.Setup = this.Project.GetContainersByType(SCConstants.SetupContainerType).Single();
            this.Solution = this.Project.GetContainersByType(SCConstants.SolutionContainerType).Single();
        }

        public Project Project { get; }

        public DataContainerReference Setup { get; }

        public DataContainerReference Solution { get; }

        /// <summary>Participants "Fluid" (co-simulation) and "Solid" (co-simulation), each with a face region "wall"
        /// that sends one variable and receives the other.</summary>
        public TestHost WithTwoParticipants(string solidKind = "CoSimulation")
        {
            // Each wall region gets both variables in opposite directions: Fluid sends Force and
            // receives Displacement, and Solid does the reverse.
            CouplingSystems.AddParticipant(this.Project, this.Setup, "Fluid", "CoSimulation");
            CouplingSystems.AddParticipant(this.Project, this.Setup, "Solid", solidKind);
            CouplingSystems.AddRegion(this.Project, this.Setup, "Fluid", "wall", TopologyType.Face);
            CouplingSystems.AddRegion(this.Project, this.Setup, "Solid", "wall", TopologyType.Face);
            CouplingSystems.AddVariable(this.Project, this.Setup, "Fluid", "wall", "Force", InputOutput.output, "Force");
            CouplingSystems.AddVariable(this.Project, this.Setup, "Fluid", "wall", "Displacement", InputOutput.input, "Displacement");
            CouplingSystems.AddVariable(this.Project, this.Setup, "Solid", "wall", "Force", InputOutput.input, "Force");
            CouplingSystems.AddVariable(this.Project, this.Setup, "Solid", "wall", "Displacement", InputOutput.output, "Displacement");
            return this;
        }

        /// <summary>The view's rows, one a line: indent, text, state image and tooltip.</summary>
        public static string Rows(TableView view)
        {
            var text = new StringBuilder();
            for (int i = 0; i < view.GridView.Rows.Count; i++)
            {
                // Each row becomes one line, with two spaces per depth level and cells joined by '
                // | '. A cell's options go in angle brackets, such as 'Scale | Common Log <Linear,
                // Common Log, Natural Log>'.
                var row = view.GridView.Rows[i];
                text.Append(new string(' ', 2 * row.Depth)).Append(string.Join(" | ", row.Cells.Select(cell => cell.Options == null ? cell.Text : cell.Text + " <" + string.Join(", ", cell.Options) + ">")));
                if (!string.IsNullOrEmpty(row.StateImage))
                {
                    // The state image name is appended in brackets, for example '
                    // [UpdateRequired24x16]'.
                    text.Append(" [" + row.StateImage + "]");
                }
                if (row.FontStrikeOut)
                {
                    text.Append(" (struck)");
                }
                if (!string.IsNullOrEmpty(row.ToolTipText))
                {
                    // Tooltip newlines become '; ' so that a tooltip does not break the row across
                    // lines.
                    text.Append(" {" + row.ToolTipText.Replace("\n", "; ") + "}");
                }
                text.Append('\n');
            }
            return text.ToString();
        }
    }
}
