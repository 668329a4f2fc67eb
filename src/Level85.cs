/*
 * Each of the four level hooks only logs one Unity console line naming Level85 and the event.
 */
using UnityEngine;

public class Level85 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level85 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level85 Started");
    }

    public void OnLevelFailed()
    {
        print("Level85 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level85 Completed");
    }
}
