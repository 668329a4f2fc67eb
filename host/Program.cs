// The start: plays the host's part for the game (scenes, frames at 30 per second, typed lines from stdin).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

public static class Program
{
    /// <summary>
    /// Runs until the typed line `quit` or the end of the input. Arguments: [scene] [--data folder]. The data folder
    /// (Application.persistentDataPath) is also taken from CRITTER_HOST_DATA; by default
    /// ~/.local/share/critter-host.
    /// </summary>
    public static void Main(string[] args)
    {
        string scene = "UI_Loading";
        string data = Environment.GetEnvironmentVariable("CRITTER_HOST_DATA");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length)
            {
                data = args[++i];
            }
            else
            {
                scene = args[i];
            }
        }
        if (string.IsNullOrEmpty(data))
        {
            data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "critter-host");
        }

        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.Add("quit");
        }) { IsBackground = true };

        Runner runner = new Runner(Console.Out, true);
        runner.Start(data, scene);
        reader.Start();
        while (!runner.QuitRequested)
        {
            if (lines.TryTake(out string line))
            {
                runner.Execute(line);
            }
            else
            {
                runner.Step(1);
            }
        }
        Environment.Exit(0);
    }
}
