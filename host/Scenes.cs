// The host's table: what each scene and each prefab loaded by path holds (only the scripts and the objects their fields reach).
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        // The SDK's example scenes.
        EngineHost.RegisterScene("Initializer", () => new GameObject("Initializer").AddComponent<Initializer>());
        EngineHost.RegisterScene("JsonClientTest", () => new GameObject("JsonClientTest").AddComponent<JsonClientTest>());

        // Level{N}: a root with the LevelN script.
        foreach (Type level in typeof(Initializer).Assembly.GetTypes().Where(t => Regex.IsMatch(t.Name, @"^Level\d+$") && typeof(MonoBehaviour).IsAssignableFrom(t)))
        {
            EngineHost.RegisterScene(level.Name, () => new GameObject(level.Name).AddComponent(level));
        }

        // The game's UI scenes (UI_Loading, UI_Main, ...) and the prefabs that the code loads by
        // path (UI\HUD, UI\Modal_*, Prefabs/Player, ...) go here.
    }
}
