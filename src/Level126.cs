using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level126 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level126 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level126 Started");
    }

    public void OnLevelFailed()
    {
        print("Level126 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level126 Completed");
    }
}
