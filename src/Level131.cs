using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level131 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level131 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level131 Started");
    }

    public void OnLevelFailed()
    {
        print("Level131 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level131 Completed");
    }
}
