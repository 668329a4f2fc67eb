using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level127 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level127 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level127 Started");
    }

    public void OnLevelFailed()
    {
        print("Level127 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level127 Completed");
    }
}
