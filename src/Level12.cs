using UnityEngine;

/// <summary>
/// Per-level hooks; this level logs start, fail and complete, while load does nothing.
/// </summary>
public class Level12 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level12 Started");
    }

    public void OnLevelFailed()
    {
        print("Level12 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level12 Completed");
    }
}
