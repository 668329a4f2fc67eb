using UnityEngine;

/// <summary>
/// Per-level hooks; each of the four events writes one line to the Unity console.
/// </summary>
public class Level120 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level120 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level120 Started");
    }

    public void OnLevelFailed()
    {
        print("Level120 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level120 Completed");
    }

}
