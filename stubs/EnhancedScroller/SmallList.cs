// Stand-in for EnhancedUI.SmallList<T>, the EnhancedScroller package's light list for cell data.
using System.Collections.Generic;

namespace EnhancedUI
{
    public class SmallList<T>
    {
        readonly List<T> listItems = new List<T>();

        public int Count { get { return listItems.Count; } }
        public T this[int i] { get { return listItems[i]; } set { listItems[i] = value; } }

        public void Add(T item) { listItems.Add(item); }

        /// <summary>Removes and returns the last item; default when the list is empty.</summary>
        public T RemoveEnd()
        {
            if (listItems.Count == 0) return default;
            T item = listItems[listItems.Count - 1];
            listItems.RemoveAt(listItems.Count - 1);
            return item;
        }
    }
}
