/*
 * Each of the four level hooks only logs one Unity console line naming Level92 and the event.
 */
using UnityEngine;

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
