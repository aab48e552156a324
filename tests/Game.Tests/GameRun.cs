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

    public GameRun()
    {
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        EngineHost.Reset();
        EngineHost.Log = line => { lock (Log) Log.Add(line); };
    }

    public int Play(params string[] lines) => Player.Run(lines);

    /// <summary>Starts again on the same data folder, as a user opening the game a second time.</summary>
    public int Restart(params string[] lines)
    {
        EngineHost.Reset();
        EngineHost.Log = line => { lock (Log) Log.Add(line); };
        return Player.Run(lines);
    }

    public int IndexOf(string text, int from = 0) => Log.FindIndex(from, l => l.Contains(text));

    public void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
