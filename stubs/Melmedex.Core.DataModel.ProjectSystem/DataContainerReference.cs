// Stand-in for the host application's reference to a component's data container.
namespace Melmedex.Core.DataModel.ProjectSystem
{
    public class DataContainerReference
    {
    }
}
