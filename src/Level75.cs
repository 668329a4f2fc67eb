/*
 * Each of the four level hooks only logs one Unity console line naming Level75 and the event.
 */
using UnityEngine;

public class Level75 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level75 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level75 Started");
    }

    public void OnLevelFailed()
    {
        print("Level75 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level75 Completed");
    }
}
