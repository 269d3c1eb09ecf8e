/*
 * Tests a downloader component against a local fake leaderboard server and against ports where
 * nothing listens. The cases are a successful GET, a fall back to a copy saved in streaming assets
 * when the online source fails, errors when that fall back is turned off or has no file, and a
 * missing local file. Every case goes through the Download helper, which builds the component on a
 * new GameObject and steps engine frames until its callback has fired.
 */
using Plugins.Downloader;
using Plugins.Downloader.DataSources;
using UnityEngine;
using Xunit;

public class DownloaderTests : Frames
{
    /// <summary>
    /// The result stays null until the callback runs, and Until steps frames for up to 20 s so the
    /// background request and the callback can finish. Text comes back through TextDeserializator,
    /// CachingBehaviour stays at Default, and only the cache-using behaviour and UseCachedOnFail
    /// vary between calls.
    /// </summary>
    static Downloader.DownloadResult<string> Download(IDataSource source, CacheUsingBehaviour behaviour = CacheUsingBehaviour.Default, bool useCachedOnFail = true)
    {
        var downloader = new GameObject("Downloader").AddComponent<Downloader>();
        downloader.UseCachedOnFail = useCachedOnFail;
        Downloader.DownloadResult<string> result = null;
        downloader.Download(source, new DownloaderExample.TextDeserializator(), r => result = r, CachingBehaviour.Default, behaviour);
        Until(() => result != null);
        return result;
    }

    /// <summary>
    /// FreePort stops its listener before returning, so nothing answers on this port and the GET
    /// fails with a connection error. Each call picks its own port, so a backup saved under one
    /// such URL's file name does not match another.
    /// </summary>
    static string ClosedUrl() => $"http://127.0.0.1:{FreePort()}/lb/board/json";

    [Fact]
    public void DownloadsFromAServer()
    {
        int port = FreePort();
        var server = DreamloServer.Start(port, new[] { "PRIVATE=PUBLIC" });
        try
        {
            // The request uses the public code of the pair the server was started with; no scores
            // were added, so the body is expected to be a leaderboard holding null.
            var result = Download(new OnlineDataSource($"http://127.0.0.1:{port}/lb/PUBLIC/json"));
            Assert.True(result.Success);
            Assert.Equal("{\"dreamlo\":{\"leaderboard\":null}}", result.Data);
            Assert.Empty(result.Error);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void FailedOnlineSourceFallsBackToTheSavedBackup()
    {
        // The fall back is checked with both a Linux and an iPhone platform setting, and with both
        // Default and ForceGettingCache; every combination must succeed with the saved text.
        foreach (var platform in new[] { RuntimePlatform.LinuxPlayer, RuntimePlatform.IPhonePlayer })
        {
            Application.platform = platform;
            string url = ClosedUrl();
            // The backup is stored under the file name derived from the same URL that the failing
            // online source is then given.
            StreamingAssetsDataSource.SaveData(StreamingAssetsDataSource.ParseUrlToFileName(url), "backup", null);

            foreach (var behaviour in new[] { CacheUsingBehaviour.Default, CacheUsingBehaviour.ForceGettingCache })
            {
                var result = Download(new OnlineDataSource(url), behaviour);
                Assert.True(result.Success);
                Assert.Equal("backup", result.Data);
            }
        }
    }

    [Fact]
    public void OnlineErrorWhenTheBackupIsNotUsedOrMissing()
    {
        string url = ClosedUrl();
        StreamingAssetsDataSource.SaveData(StreamingAssetsDataSource.ParseUrlToFileName(url), "backup", null);

        // Never does not use the backup, UseCachedOnFail false turns the fall back off for Default
        // and for ForceGettingCache, and a fresh ClosedUrl has no backup saved. Each error must
        // name the host, so it comes from the failed connection.
        foreach (var result in new[]
        {
            Download(new OnlineDataSource(url), CacheUsingBehaviour.Never),
            Download(new OnlineDataSource(url), CacheUsingBehaviour.Default, false),
            Download(new OnlineDataSource(url), CacheUsingBehaviour.ForceGettingCache, false),
            Download(new OnlineDataSource(ClosedUrl())),
        })
        {
            Assert.False(result.Success);
            Assert.Contains("127.0.0.1", result.Error);
        }
    }

    [Fact]
    public void MissingStreamingAssetsFileFails()
    {
        // No file of that name was saved to the fresh data folder that Frames sets up.
        var result = Download(new StreamingAssetsDataSource("missing.json"));
        Assert.False(result.Success);
        Assert.StartsWith("Data file does not exist: ", result.Error);
    }
}
