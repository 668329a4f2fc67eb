/*
 * Each of the four level hooks only logs one Unity console line naming Level98 and the event.
 */
using UnityEngine;

public class Level98 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level98 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level98 Started");
    }

    public void OnLevelFailed()
    {
        print("Level98 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level98 Completed");
    }
}
