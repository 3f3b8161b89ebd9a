/*
 * Operation carrying a parameter name, text and an image name. Invoke removes that parameter from
 * the data object of the single tag selected in the Data view, using the core RemoveProperty
 * command. Text and ImageName expose the stored label and icon.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    using Melmedex.MultiphysicsCoupling.Core.Commands;
    using Melmedex.UI;
    using Melmedex.UI.Views;

    public class RemovePropertyGUIOperation : GuiOperation
    {
        private readonly string parameter;
        private readonly string text;
        private readonly string imageName;

        internal RemovePropertyGUIOperation(string parameter, string text, string imageName)
        {
            this.parameter = parameter;
            this.text = text;
            this.imageName = imageName;
        }

        public override void Invoke(GuiOperationContext context)
        {
            View view = context.View;
            // When invoked from the Property view, the selection is read from the Data view; from
            // any other view, that view's own selection is used.
            if (context.View.Name == "Property")
            {
                view = context.Workspace.GetView("Data", true);
            }
            if (view != null)
            {
                SCTagInfo selectedTag = view.GetSingleUISelection<SCTagInfo>();
                // Without a single selected tag that has a data reference, nothing is removed.
                if ((selectedTag != null) && (selectedTag.DataReference != null))
                {
                    RemoveProperty.InvokeAndWait(context.CommandContext, selectedTag.DataReference, this.parameter);
                }
            }
        }

        internal string ImageName =>
            this.imageName;

        internal string Text =>
            this.text;
    }
}
