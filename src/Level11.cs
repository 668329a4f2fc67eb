using UnityEngine;

/// <summary>
/// Load does nothing; the other hooks only print, so this level has no behaviour of its own.
/// </summary>
public class Level11 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level11 Started");
    }

    public void OnLevelFailed()
    {
        print("Level11 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level11 Completed");

    }
}
