/*
 * Each of the four level hooks only logs one Unity console line naming Level77 and the event.
 */
using UnityEngine;

public class Level77 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level77 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level77 Started");
    }

    public void OnLevelFailed()
    {
        print("Level77 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level77 Completed");
    }
}
