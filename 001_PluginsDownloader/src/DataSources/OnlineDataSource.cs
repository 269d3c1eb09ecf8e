/*
 * Fetches a URL with UnityWebRequest as an iterator that yields null each frame while waiting and
 * then yields one DownloadResult, so callers step it manually as Downloader does.
 */
using System.Collections.Generic;
using UnityEngine.Networking;

namespace Plugins.Downloader.DataSources
{
    public class OnlineDataSource : IDataSource, ICachable
    {
        private readonly string m_url;

        public OnlineDataSource (string url) { m_url = url; }

        public string Url => m_url;

        public IEnumerator<DownloadResult> DownloadData()
        {
            using UnityWebRequest www     = UnityWebRequest.Get(m_url);
            var             request = www.SendWebRequest();
            while (request.isDone == false)
            {
                yield return null;
            }

            // Only a network error yields a failed result; an HTTP error status ends the wait
            // below and is still reported with IsSuccess true.
            if (www.isNetworkError)
            {
                yield return new DownloadResult(false, string.Empty, null, www.error, this);
                yield break;
            }

            while (!www.downloadHandler.isDone && !www.isHttpError)
            {
                yield return null;
            }

            yield return new DownloadResult(true, www.downloadHandler.text, www.downloadHandler.data, string.Empty, this);
        }
    }
}
