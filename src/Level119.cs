using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level119 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level119 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level119 Started");
    }

    public void OnLevelFailed()
    {
        print("Level119 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level119 Completed");
    }
}
