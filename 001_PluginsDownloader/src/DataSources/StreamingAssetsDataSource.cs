/*
 * Reads and writes files under Unity's StreamingAssets folder. Reading goes through the WWW class,
 * yielding null per frame until done and then one DownloadResult; writing uses System.IO directly.
 * ParseUrlToFileName turns a URL into the file name under which Downloader looks for a cached
 * copy, so a file saved with SaveData under that same name is what the fallback reads.
 */
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;
using UnityEngine;

namespace Plugins.Downloader.DataSources
{
    public class StreamingAssetsDataSource : IDataSource
    {
        private readonly string m_filePath;

        public StreamingAssetsDataSource (string path) { m_filePath = path; }

        public string Url => m_filePath;

        public IEnumerator<DownloadResult> DownloadData()
        {
            return GetData(m_filePath);
        }

        /// <summary>
        /// The relative name is resolved against streamingAssetsPath here, so callers pass only the
        /// file name produced by ParseUrlToFileName.
        /// </summary>
        private IEnumerator<DownloadResult> GetData(string path)
        {
            //On mobile devices, only www can read files from the StreamingAssets folder. Therefore, we need to append a "file:/" to access our file in Unity
            path = "file:/" + Application.streamingAssetsPath + "/" + path;

            using WWW www = new WWW(path);
            while (www.isDone == false)
            {
                yield return null;
            }

            //When done, check if there was an error while reading the file
            if (!string.IsNullOrEmpty(www.error))
            {
                yield return new DownloadResult(false, string.Empty, null, "Data file does not exist: " + www.error, this);
            }
            else
            {
                yield return new DownloadResult(true, www.text, www.bytes, string.Empty, this);
            }
        }

        public static void SaveData(string fileName, [NotNull] string textData, [CanBeNull] byte[] data)
        {
            string finalPath = Application.streamingAssetsPath + "/" + fileName;
            SaveAtPath(finalPath, textData, data);
        }

        private static void SaveAtPath(string path, string textData, byte[] bytes)
        {
            if (!Directory.Exists(Application.streamingAssetsPath))
            {
                Directory.CreateDirectory(Application.streamingAssetsPath);
            }

            if (!File.Exists(path))
            {
                File.Create(path).Dispose();
            }

            // Non-empty text wins: bytes are written only when textData is null or empty, so
            // passing both stores just the text.
            if (!string.IsNullOrEmpty(textData))
            {
                File.WriteAllText(path, textData);
            }
            else
            {
                File.WriteAllBytes(path, bytes);
            }
        }

        [NotNull]
        public static string ParseUrlToFileName([NotNull] string url)
        {
            char[] invalidChars = Path.GetInvalidFileNameChars();
            System.Array.ForEach(invalidChars, c => { url = url.Replace(c.ToString(), string.Empty); });
            return url;
        }
    }
}
