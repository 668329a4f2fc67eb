using UnityEngine;

/// <summary>
/// Per-level hooks; each of the four events writes one line to the Unity console.
/// </summary>
public class Level11 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level11 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level11 Started");
    }

    public void OnLevelFailed()
    {
        print("Level11 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level11 Completed");
    }
}
