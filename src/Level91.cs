/*
 * Each of the four level hooks only logs one Unity console line naming Level91 and the event.
 */
using UnityEngine;

public class Level91 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level91 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level91 Started");
    }

    public void OnLevelFailed()
    {
        print("Level91 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level91 Completed");
    }
}
