/*
 * Runs the player as a user would: its own process, a fresh data folder, the commands on standard input,
 * against the stand-in server started here on a free loopback port. Job tests assert on what it prints.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

public sealed class ServerFixture : IDisposable
{
    public readonly Server Server = Server.Start(FreePort(), Path.Combine(AppContext.BaseDirectory, "data"));

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint) listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose() => Server.Dispose();
}

[CollectionDefinition("server")]
public sealed class ServerCollection : ICollectionFixture<ServerFixture> { }

public sealed class PlayerRun
{
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
    readonly string _server;

    /// <param name="serverUrl">both servers' address; null for a server that is down</param>
    public PlayerRun(string serverUrl) => _server = serverUrl ?? "http://127.0.0.1:" + ServerFixture.FreePort() + "/";

    /// <summary>Starts the player on this run's data folder, plays the commands, quits; returns what it printed.</summary>
    public string Play(params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--data", DataDir,
                     "--apps-server", _server, "--game-server", _server })
            start.ArgumentList.Add(arg);
        using var process = Process.Start(start);
        process.ErrorDataReceived += (s, e) => { };
        process.BeginErrorReadLine();
        var output = process.StandardOutput.ReadToEndAsync();
        foreach (var command in commands)
            process.StandardInput.WriteLine(command);
        process.StandardInput.WriteLine("quit");
        process.StandardInput.Close();
        Assert.True(process.WaitForExit(120000), "player did not quit");
        return output.Result;
    }
}
