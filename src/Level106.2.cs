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
