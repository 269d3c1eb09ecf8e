using System;
using Plugins.Downloader.DataSources;

namespace Plugins.Downloader
{
    /// <summary>
    /// Desribes how the data should be cached by memory or/and disc
    /// </summary>
    public enum CachingBehaviour
    {
        /// <summary>
        /// Read by nothing in Downloader, which never saves what it fetches.
        /// </summary>
        Default, //Equal to cache with memory
        ForceCache,
        Never //Won't cache either on memory or disc
    }

    /// <summary>
    /// Describes how cached data should be used
    /// </summary>
    public enum CacheUsingBehaviour
    {
        /// <summary>
        /// Default defers to the UseCachedOnFail setting, which starts out true.
        /// </summary>
        Default, //Use cached data only if standard cache is configured
        /// <summary>
        /// Uses the cache after any failure from an ICachable source, as long as UseCachedOnFail is
        /// on.
        /// </summary>
        ForceGettingCache,
        Never
    }

    /// <summary>
    /// Results are delivered asynchronously through the callback, not returned.
    /// </summary>
    public interface IDownloader
    {
        #region Single downloads

        /// <summary>
        /// Uses the Default value of both behaviours.
        /// </summary>
        void Download<T>(IDataSource dataSource, IDeserializator<T> deserializator, Action<Downloader.DownloadResult<T>> callback);
        
        void Download<T>(IDataSource dataSource, IDeserializator<T> deserializator,
            Action<Downloader.DownloadResult<T>> callback, CachingBehaviour cachingBehaviour,
            CacheUsingBehaviour cacheUsingBehaviour);

        #endregion

        #region Cache

        bool Cache { get; }

        bool UseCachedOnFail { set; }

        #endregion
    }
}
