// Stand-in for the host application's data object: an entity held in a container.
namespace Melmedex.Core.DataModel.DataObjects
{
    public class DataObject
    {
    }
}
