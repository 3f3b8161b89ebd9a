using Melmedex.MultiphysicsCoupling.Core.Commands;
using Melmedex.UI;

namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    /// <summary>
    /// Add target/source variable GUI operation.
    /// </summary>
    public class AddPropertyGUIOperation : GuiOperation
    {
        private readonly string parameter, text, imageName;

        internal AddPropertyGUIOperation(string parameter, string text, string imageName)
        {
            this.parameter = parameter;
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
        /// Invokes the add property command.
        /// </summary>
        public override void Invoke(GuiOperationContext context)
        {
            // From the Property view, the selection is read from the Data view. GetView is called
            // with true, and the null check below still guards its result.
            var view = context.View;
            if (context.View.Name == "Property")
            {
                view = context.Workspace.GetView("Data", true);
            }

            if (view != null)
            {   
                var selectedTag = view.GetSingleUISelection<SCTagInfo>();
                if (selectedTag != null )
                {
                    if(selectedTag.DataReference != null)
                    {
                        // Nothing happens when nothing is selected, the selection is not an
                        // SCTagInfo, or it has no data reference.
                        AddProperty.InvokeAndWait(context.CommandContext, selectedTag.DataReference, parameter);
                    }
                }
           }
        }
    }
}
