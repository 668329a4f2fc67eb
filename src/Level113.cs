using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level113 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level113 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level113 Started");
    }

    public void OnLevelFailed()
    {
        print("Level113 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level113 Completed");
    }
}
