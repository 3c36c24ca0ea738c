// Stand-in for the collections the BestHTTP client plug-in ships (PlatformSupport): a dictionary that tells of its changes.
using System.Collections;
using System.Collections.Generic;
using PlatformSupport.Collections.Specialized;

namespace PlatformSupport.Collections.Specialized
{
    public class NotifyCollectionChangedEventArgs : System.EventArgs
    {
        public NotifyCollectionChangedAction Action { get; private set; }
        public IList NewItems { get; private set; }
        public IList OldItems { get; private set; }

        /// <summary>
        /// This one constructor accepts any action with any lists. The
        /// System.Collections.Specialized constructor with these three arguments throws for
        /// anything but Replace.
        /// </summary>
        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList newItems, IList oldItems)
        {
            Action = action;
            NewItems = newItems;
            OldItems = oldItems;
        }
    }
}

namespace PlatformSupport.Collections.ObjectModel
{
    /// <summary>A dictionary whose additions, removals and replacements raise CollectionChanged.</summary>
    public class ObservableDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, INotifyCollectionChanged
    {
        private readonly Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get { return _items.Count; }
        }

        public ICollection<TKey> Keys
        {
            get { return _items.Keys; }
        }

        public TValue this[TKey key]
        {
            get { return _items[key]; }
            set
            {
                TValue old;
                bool had = _items.TryGetValue(key, out old);
                _items[key] = value;
                if (had)
                {
                    Raise(NotifyCollectionChangedAction.Replace, new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, old));
                }
                else
                {
                    Raise(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value), null);
                }
            }
        }

        public void Add(TKey key, TValue value)
        {
            _items.Add(key, value);
            Raise(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value), null);
        }

        public bool Remove(TKey key)
        {
            TValue old;
            if (!_items.TryGetValue(key, out old))
            {
                return false;
            }
            _items.Remove(key);
            Raise(NotifyCollectionChangedAction.Remove, null, new KeyValuePair<TKey, TValue>(key, old));
            return true;
        }

        public bool ContainsKey(TKey key)
        {
            return _items.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _items.TryGetValue(key, out value);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        private void Raise(NotifyCollectionChangedAction action, object newItem, object oldItem)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action,
                    newItem == null ? null : new List<object> { newItem },
                    oldItem == null ? null : new List<object> { oldItem }));
            }
        }
    }
}
