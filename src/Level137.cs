using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level137 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level137 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level137 Started");
    }

    public void OnLevelFailed()
    {
        print("Level137 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level137 Completed");
    }
}
