using UnityEngine;

/// <summary>
/// Per-level hooks; this level logs start, fail and complete, while load does nothing.
/// </summary>
public class Level13 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level13 Started");
    }

    public void OnLevelFailed()
    {
        print("Level13 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level13 Completed");
    }
}
