/*
 * Each of the four level hooks only logs one Unity console line naming Level78 and the event.
 */
using UnityEngine;

public class Level78 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level78 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level78 Started");
    }

    public void OnLevelFailed()
    {
        print("Level78 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level78 Completed");
    }
}
