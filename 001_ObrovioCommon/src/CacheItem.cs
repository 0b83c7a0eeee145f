using System;

namespace Obrovio.Common
{
    /// <summary>
    /// A cached value with the time it was stored (LastRefresh) and the time it was last read
    /// through Item (LastRead).
    /// </summary>
    public class CacheItem<T>
    {
        private readonly T item;

        public CacheItem(T item)
        {
            this.item = item;
            LastRefresh = DateTime.Now;
            LastRead = LastRefresh;
        }

        public T Item
        {
            get
            {
                LastRead = DateTime.Now;
                return item;
            }
        }

        public DateTime LastRefresh { get; private set; }

        public DateTime LastRead { get; private set; }
    }
}
