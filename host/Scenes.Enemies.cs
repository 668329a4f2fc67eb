// The host's table, enemies and traps: the prefabs that they load by path.
public static partial class Scenes
{
    /// <summary>
    /// Nothing to name. Enemies and traps sit in the level scenes (not written); the one prefab they load by
    /// path, the fire pit's SmokePrefab (shown when the Magician walks through), carries no script, so the
    /// blank placeholder stands in for it. The ghost's StealthFootprints is named in Scenes.Pickups.cs.
    /// </summary>
    static partial void RegisterEnemies()
    {
    }
}
