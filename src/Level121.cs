using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level121 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level121 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level121 Started");
    }

    public void OnLevelFailed()
    {
        print("Level121 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level121 Completed");
    }
}
