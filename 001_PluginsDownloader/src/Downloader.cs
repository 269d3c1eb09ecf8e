/*
 * Runs downloads as coroutines on a MonoBehaviour and hands a typed result to a callback. Download
 * starts DownloadData, which steps the source's iterator one frame at a time and keeps its last
 * non-null result. If that result failed, the source is ICachable and the cache settings allow it,
 * the copy stored in StreamingAssets under the URL-derived name is read instead. The chosen raw
 * result then goes through the deserializator, and the callback receives a DownloadResult<T>.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using Plugins.Downloader.DataSources;
using UnityEngine;
using DownloadResult = Plugins.Downloader.DataSources.DownloadResult;

namespace Plugins.Downloader
{
    public class Downloader : MonoBehaviour, IDownloader
    {
        /// <summary>
        /// Typed outcome given to callbacks; Error comes from the raw download, and Data is
        /// default(T) on the paths that end before deserializing.
        /// </summary>
        public class DownloadResult<T>
        {
            private readonly bool   m_success;
            private readonly T      m_data;
            [CanBeNull] private readonly string m_error;

            public DownloadResult (bool success, T data, [CanBeNull] string error)
            {
                m_success = success;
                m_data    = data;
                m_error   = error;
            }

            #region Properties

            public bool Success => m_success;
            public T    Data    => m_data;
            [CanBeNull]
            public string Error => m_error;

            #endregion
        }

        private object result;
        #region IDownloader

        private bool cache = true;

        public bool Cache {
            get => cache;
            set => cache = value;
        }

        /// <summary>
        /// Read by ShouldDownloadCachedData for the Default behaviour and again by DownloadData
        /// before the fallback read.
        /// </summary>
        private bool useCachedOnFail = true;

        public bool UseCachedOnFail {
            get => useCachedOnFail;
            set => useCachedOnFail = value;
        }
        
        public void Download<T>(IDataSource dataSource, IDeserializator<T> deserializator, Action<DownloadResult<T>> callback)
        {
            // The Default behaviours fall back to cache only when UseCachedOnFail is true.
            Download(dataSource, deserializator, callback, CachingBehaviour.Default, CacheUsingBehaviour.Default);
        }

        public void Download<T>(IDataSource dataSource, IDeserializator<T> deserializator,
            Action<DownloadResult<T>> callback, CachingBehaviour cachingBehaviour,
            CacheUsingBehaviour cacheUsingBehaviour)
        {
            // Returns at once; the callback runs in a later frame from the coroutine on this
            // component.
            StartCoroutine(DownloadData(dataSource, deserializator, callback, cachingBehaviour, cacheUsingBehaviour));
        }

        #endregion

        private IEnumerator DownloadData<T>(IDataSource dataSource, IDeserializator<T> deserializator,
            Action<DownloadResult<T>> callback, CachingBehaviour cachingBehaviour,
            CacheUsingBehaviour cacheUsingBehaviour)
        {
            DownloadResult downloadResult = null;
            var            downloadIterator = dataSource.DownloadData();
            // Each step of the source's iterator costs one frame; null items only signal waiting,
            // so only non-null items replace downloadResult and the last one wins.
            while (downloadIterator.MoveNext())
            {
                if (downloadIterator.Current != null)
                {
                    downloadResult = downloadIterator.Current;
                }

                yield return null;
            }

            //Should get cached data?
            if (ShouldDownloadCachedData(downloadResult, dataSource, cacheUsingBehaviour))
            {
                // Reached under ForceGettingCache too, so this flag still gates the fallback read.
                if (useCachedOnFail)
                {
                    //Try to get cached data
                    StreamingAssetsDataSource backupDataSource =
                        new StreamingAssetsDataSource(
                            StreamingAssetsDataSource.ParseUrlToFileName(dataSource.Url));

                    // The cached copy is looked up in StreamingAssets by the URL with invalid
                    // file-name characters removed.
                    DownloadResult backupDownloadResult = null;
                    var            backupDownloadIterator = backupDataSource.DownloadData();
                    while (backupDownloadIterator.MoveNext())
                    {
                        if (backupDownloadIterator.Current != null)
                        {
                            backupDownloadResult = backupDownloadIterator.Current;
                        }

                        yield return null;
                    }

                    if (!backupDownloadResult.IsSuccess)
                    {
                        Debug.Log($"[Downloader] Failed to download cached data for: {backupDataSource.Url}", this);
                        // The failure reports the original download's error, not the cache read's.
                        EndDownloading(backupDataSource,
                            new DownloadResult<T>(false, default, downloadResult.Error), callback);
                        yield break;
                    }

                    // From here the cached result is deserialized as if it came from the source.
                    downloadResult = backupDownloadResult;
                    Debug.Log($"[Downloader] Using cached data for: {backupDataSource.Url}", this);
                }
                else
                {
                    EndDownloading(dataSource, new DownloadResult<T>(false, default, downloadResult.Error), callback);
                    yield break;
                }
            }

            // Without a deserializator no callback is made.
            if (deserializator != null)
            {
                T deserializedData = deserializator.Deserialize(downloadResult.TextData, downloadResult.Data);
                EndDownloading(dataSource, new DownloadResult<T>(downloadResult.IsSuccess, deserializedData, downloadResult.Error), callback);
            }
        }

        /// <summary>
        /// Decides whether a failed download falls back to cache: never after success or for
        /// non-ICachable sources; otherwise Default follows UseCachedOnFail, ForceGettingCache says
        /// yes, Never says no, and any other enum value throws.
        /// </summary>
        private bool ShouldDownloadCachedData(DownloadResult downloadResult, IDataSource dataSource,
            CacheUsingBehaviour cacheUsingBehaviour)
        {
            if (downloadResult.IsSuccess || !(dataSource is ICachable))
            {
                return false;
            }

            switch (cacheUsingBehaviour)
            {
                case CacheUsingBehaviour.Default:
                    return UseCachedOnFail;
                case CacheUsingBehaviour.ForceGettingCache:
                    return true;
                case CacheUsingBehaviour.Never:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException(nameof(cacheUsingBehaviour), cacheUsingBehaviour, null);
            }
        }

        private void EndDownloading<T>(IDataSource dataSource, DownloadResult<T> result,
            Action<DownloadResult<T>> callback)
        {
            callback?.Invoke(result);
        }
    }
}
