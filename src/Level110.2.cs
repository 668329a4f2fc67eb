using UnityEngine;

/// <summary>
/// Per-level hooks; each of the four events writes one line to the Unity console.
/// </summary>
public class Level110 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level110 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level110 Started");
    }

    public void OnLevelFailed()
    {
        print("Level110 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level110 Completed");
    }
}
