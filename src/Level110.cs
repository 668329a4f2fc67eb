using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level110 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level110 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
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
