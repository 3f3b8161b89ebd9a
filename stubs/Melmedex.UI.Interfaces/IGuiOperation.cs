// Stand-in for the host application's GUI operation interfaces.
namespace Melmedex.UI.Interfaces
{
    public interface IGuiOperation
    {
        void Invoke(GuiOperationContext context);
    }

    /// <summary>An operation that decides, before it is shown, whether it is visible and enabled.</summary>
    public interface IGuiOperationContainer
    {
        void GuiItemCallBack(GuiInformationContext context);
    }

    /// <summary>An add-in that defines GUI items.</summary>
    public interface IDefineGui
    {
        void Load(GuiDefineContext context);
    }
}
