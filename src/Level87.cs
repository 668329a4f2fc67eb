using UnityEngine;

/// <summary>
/// Log lines here say Level118, not Level87, so search the console by that text.
/// </summary>
public class Level87 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level87 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level87 Started");
    }

    public void OnLevelFailed()
    {
        print("Level87 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level87 Completed");
    }
}
