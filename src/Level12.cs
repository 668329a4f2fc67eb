using UnityEngine;

/// <summary>
/// Every level hook here is empty; the class exists only so the level has receivers for them.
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
    }

    public void OnLevelFailed()
    {
    }

    public void OnLevelComplete()
    {
    }
}
