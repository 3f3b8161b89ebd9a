/*
 * Adds a variable to the convergence chart selected in the tree, using a variable name and display
 * text fixed when the operation is constructed. When invoked from the Property view, the selection
 * is read from the Data view instead. A unique display name is built from the chart's existing
 * variables under a read lock on its container. The internal name is then derived from that
 * display name, and the create command runs after the lock is released.
 */
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.MultiphysicsCoupling.GUI.Models;
using Melmedex.MultiphysicsCoupling.Core.Commands;
using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
using Melmedex.UI;

namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    /// <summary>
    /// CreateChartVariable GUI operation.
    /// </summary>
    public class CreateChartVariable : GuiOperation
    {
        /// <summary>
        /// variableDisplayText is the base for the unique display name and variable replaces it in
        /// the internal name; text and imageName are only exposed for the menu item.
        /// </summary>
        private readonly string variable, variableDisplayText, text, imageName;

        internal CreateChartVariable(string variable, string variableDisplayText, string text, string imageName)
        {
            this.variable = variable;
            this.variableDisplayText = variableDisplayText;
            this.text = text;
            this.imageName = imageName;
        }

        /// <summary>
        /// Gets the text displayed on the context menu item.
        /// </summary>
        internal string Text
        {
            get
            {
                return this.text;
            }
        }

        /// <summary>
        /// Gets the name of the image displayed on the context menu item.
        /// </summary>
        internal string ImageName
        {
            get
            {
                return this.imageName;
            }
        }

        /// <summary>
        /// Invokes the Create charts Variable command.
        /// </summary>
        public override void Invoke(GuiOperationContext context)
        {
            var view = context.View;
            // The Property view holds no tree selection, so the Data view's selection is used in
            // its place.
            if (context.View.Name == "Property")
            {
                view = context.Workspace.GetView("Data", true);
            }

            if (view != null)
            {
                var selectedTag = view.GetSingleUISelection<SCTagInfo>();

                string newVariableDisplayName;
                string newVariableName;

                // The read lock spans binding the chart and reading its variables, so the chosen
                // name stays unique while it is computed.
                using (context.CommandContext.ContainerReadLock(selectedTag.DataReference.Container))
                {
                    var parentMonitor = context.Project.TryBind<ConvergenceChartEntity>(selectedTag.DataReference);
                    newVariableDisplayName = parentMonitor.BuildUniqueVariableDisplayName(context.CommandContext, variableDisplayText);
                    // For example, with display text "Force" and variable "F", a unique display
                    // name of "Force 2" yields the variable name "F 2".
                    newVariableName = newVariableDisplayName.Replace(variableDisplayText, this.variable);
                }

                // The full namespace is written because this class has the same name as the core
                // command.
                Melmedex.MultiphysicsCoupling.Core.Commands.CreateChartVariable.InvokeAndWait(context.CommandContext, selectedTag.DataReference, newVariableName, newVariableDisplayName, null);
            }
        }
    }
}
