/*
 * Immutable record of one data source's fetch outcome: a success flag, the text and raw bytes, an
 * error message and the source that produced it.
 */
using JetBrains.Annotations;

namespace Plugins.Downloader.DataSources
{
    public class DownloadResult
    {
        /// <summary>
        /// The shown sources give a failed result null Data and an empty TextData.
        /// </summary>
        public readonly bool IsSuccess;
        public readonly byte[] Data;
        public readonly string TextData;
        public readonly string Error;
        public readonly IDataSource DataSource;

        public DownloadResult (bool isSuccess, [CanBeNull] string textData, [CanBeNull] byte[] data,
            [CanBeNull] string error, IDataSource dataSource)
        {
            IsSuccess  = isSuccess;
            TextData   = textData;
            Data       = data;
            Error      = error;
            DataSource = dataSource;
        }
    }
}
