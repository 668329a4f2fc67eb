/*
 * Each of the four level hooks only logs one Unity console line naming Level95 and the event.
 */
using UnityEngine;

public class Level95 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level95 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level95 Started");
    }

    public void OnLevelFailed()
    {
        print("Level95 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level95 Completed");
    }
}
