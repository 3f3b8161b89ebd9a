// Stand-in for the host application's list helpers.
namespace Melmedex.Utilities
{
    using System.Collections.Generic;
    using System.Linq;

    public static class ListOperations
    {
        /// <summary>The first item, or the default when there is none.</summary>
        public static T TryFirst<T>(this IEnumerable<T> items)
        {
            return items == null ? default(T) : items.FirstOrDefault();
        }

        /// <summary>The first item; throws when there is none.</summary>
        public static T First<T>(IEnumerable<T> items)
        {
            return Enumerable.First(items);
        }

        public static T First<T>(this IList<T> items)
        {
            return items[0];
        }
    }
}
