/*
 * Each of the four level hooks only logs one Unity console line naming Level54 and the event.
 */
using UnityEngine;

public class Level54 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level54 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level54 Started");
    }

    public void OnLevelFailed()
    {
        print("Level54 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level54 Completed");
    }
}
