namespace Plugins.Downloader.DataSources
{
    /// <summary>
    /// Marks a data source whose failed downloads may fall back to the backup file saved in
    /// StreamingAssets under StreamingAssetsDataSource.ParseUrlToFileName(Url).
    /// </summary>
    public interface ICachable
    {
    }
}
