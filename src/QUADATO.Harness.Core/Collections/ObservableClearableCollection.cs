using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QUADATO.Harness.Core.Collections
{
    /// <summary>
    /// An observable collection that keeps the items removed by <see cref="Collection{T}.Clear"/>,
    /// so handlers of the Reset notification know what was removed (<see cref="ClearedItems"/>).
    /// </summary>
    public class ObservableClearableCollection<T> : ObservableCollection<T>
    {
        private List<T> _clearedItems;

        /// <summary>Creates an empty collection.</summary>
        public ObservableClearableCollection()
        {
        }

        /// <summary>The items removed by the last clears, until <see cref="ClearClearedItems"/>.</summary>
        public IEnumerable<T> ClearedItems
        {
            get { return _clearedItems ?? new List<T>(); }
        }

        /// <summary>Whether cleared items are kept.</summary>
        public bool HasClearedItems
        {
            get { return _clearedItems != null && _clearedItems.Count > 0; }
        }

        /// <summary>Forgets the kept cleared items.</summary>
        public void ClearClearedItems()
        {
            _clearedItems = null;
        }

        /// <summary>Adds the items one by one.</summary>
        public void AddRange(IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }
            foreach (T item in items)
            {
                Add(item);
            }
        }

        /// <summary>Adds the given items one by one.</summary>
        public void AddRange(params T[] items)
        {
            AddRange((IEnumerable<T>)items);
        }

        /// <summary>Removes all items without keeping them as cleared items.</summary>
        protected void HardClear()
        {
            _clearedItems = null;
            base.ClearItems();
        }

        /// <summary>Keeps the items, then clears the collection.</summary>
        protected override void ClearItems()
        {
            if (Count > 0)
            {
                if (_clearedItems == null)
                {
                    _clearedItems = new List<T>();
                }
                _clearedItems.AddRange(this);
            }
            base.ClearItems();
        }
    }
}
