using UnityEngine;

/// <summary>
/// The hooks only print console messages, each under the class's own name, Level99.
/// </summary>
public class Level99 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level99 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level99 Started");
    }

    public void OnLevelFailed()
    {
        print("Level99 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level99 Completed");
    }
}
