using UnityEngine;

/// <summary>
/// Per-level hooks; each of the four events writes one line to the Unity console.
/// </summary>
public class Level106 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level106 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level106 Started");
    }

    public void OnLevelFailed()
    {
        print("Level106 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level106 Completed");
    }
}
