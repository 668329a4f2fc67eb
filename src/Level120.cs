using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level120 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level120 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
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
