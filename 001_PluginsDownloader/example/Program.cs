// Downloads a URL through a Downloader on the engine stand-in's frames and prints the result. On
// success the text is saved as that URL's backup, which a later run that cannot reach it falls back to.
// Usage: DownloaderExample URL [Default|ForceGettingCache|Never]
using System;
using System.Threading;
using Plugins.Downloader;
using Plugins.Downloader.DataSources;
using UnityEngine;

public static class DownloaderExample
{
    /// <summary> Keeps the downloaded text as it is. </summary>
    public class TextDeserializator : IDeserializator<string>
    {
        public string Deserialize(string textData, byte[] data) => textData;
    }

    public static void Main(string[] args)
    {
        var behaviour = args.Length > 1 ? Enum.Parse<CacheUsingBehaviour>(args[1]) : CacheUsingBehaviour.Default;
        var downloader = new GameObject("Downloader").AddComponent<Downloader>();
        Downloader.DownloadResult<string> result = null;
        downloader.Download(new OnlineDataSource(args[0]), new TextDeserializator(), r => result = r, CachingBehaviour.Default, behaviour);
        while (result == null)
        {
            Engine.Step();
            Thread.Sleep(20);
        }

        Console.WriteLine($"Success: {result.Success}\nError: {result.Error}\n{result.Data}");
        if (result.Success)
        {
            StreamingAssetsDataSource.SaveData(StreamingAssetsDataSource.ParseUrlToFileName(args[0]), result.Data, null);
        }
    }
}
