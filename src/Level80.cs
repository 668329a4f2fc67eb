/*
 * Each of the four level hooks only logs one Unity console line naming Level80 and the event.
 */
using UnityEngine;

public class Level80 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level80 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level80 Started");
    }

    public void OnLevelFailed()
    {
        print("Level80 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level80 Completed");
    }
}
