using System.Collections;
using System.Collections.ObjectModel;

namespace Belrarix.Toolbox.Collections
{
    /// <summary>
    /// An ObservableCollection whose changes may come from any thread: each change, and the
    /// CollectionChanged it raises, runs under the collection's SyncRoot, which a view can share.
    /// </summary>
    public class ConcurrentObservableCollection<T> : ObservableCollection<T>
    {
        protected override void InsertItem(int index, T item)
        {
            lock (((ICollection)this).SyncRoot) { base.InsertItem(index, item); }
        }

        protected override void RemoveItem(int index)
        {
            lock (((ICollection)this).SyncRoot) { base.RemoveItem(index); }
        }

        protected override void SetItem(int index, T item)
        {
            lock (((ICollection)this).SyncRoot) { base.SetItem(index, item); }
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            lock (((ICollection)this).SyncRoot) { base.MoveItem(oldIndex, newIndex); }
        }

        protected override void ClearItems()
        {
            lock (((ICollection)this).SyncRoot) { base.ClearItems(); }
        }
    }
}
