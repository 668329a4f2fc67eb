/*
 * Each of the four level hooks only logs one Unity console line naming Level97 and the event.
 */
using UnityEngine;

public class Level97 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level97 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level97 Started");
    }

    public void OnLevelFailed()
    {
        print("Level97 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level97 Completed");
    }
}
