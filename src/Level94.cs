/*
 * Each of the four level hooks only logs one Unity console line naming Level94 and the event.
 */
using UnityEngine;

public class Level94 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level94 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level94 Started");
    }

    public void OnLevelFailed()
    {
        print("Level94 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level94 Completed");
    }
}
