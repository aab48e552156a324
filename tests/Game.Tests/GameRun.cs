// Runs the game the way the player program does: from SceneStart, in a fresh data folder, with
// input lines; the engine stand-in is static, so tests that start the game run one at a time.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : IDisposable
{
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public readonly List<string> Log = new List<string>();
    /// <summary>The content packs shipped in the repo (002_AssetBundles/content), the depot every run starts with.</summary>
    public static readonly string ContentDir = Path.GetFullPath(Path.Combine(SourceDir(), "..", "..", "002_AssetBundles", "content"));

    /// <summary>The game's streaming assets shipped in the repo (client texts), set before any test reads them.</summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void SetStreamingAssets() => Environment.SetEnvironmentVariable("GAME_CONTENT_DIR",
        Path.GetFullPath(Path.Combine(SourceDir(), "..", "..", "002_AssetBundles", "StreamingAssets")));

    static string SourceDir([System.Runtime.CompilerServices.CallerFilePath] string file = "") => Path.GetDirectoryName(file);

    public GameRun()
    {
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Environment.SetEnvironmentVariable("GAME_CONTENT_URL", new Uri(ContentDir).AbsoluteUri + "/");
        EngineHost.Reset();
        EngineHost.Log = line => { lock (Log) Log.Add(line); };
        // a new process of the game: no account, event listeners, store handlers or quit flag of an earlier run
        SyncTests.NewProcess();
        UnityEngine.Purchasing.UnityIAPServices.Reset();
    }

    static int Run(IEnumerable<string> lines) => Player.Run(lines);

    public int Play(params string[] lines) => Run(lines);

    /// <summary>Plays lines made as they are read, so engine calls can run between them.</summary>
    public int Play(IEnumerable<string> lines) => Run(lines);

    /// <summary>Starts again on the same data folder, as a user opening the game a second time.</summary>
    public int Restart(params string[] lines) => Restart((IEnumerable<string>)lines);

    /// <summary>A second start whose lines are made as they are read.</summary>
    public int Restart(IEnumerable<string> lines)
    {
        EngineHost.Reset();
        EngineHost.Log = line => { lock (Log) Log.Add(line); };
        return Run(lines);
    }

    public int IndexOf(string text, int from = 0) => Log.FindIndex(from, l => l.Contains(text));

    public void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
