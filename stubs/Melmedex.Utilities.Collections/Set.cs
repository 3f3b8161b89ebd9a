// Stand-in for the host application's set collection.
namespace Melmedex.Utilities.Collections
{
    using System.Collections.Generic;
    using System.Linq;

    public class Set<T> : HashSet<T>
    {
        public Set()
        {
        }

        public Set(IEnumerable<T> items)
            : base(items)
        {
        }

        public Set<T> Intersection(IEnumerable<T> other)
        {
            return new Set<T>(this.Where(new HashSet<T>(other).Contains));
        }
    }
}
