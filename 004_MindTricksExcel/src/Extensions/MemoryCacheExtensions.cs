/*
 * Stores a cache entry that replaces any existing one under the same key.
 */
using System;
using System.Runtime.Caching;

namespace Mind.Tricks.Excel.Extensions
{
    /// <summary>
    /// Extends the MemoryCache for UDF's
    /// </summary>
    public static class MemoryCacheExtensions
    {
        internal static void AddToCache(this MemoryCache memoryCache,
                                       string key,
                                       object value,
                                       int cacheExpiration)
        {
            // MemoryCache.Add does not overwrite an existing key, so the old entry is removed
            // first.
            memoryCache.Remove(key);

            // Expiry is absolute: with 60 it ends a minute after this call, whether or not the
            // entry is read.
            memoryCache.Add(new CacheItem(key, value), new CacheItemPolicy {AbsoluteExpiration = DateTimeOffset.Now.AddSeconds(cacheExpiration)});
        }
    }
}
