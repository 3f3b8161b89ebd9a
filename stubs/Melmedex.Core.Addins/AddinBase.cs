// Stand-in for the host application's add-in base class and its load contexts.
namespace Melmedex.Core.Addins
{
    public class AddinLoadContext
    {
    }

    public class AddinUnloadContext
    {
    }

    public abstract class AddinBase
    {
        public abstract void Load(AddinLoadContext context);

        public abstract void Unload(AddinUnloadContext context);
    }
}
