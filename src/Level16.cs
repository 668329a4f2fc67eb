/*
 * Each of the four level hooks only logs one Unity console line naming Level16 and the event.
 */
using UnityEngine;

public class Level16 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level16 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level16 Started");
    }

    public void OnLevelFailed()
    {
        print("Level16 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level16 Completed");
    }
}
