/*
 * Each of the four level hooks only logs one Unity console line naming Level79 and the event.
 */
using UnityEngine;

public class Level79 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level79 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level79 Started");
    }

    public void OnLevelFailed()
    {
        print("Level79 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level79 Completed");
    }
}
