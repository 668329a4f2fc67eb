using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The host's runner on a fresh data folder, stepped frames, its output kept.</summary>
public sealed class TestHost : IDisposable
{
    public readonly string DataPath;
    public readonly Runner Runner;
    readonly StringWriter output = new StringWriter();
    int mark;

    public TestHost(string scene, string dataPath = null)
    {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "critter-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Runner = new Runner(output);
        Runner.Start(DataPath, scene);
    }

    public string Log { get { return output.ToString(); } }

    public string Do(string line) { return Runner.Execute(line); }

    /// <summary>Runs real-time frames until text is logged after the end of the last text waited for.</summary>
    public string WaitFor(string text, float seconds = 15f)
    {
        if (!Log.Substring(mark).Contains(text))
        {
            Runner.WaitFor(text, seconds);
        }
        string seen = Log.Substring(mark);
        Assert.Contains(text, seen);
        mark += seen.IndexOf(text) + text.Length;
        return seen;
    }

    /// <summary>A prefab, as a field of a scene object points at one.</summary>
    public static UnityEngine.GameObject Prefab(string name, Func<UnityEngine.GameObject> build)
    {
        UnityEngine.EngineHost.RegisterPrefab("Tests/" + name, build);
        return UnityEngine.Resources.Load<UnityEngine.GameObject>("Tests/" + name);
    }

    /// <summary>Ends this run as the app's end would: the SDK is shut down and its session forgotten, so the next run starts as a new process.</summary>
    public void Dispose()
    {
        Norvelia.Manager.Shutdown();
        Norvelia.Core.Client.Modules.Manager.activeSession = null;
        Runner.Execute("quit");
    }
}
