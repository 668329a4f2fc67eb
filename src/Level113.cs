using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level113 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level112 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level112 Started");
    }

    public void OnLevelFailed()
    {
        print("Level112 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level112 Completed");
    }
}
