/*
 * Each of the four level hooks only logs one Unity console line naming Level87 and the event.
 */
using UnityEngine;

public class Level87 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level87 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level87 Started");
    }

    public void OnLevelFailed()
    {
        print("Level87 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level87 Completed");
    }
}
