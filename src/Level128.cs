using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level128 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level128 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level128 Started");
    }

    public void OnLevelFailed()
    {
        print("Level128 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level128 Completed");
    }
}
