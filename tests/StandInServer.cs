using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// The stand-in server (stubs/Servers), started once a test run as a child process on a free loopback port, with
/// a copy of its sample data; the parts' settings point at it, and what it prints is kept.
/// </summary>
public sealed class StandInServer
{
    public static StandInServer Instance => instance.Value;
    static readonly Lazy<StandInServer> instance = new Lazy<StandInServer>(() => new StandInServer());

    public readonly string Url, Data;
    readonly List<string> lines = new List<string>();

    StandInServer()
    {
        var dir = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
        var configuration = dir[Array.LastIndexOf(dir, "bin") + 1];
        var root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "BackEnd.slnx"))) root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        var servers = Path.Combine(root, "stubs", "Servers");

        Data = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Data);
        foreach (var file in Directory.GetFiles(Path.Combine(servers, "data")))
            File.Copy(file, Path.Combine(Data, Path.GetFileName(file)));

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();

        var process = new Process
        {
            //Ends with this process, however that ends.
            StartInfo = new ProcessStartInfo("sh", $"-c \"dotnet '{Path.Combine(servers, "bin", configuration, "net10.0", "Servers.dll")}' --urls {Url} --data '{Data}' --photos '{Path.Combine(Data, "photos")}' & " +
                $"while kill -0 {Process.GetCurrentProcess().Id} 2>/dev/null; do sleep 1; done; kill $!\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            }
        };
        process.OutputDataReceived += (sender, e) => { lock (lines) if (e.Data != null) lines.Add(e.Data); };
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        if (WaitFor("Now listening on") == null) throw new InvalidOperationException("The stand-in server did not start.");

        Environment.SetEnvironmentVariable("BINANCE_API_URL", Url);
        Environment.SetEnvironmentVariable("TELEGRAM_API_URL", Url);
    }

    /// <summary>The first line printed that contains the text, waiting for it at most the given seconds; null when none.</summary>
    public string WaitFor(string text, int seconds = 20)
    {
        string found = null;
        Eventually(() => { lock (lines) return (found = lines.FirstOrDefault(line => line.Contains(text))) != null; }, seconds);
        return found;
    }

    /// <summary>Whether the condition comes true within the given seconds.</summary>
    public static bool Eventually(Func<bool> condition, int seconds = 20)
    {
        for (var end = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < end; Thread.Sleep(100))
            if (condition()) return true;
        return false;
    }
}
