// Stand-in for the host application's base of GUI operations that are made at run time (dynamic menu entries).
namespace Melmedex.UI
{
    using Melmedex.UI.Interfaces;

    public abstract class GuiOperation : IGuiOperation
    {
        public abstract void Invoke(GuiOperationContext context);
    }
}
