/*
 * Menu operation built from a chart-variable reference plus display text and an image name. Invoke
 * deletes that variable with the core DeleteChartVariable command, and the stored text and image
 * name are exposed through internal properties.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    using Melmedex.Core.DataModel;
    using Melmedex.MultiphysicsCoupling.Core.Commands;
    using Melmedex.UI;

    public class RemoveChartVariable : GuiOperation
    {
        private readonly DataReference variable;
        private readonly string text;
        private readonly string imageName;

        internal RemoveChartVariable(DataReference variable, string text, string imageName)
        {
            this.variable = variable;
            this.text = text;
            this.imageName = imageName;
        }

        public override void Invoke(GuiOperationContext context)
        {
            // A null reference, or one that is no longer alive, makes Invoke do nothing, so a
            // stale menu item deletes nothing.
            if ((this.variable != null) && this.variable.IsAlive)
            {
                Core.Commands.DeleteChartVariable.InvokeAndWait(context.CommandContext, this.variable);
            }
        }

        internal string ImageName =>
            this.imageName;

        internal string Text =>
            this.text;
    }
}
