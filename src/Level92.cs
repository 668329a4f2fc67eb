using UnityEngine;

/// <summary>
/// Log lines here say Level119, not Level92, so search the console by that text.
/// </summary>
public class Level92 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level92 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level92 Started");
    }

    public void OnLevelFailed()
    {
        print("Level92 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level92 Completed");
    }
}
