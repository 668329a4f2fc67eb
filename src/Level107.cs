using UnityEngine;

/// <summary>
/// Per-level hooks; each of the four events writes one line to the Unity console.
/// </summary>
public class Level107 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level107 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level107 Started");
    }

    public void OnLevelFailed()
    {
        print("Level107 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level107 Completed");
    }
}
