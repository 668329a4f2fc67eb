using UnityEngine;

/// <summary>
/// The hooks only print console messages, so removing any of them changes nothing but the log
/// output.
/// </summary>
public class Level129 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level129 Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level129 Started");
    }

    public void OnLevelFailed()
    {
        print("Level129 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level129 Completed");
    }
}
