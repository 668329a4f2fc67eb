using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level132 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level132 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level132 Started");
    }

    public void OnLevelFailed()
    {
        print("Level132 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level132 Completed");
    }
}
