using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level130 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level130 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level130 Started");
    }

    public void OnLevelFailed()
    {
        print("Level130 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level130 Completed");
    }
}
