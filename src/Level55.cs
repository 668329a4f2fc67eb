/*
 * Each of the four level hooks only logs one Unity console line naming Level55 and the event.
 */
using UnityEngine;

public class Level55 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level55 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level55 Started");
    }

    public void OnLevelFailed()
    {
        print("Level55 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level55 Completed");
    }
}
