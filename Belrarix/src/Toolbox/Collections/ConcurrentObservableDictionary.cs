using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Data;

namespace Belrarix.Toolbox.Collections
{
    /// <summary>
    /// A thread-safe dictionary whose values a WPF view can show. Reads and enumeration go to a
    /// ConcurrentDictionary; changes are serialised so the observable list of values stays in step.
    /// The view is made the first time View is read, so code that never reads it never needs WPF.
    /// </summary>
    public class ConcurrentObservableDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly object _lock = new object();
        private readonly ConcurrentDictionary<TKey, TValue> _dictionary = new ConcurrentDictionary<TKey, TValue>();
        private readonly ConcurrentObservableCollection<TValue> _values = new ConcurrentObservableCollection<TValue>();
        private ListCollectionView _view;

        public ICollection<TValue> Values
        {
            get { return _dictionary.Values; }
        }

        public ListCollectionView View
        {
            get
            {
                lock (_lock)
                {
                    if (_view == null)
                    {
                        BindingOperations.EnableCollectionSynchronization(_values, ((ICollection)_values).SyncRoot);
                        _view = new ListCollectionView(_values);
                    }
                    return _view;
                }
            }
        }

        /// <summary>
        /// Adds the value made by add, or replaces the value with the one update returns.
        /// </summary>
        public TValue AddOrUpdate(TKey key, Func<TKey, TValue> add, Func<TKey, TValue, TValue> update)
        {
            lock (_lock)
            {
                TValue value;
                if (_dictionary.TryGetValue(key, out value))
                {
                    TValue updated = update(key, value);
                    _dictionary[key] = updated;
                    if (!ReferenceEquals(value, updated)) _values[_values.IndexOf(value)] = updated;
                    return updated;
                }

                value = add(key);
                _dictionary[key] = value;
                _values.Add(value);
                return value;
            }
        }

        public bool TryRemove(TKey key)
        {
            lock (_lock)
            {
                TValue value;
                if (!_dictionary.TryRemove(key, out value)) return false;
                _values.Remove(value);
                return true;
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _dictionary.Clear();
                _values.Clear();
            }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
