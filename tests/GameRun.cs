using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// One start of the game (or of another scene) as a new start of the app: the host's runner (TestHost) in an AppDomain of its own,
/// since the game keeps its state in statics (ServerManager, Player, the SDK). Eval runs a lambda without
/// captures inside it.
/// </summary>
public sealed class GameRun : IDisposable
{
    readonly AppDomain domain;
    readonly Remote remote;
    public readonly string DataPath;

    public GameRun(string dataPath = null, string scene = "UI_Loading")
    {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "critter-test-" + Guid.NewGuid().ToString("N"));
        string tests = new Uri(typeof(Remote).Assembly.CodeBase).LocalPath;
        domain = AppDomain.CreateDomain("run", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(tests), ConfigurationFile = tests + ".config" });
        remote = (Remote)domain.CreateInstanceAndUnwrap(typeof(Remote).Assembly.FullName, typeof(Remote).FullName);
        remote.Start(DataPath, scene);
    }

    /// <summary>A run that went through the loading screen to UI_Main.</summary>
    public static GameRun ToMain(string dataPath = null)
    {
        var run = new GameRun(dataPath);
        run.Start();
        Assert.True(run.Scene == "UI_Main", run.Log);
        return run;
    }

    /// <summary>The loading screen's work: the SDK's 3 s address check stepped at once, the answers awaited, the bar's end.</summary>
    public string Start()
    {
        Do("wait 4");
        return WaitFor("Beginning Analytics Session") + Do("wait 6");
    }

    public string Log { get { return remote.Log; } }
    public string Scene { get { return remote.Eval(() => EngineHost.ActiveScene); } }
    public string Eval(Func<string> f) { return remote.Eval(f); }
    public void Load(string scene) { remote.Load(scene); }

    /// <summary>Typed lines, one after another; what they wrote.</summary>
    public string Do(params string[] lines) { return string.Concat(Array.ConvertAll(lines, remote.Do)); }

    /// <summary>Frames in real time, for answers from the network.</summary>
    public void Sleep(float seconds) { remote.Sleep(seconds); }

    public string WaitFor(string text)
    {
        string seen = remote.WaitFor(text);
        Assert.Contains(text, seen);
        return seen;
    }

    public void Dispose()
    {
        remote.Quit();
        AppDomain.Unload(domain);
    }

    /// <summary>The part of a GameRun inside its AppDomain.</summary>
    public sealed class Remote : MarshalByRefObject
    {
        TestHost host;

        public void Start(string dataPath, string scene) { host = new TestHost(scene, dataPath); }
        public string Do(string line) { return host.Do(line); }
        public string WaitFor(string text) { try { return host.WaitFor(text, 20f); } catch (Exception) { return host.Log; } }
        public string Log { get { return host.Log; } }
        public string Eval(Func<string> f) { return f(); }
        public void Load(string scene) { SceneManager.LoadScene(scene); host.Do("wait 0.1"); }
        public void Sleep(float seconds) { host.Runner.WaitFor("\0", seconds); }
        public void Quit() { host.Dispose(); }
    }
}
