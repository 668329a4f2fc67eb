// The host's table: what each scene and each prefab loaded by path holds (only the scripts and the objects their fields reach).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    public static void Register()
    {
        // The SDK's example scenes.
        EngineHost.RegisterScene("Initializer", () => new GameObject("Initializer").AddComponent<Initializer>());
        EngineHost.RegisterScene("JsonClientTest", () => new GameObject("JsonClientTest").AddComponent<JsonClientTest>());

        RegisterStart();
        RegisterMenus();
        RegisterLevels();
        RegisterPickups();
        RegisterEnemies();
    }

    /// <summary>A new object named name under parent (none: a root).</summary>
    static GameObject Child(Component parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent != null ? parent.transform : null, false);
        return go;
    }

    /// <summary>A new object named name under parent (none: a root), carrying T.</summary>
    static T Put<T>(Component parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    /// <summary>A LocalizedText with its lists empty, as a scene loads them.</summary>
    static LocalizedText Localized(Component parent, string name)
    {
        LocalizedText label = Put<LocalizedText>(parent, name);
        label.FormatOverrides = new List<LocalizedText.FormatOverride>();
        label.SizeOverrides = new List<LocalizedText.FontSizeOverride>();
        return label;
    }

    /// <summary>UI_Loading, UI_Main and the modals of the start (Scenes.Start.cs).</summary>
    static partial void RegisterStart();

    /// <summary>The other UI_* menu scenes and their modals (Scenes.Menus.cs).</summary>
    static partial void RegisterMenus();

    /// <summary>Level{N} and the prefabs a level loads (Scenes.Levels.cs).</summary>
    static partial void RegisterLevels();

    /// <summary>The prefabs of pickups, power-ups, doors, switches, friendly critters and butterflies (Scenes.Pickups.cs).</summary>
    static partial void RegisterPickups();

    /// <summary>The prefabs of enemies and traps (Scenes.Enemies.cs).</summary>
    static partial void RegisterEnemies();
}
