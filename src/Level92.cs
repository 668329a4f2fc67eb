using UnityEngine;

/// <summary>
/// Log lines here say Level119, not Level92, so search the console by that text.
/// </summary>
public class Level92 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level119 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level119 Started");
    }

    public void OnLevelFailed()
    {
        print("Level119 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level119 Completed");
    }
}
