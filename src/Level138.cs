using UnityEngine;

/// <summary>
/// The hooks print generic messages without a level number, so the log cannot tell this level
/// apart.
/// </summary>
public class Level138 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level Loaded");
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Level Started");
    }

    public void OnLevelFailed()
    {
        print("Level Failed");
    }

    public void OnLevelComplete()
    {
        print("Level Completed");
    }
}
