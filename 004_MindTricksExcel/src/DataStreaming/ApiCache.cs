using System.Runtime.Caching;
using System.Threading.Tasks;
using Mind.Tricks.Excel.Extensions;

namespace Mind.Tricks.Excel.DataStreaming
{
    /// <summary>
    /// Caches request tasks by key. A task is kept for the CacheExpiration setting; a finished task
    /// that failed or whose result carries an error is kept only for CacheExpirationBadResponse, so
    /// the request is soon tried again.
    /// </summary>
    public class ApiCache
    {
        private readonly MemoryCache _cache = new MemoryCache(nameof(ApiCache));

        public bool TryGet<T>(string key, out Task<(T, object)> task)
        {
            task = _cache.Get(key) as Task<(T, object)>;
            return task != null;
        }

        public void Set<T>(string key, Task<(T, object)> task)
        {
            var settings = ApplicationContext.Current.SettingsProvider;
            var isBadResponse = task.IsFaulted || task.IsCanceled || (task.Status == TaskStatus.RanToCompletion && task.Result.Item2 != null);
            _cache.AddToCache(key, task, isBadResponse ? settings.CacheExpirationBadResponse : settings.CacheExpiration);
        }
    }
}
