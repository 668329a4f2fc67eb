using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level118 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level118 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level118 Started");
    }

    public void OnLevelFailed()
    {
        print("Level118 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level118 Completed");
    }
}
