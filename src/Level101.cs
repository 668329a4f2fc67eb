/*
 * Each of the four level hooks only logs one Unity console line naming Level101 and the event.
 */
using UnityEngine;

public class Level101 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level101 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level101 Started");
    }

    public void OnLevelFailed()
    {
        print("Level101 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level101 Completed");
    }
}
