// The host's table, pickups: the prefabs that pickups, power-ups, doors, switches, friendly critters and butterflies load by path.
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterPickups()
    {
        // The puff of a pickup, a power-up or a caught butterfly; it goes away by itself.
        EngineHost.RegisterPrefab("Prefabs/Poof", () => new GameObject("Poof").AddComponent<DestroyAfterDelay>().gameObject);

        // The ghost's trail: StealthFootprints lays its Footprint prefab, each print goes away by itself.
        EngineHost.RegisterPrefab("Prefabs/StealthFootprints", () =>
        {
            StealthFootprints prints = new GameObject("StealthFootprints").AddComponent<StealthFootprints>();
            prints.Footprint = new GameObject("StealthFootprint").AddComponent<StealthFootprint>().gameObject;
            return prints.gameObject;
        });
    }
}
