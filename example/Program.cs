// The host's part: a console shell that will load the add-in (see shared/design.md).
namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
