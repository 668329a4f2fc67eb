/*
 * Each of the four level hooks only logs one Unity console line naming Level73 and the event.
 */
using UnityEngine;

public class Level73 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level73 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level73 Started");
    }

    public void OnLevelFailed()
    {
        print("Level73 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level73 Completed");
    }
}
