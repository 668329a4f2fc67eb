/*
 * Each of the four level hooks only logs one Unity console line naming Level74 and the event.
 */
using UnityEngine;

public class Level74 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level74 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level74 Started");
    }

    public void OnLevelFailed()
    {
        print("Level74 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level74 Completed");
    }
}
