using System;
using System.Runtime.Caching;

namespace SMSPanel.Common
{
    /// <summary>
    /// Process-wide cache over MemoryCache.Default; entries expire a fixed time after they are set.
    /// </summary>
    public static class InMemoryCache
    {
        public static T GetOrSet<T>(string key, int seconds, Func<T> getItem)
        {
            if (MemoryCache.Default.Get(key) is T item)
                return item;

            item = getItem();
            MemoryCache.Default.Set(key, item, DateTimeOffset.Now.AddSeconds(seconds));
            return item;
        }
    }
}
