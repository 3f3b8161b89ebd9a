// Stand-in for the host application's reference to one data object.
namespace Melmedex.Core.DataModel
{
    public class DataReference
    {
    }
}
