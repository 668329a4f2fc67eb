/*
 * Each of the four level hooks only logs one Unity console line naming Level17 and the event.
 */
using UnityEngine;

public class Level17 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level17 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level17 Started");
    }

    public void OnLevelFailed()
    {
        print("Level17 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level17 Completed");
    }
}
