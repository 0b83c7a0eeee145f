using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrovio.Common
{
    /// <summary>
    /// A keyed cache. A missing key is loaded through TryLoadItemByKey; an entry older than
    /// MaxAgeInCache is dropped, and the maintenance run (RunTask, every CacheMaintenanceInterval)
    /// reloads entries older than MaxAgeToRefresh.
    /// </summary>
    public abstract class Cache<TKey, TValue> : IDispatcherClient
    {
        private readonly Dictionary<TKey, CacheItem<TValue>> items = new Dictionary<TKey, CacheItem<TValue>>();

        public event EventHandler<CacheItemAddedEventArgs<TValue>> ItemAdded;
        public event EventHandler<CacheItemRefreshedEventArgs<TValue>> ItemRefreshed;

        /// <summary>
        /// Age after which an entry is dropped; null keeps it.
        /// </summary>
        public virtual TimeSpan? MaxAgeInCache { get; set; }

        /// <summary>
        /// Age after which the maintenance run reloads an entry; null never reloads.
        /// </summary>
        public virtual TimeSpan? MaxAgeToRefresh { get; set; }

        public virtual TimeSpan CacheMaintenanceInterval => TimeSpan.FromMinutes(1);

        /// <summary>
        /// Loads the value of a key that is not in the cache. The default loads nothing.
        /// </summary>
        protected virtual bool TryLoadItemByKey(TKey key, out TValue value)
        {
            value = default(TValue);
            return false;
        }

        /// <summary>
        /// The cached value, loaded when missing or expired; default when it can't be loaded.
        /// </summary>
        public TValue GetByKey(TKey key)
        {
            CacheItem<TValue> ci;
            lock (items)
            {
                if (items.TryGetValue(key, out ci) && !IsExpired(ci))
                    return ci.Item;
                items.Remove(key);
            }

            TValue value;
            if (!TryLoadItemByKey(key, out value))
                return default(TValue);

            SetByKey(key, value);
            ItemAdded?.Invoke(this, new CacheItemAddedEventArgs<TValue>(value));
            return value;
        }

        public void SetByKey(TKey key, TValue value)
        {
            lock (items)
            {
                items[key] = new CacheItem<TValue>(value);
            }
        }

        public void RemoveByKey(TKey key)
        {
            lock (items)
            {
                items.Remove(key);
            }
        }

        private bool IsExpired(CacheItem<TValue> ci)
        {
            return MaxAgeInCache.HasValue && DateTime.Now.Subtract(ci.LastRefresh) > MaxAgeInCache.Value;
        }

        void IDispatcherClient.RunTask()
        {
            List<KeyValuePair<TKey, CacheItem<TValue>>> list;
            lock (items)
            {
                list = items.ToList();
            }

            foreach (var entry in list)
            {
                TValue value;
                if (MaxAgeToRefresh.HasValue && DateTime.Now.Subtract(entry.Value.LastRefresh) > MaxAgeToRefresh.Value
                    && TryLoadItemByKey(entry.Key, out value))
                {
                    SetByKey(entry.Key, value);
                    ItemRefreshed?.Invoke(this, new CacheItemRefreshedEventArgs<TValue>(value));
                }
                else if (IsExpired(entry.Value))
                {
                    lock (items)
                    {
                        if (items.TryGetValue(entry.Key, out var current) && current == entry.Value)
                            items.Remove(entry.Key);
                    }
                }
            }
        }

        TimeSpan IDispatcherClient.DispatchInterval => CacheMaintenanceInterval;
    }

    public class CacheItemAddedEventArgs<TValue> : EventArgs
    {
        public CacheItemAddedEventArgs(TValue value)
        {
            Value = value;
        }

        public TValue Value { get; }
    }

    public class CacheItemRefreshedEventArgs<TValue> : EventArgs
    {
        public CacheItemRefreshedEventArgs(TValue newValue)
        {
            NewValue = newValue;
        }

        public TValue NewValue { get; }
    }
}
