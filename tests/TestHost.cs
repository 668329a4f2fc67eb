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

    public TestHost(string scene, string dataPath = null)
    {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "critter-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Runner = new Runner(output);
        Runner.Start(DataPath, scene);
    }

    public string Log { get { return output.ToString(); } }

    public string Do(string line) { return Runner.Execute(line); }

    public string WaitFor(string text, float seconds = 15f)
    {
        string seen = Runner.WaitFor(text, seconds);
        Assert.Contains(text, seen);
        return seen;
    }

    public void Dispose()
    {
        Runner.Execute("quit");
    }
}
