using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary> Each test on a fresh data folder, with the start's scenes, frames unpaced. </summary>
public abstract class Frames
{
    protected Frames()
    {
        Application.dataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Application.platform = RuntimePlatform.LinuxPlayer;
        Host.Paced = false;
        Host.RegisterScenes();
        Engine.Objects.Clear();
    }

    /// <summary> Steps frames until the condition holds, giving network answers time to arrive. </summary>
    protected static void Until(Func<bool> condition)
    {
        for (var watch = Stopwatch.StartNew(); !condition(); Thread.Sleep(5))
        {
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out");
            Engine.Step();
        }
    }

    protected static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
