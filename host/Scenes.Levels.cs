// The host's table, levels: Level{N} and the prefabs that a level loads.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterLevels()
    {
        // Level{N}: a root with the LevelN script.
        foreach (Type level in typeof(Initializer).Assembly.GetTypes().Where(t => Regex.IsMatch(t.Name, @"^Level\d+$") && typeof(MonoBehaviour).IsAssignableFrom(t)))
        {
            EngineHost.RegisterScene(level.Name, () => new GameObject(level.Name).AddComponent(level));
        }
    }
}
