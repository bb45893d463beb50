using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// Starts the program as the README says (the host, in a process of its own, so that every run starts fresh),
/// types the given lines and returns what it printed. Each run has its own data folder.
/// </summary>
public sealed class HostRun
{
    public string DataPath { get; } = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();

    // The program started: the host, or the game-scene tests' runner (tests/GameRunner).
    public string Program { get; set; } = "Host.dll";

    public HostRun()
    {
        Directory.CreateDirectory(DataPath);
        Settings["UNITY_PERSISTENT_DATA_PATH"] = DataPath;
        Settings["GAME_SERVER_URL"] = "http://127.0.0.1:" + FreePort();
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // The first value the query gives on the run's database; $p0, $p1, ... stand for the values.
    public object Query(string sql, params object[] values)
    {
        using (var connection = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + Path.Combine(DataPath, "Database.db") + ";Pooling=False"))
        {
            connection.Open();
            using (Microsoft.Data.Sqlite.SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("$p" + i, values[i]);
                return command.ExecuteScalar();
            }
        }
    }

    public string Run(params string[] lines)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, Program))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = AppContext.BaseDirectory
        };
        foreach (var setting in Settings)
            start.Environment[setting.Key] = setting.Value;
        using (Process process = Process.Start(start))
        {
            var errors = process.StandardError.ReadToEndAsync();
            foreach (string line in lines)
                process.StandardInput.WriteLine(line);
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            if (!process.WaitForExit(60000))
                process.Kill();
            return output + errors.Result;
        }
    }
}

/// <summary>
/// Tests whose runs talk to the game's server stand-in, started in the test process on a free port for each test.
/// </summary>
public abstract class OnlineTests : IDisposable
{
    private readonly int _port = HostRun.FreePort();

    protected OnlineTests()
    {
        GameServer.ServerStandIn.Start(_port);
    }

    public void Dispose()
    {
        GameServer.ServerStandIn.Stop();
    }

    // The run's output, which must hold no exception.
    protected static string Play(HostRun run, params string[] lines)
    {
        string output = run.Run(lines);
        Xunit.Assert.False(output.Contains("exception:"), output);
        return output;
    }

    // A run of the program (a new one, with its own data folder, unless one is given) that uses the server stand-in.
    protected HostRun Online(HostRun run = null)
    {
        run = run ?? new HostRun();
        run.Settings["GAME_SERVER_URL"] = "http://127.0.0.1:" + _port;
        return run;
    }
}
