using UnityEngine;

/// <summary>
/// Per-level hooks; each of the four events writes one line to the Unity console.
/// </summary>
public class Level115 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level115 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level115 Started");
    }

    public void OnLevelFailed()
    {
        print("Level115 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level115 Completed");
    }

}
