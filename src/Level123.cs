using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level123 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level123 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level123 Started");
    }

    public void OnLevelFailed()
    {
        print("Level123 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level123 Completed");
    }
}
