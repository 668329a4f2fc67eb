/*
 * Each of the four level hooks only logs one Unity console line naming Level81 and the event.
 */
using UnityEngine;

public class Level81 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level81 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level81 Started");
    }

    public void OnLevelFailed()
    {
        print("Level81 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level81 Completed");
    }
}
