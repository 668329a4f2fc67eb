using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level136 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level136 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level136 Started");
    }

    public void OnLevelFailed()
    {
        print("Level136 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level136 Completed");
    }
}
