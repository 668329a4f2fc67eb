using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level109 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level109 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level109 Started");
    }

    public void OnLevelFailed()
    {
        print("Level109 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level109 Completed");
    }
}
