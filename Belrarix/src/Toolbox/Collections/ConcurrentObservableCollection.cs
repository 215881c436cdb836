using System.Collections;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Data;

namespace Belrarix.Toolbox.Collections
{
    /// <summary>
    /// An ObservableCollection whose changes may come from any thread: each change, and the
    /// CollectionChanged it raises, runs under the collection's SyncRoot, which a view can share.
    /// One made on a WPF UI thread shares it with the views made there at once; one made on any
    /// other thread never touches WPF.
    /// </summary>
    public class ConcurrentObservableCollection<T> : ObservableCollection<T>
    {
        public ConcurrentObservableCollection()
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null && context.GetType().FullName == "System.Windows.Threading.DispatcherSynchronizationContext") EnableViewSynchronization();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EnableViewSynchronization()
        {
            BindingOperations.EnableCollectionSynchronization(this, ((ICollection)this).SyncRoot);
        }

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
