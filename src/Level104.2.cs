using UnityEngine;

/// <summary>
/// Per-level hooks; each of the four events writes one line to the Unity console.
/// </summary>
public class Level104 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level104 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level104 Started");
    }

    public void OnLevelFailed()
    {
        print("Level104 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level104 Completed");
    }
}
