using System.Collections.Generic;

namespace Plugins.Downloader.DataSources
{
    /// <summary>
    /// A data source is the source where the data will get downloaded.
    /// Using this class, you don't need to tell the URI of where the data
    /// will be located but, instead, the method where it will get located.
    /// </summary>
    public interface IDataSource
    {
        /// <summary>
        /// Yields null while work is pending, and then a single DownloadResult.
        /// </summary>
        IEnumerator<DownloadResult> DownloadData();

        /// <summary>
        /// Also used to name the local backup file, so it should be stable for the same data.
        /// </summary>
        string Url { get; }
    }
}
