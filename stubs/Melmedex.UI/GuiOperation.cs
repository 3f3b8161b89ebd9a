// Stand-in for the host application's base of GUI operations that are made at run time (dynamic menu entries).
namespace Melmedex.UI
{
    using Melmedex.UI.Interfaces;

    public abstract class GuiOperation : IGuiOperation, IGuiOperationContainer
    {
        public abstract void Invoke(GuiOperationContext context);

        /// <summary>Visible and enabled unless the operation says otherwise.</summary>
        public virtual void GuiItemCallBack(GuiInformationContext context)
        {
        }
    }
}
