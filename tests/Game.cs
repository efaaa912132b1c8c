// Starts the example's scenes on the engine stand-in for one test and drives them with the
// console commands a user types; the engine is global, so tests run one at a time.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly StringWriter log = new StringWriter();

    protected GameTest()
    {
        string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
        Engine.Reset();
        Engine.output = log;
        Scenes.Register();
        Engine.Start();
    }

    public void Dispose() { Engine.Reset(); }

    /// <summary>Runs console commands and returns what they printed.</summary>
    protected string Run(params string[] commands)
    {
        int start = log.GetStringBuilder().Length;
        foreach (string c in commands) Engine.Command(c);
        return log.ToString().Substring(start);
    }

    protected static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
}
