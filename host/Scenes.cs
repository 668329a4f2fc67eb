// The host's table: what each scene and each prefab loaded by path holds (only the scripts and the objects their fields reach).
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
