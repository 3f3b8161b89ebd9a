// Stand-in for the host application's selection of a view: the tags of the selected rows.
namespace Melmedex.UI
{
    using System.Collections;
    using System.Collections.Generic;

    public class UISelection<T> : IEnumerable<T>
    {
        public UISelection(List<T> items)
        {
            this.Items = items;
        }

        public List<T> Items { get; }

        public IEnumerator<T> GetEnumerator()
        {
            return this.Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
