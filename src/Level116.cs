using UnityEngine;

/// <summary>
/// Per-level hooks; each of the four events writes one line to the Unity console.
/// </summary>
public class Level116 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level116 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level116 Started");
    }

    public void OnLevelFailed()
    {
        print("Level116 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level116 Completed");
    }
}
