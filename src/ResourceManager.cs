/*
 * Loads audio clips, prefabs and materials from Unity's Resources folders and caches them in one
 * dictionary per type, keyed by the name passed in. Each Get method loads on a cache miss, then
 * logs an error and returns null if the asset still is not there. Failed loads are not cached, so
 * a missing asset is looked up again on every call.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ResourceManager
{
    private static Dictionary<string, AudioClip> AudioClips = new Dictionary<string, AudioClip>();
    private static Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
    private static Dictionary<string, Material> Materials = new Dictionary<string, Material>();

    public static AudioClip GetAudioClip(string name)
    {
        if (!AudioClips.ContainsKey(name)) { LoadAudioClip(name); }

        if (!AudioClips.ContainsKey(name))
        {
            Debug.LogErrorFormat("Failed to load AudioClip [{0}]", name);
            return null;
        }

        return AudioClips[name];
    }

    /// <summary>
    /// Looks under Sounds/, so a name of "jump" loads Resources/Sounds/jump. Dictionary.Add throws
    /// on a name already cached, so a direct call expects a name not yet loaded; the Get methods
    /// check first, and the prefab and material loaders follow the same rule.
    /// </summary>
    public static void LoadAudioClip(string name)
    {
        var clip = Resources.Load<AudioClip>(string.Format("Sounds/{0}", name));
        if (clip == null) { return; }

        AudioClips.Add(name, clip);
    }


    public static GameObject GetPrefab(string name)
    {
        if (!Prefabs.ContainsKey(name)) { LoadPrefab(name); }

        if (!Prefabs.ContainsKey(name))
        {
            Debug.LogErrorFormat("Failed to load Prefab [{0}]", name);
            return null;
        }

        return Prefabs[name];
    }

    public static void LoadPrefab(string name)
    {
        var prefab = Resources.Load<GameObject>(string.Format("Prefabs/{0}", name));
        if (prefab == null) { return; }

        Prefabs.Add(name, prefab);
    }


    public static Material GetMaterial(string name)
    {
        if (!Materials.ContainsKey(name)) { LoadMaterial(name); }

        if (!Materials.ContainsKey(name))
        {
            Debug.LogErrorFormat("Failed to load Material [{0}]", name);
            return null;
        }

        return Materials[name];
    }

    public static void LoadMaterial(string name)
    {
        var material = Resources.Load<Material>(string.Format("Materials/{0}", name));
        if (material == null) { return; }

        Materials.Add(name, material);
    }
}
