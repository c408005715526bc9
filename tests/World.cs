// Test helper: a fresh engine with its own data folder, and the host's scene builders registered.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class World : IDisposable
{
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    Microsoft.AspNetCore.Builder.WebApplication server;
    string serverUrl;

    /// <summary>Starts the server stand-in (again: a new one) on a free loopback port and points the build configuration at it.</summary>
    public World Server()
    {
        server?.DisposeAsync().AsTask().Wait();
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        server = StatisticsServer.Create("http://127.0.0.1:" + port);
        server.StartAsync().Wait();
        serverUrl = "http://127.0.0.1:" + port;
        BuildConfiguration.instance.serverURL = serverUrl;
        return this;
    }

    public void StopServer() => server.StopAsync().Wait();

    public World()
    {
        Engine.Echo = false;
        Engine.DataPath = DataPath;
        Engine.InternetReachable = true;
        Engine.Reset();
    }

    /// <summary>Seeds Random (each start seeds it anew) for a test that needs a repeatable run.</summary>
    public World Seed(int seed)
    {
        UnityEngine.Random.InitState(seed);
        return this;
    }

    /// <summary>Starts the game at a scene, as the start does, and lets it run a second and a half.</summary>
    public World Start(string scene = "MainMenu")
    {
        Scenes.RegisterAll();
        // The free build's configuration names its own server: the stand-in's /free.
        if (serverUrl != null) BuildConfiguration.instance.serverURL = serverUrl + (BuildConfiguration.instance.buildType == Enums.BuildType.Free ? "/free" : "");
        Scenes.Start(scene);
        Engine.Run(1.5f);
        return this;
    }

    /// <summary>Types commands at the start; each must be taken.</summary>
    public World Do(params string[] commands)
    {
        foreach (var c in commands) Assert.Equal("ok", Program.Command(c));
        return this;
    }

    /// <summary>Quits and starts again on the same data, as a player reopening the game.</summary>
    public World Restart(string scene = "MainMenu")
    {
        Application.Quit();
        Engine.Reset();
        return Start(scene);
    }

    public static bool Shown(string path) => Build.Find(path) != null;
    public static string TextOf(string path) => Build.Find(path).GetComponent<UnityEngine.UI.Text>().text;

    public void Dispose()
    {
        server?.DisposeAsync().AsTask().Wait();
        Engine.Reset();
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }
}
