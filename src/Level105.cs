using UnityEngine;

/// <summary>
/// Per-level hooks; each of the four events writes one line to the Unity console.
/// </summary>
public class Level105 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level105 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level105 Started");
    }

    public void OnLevelFailed()
    {
        print("Level105 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level105 Completed");
    }
}
