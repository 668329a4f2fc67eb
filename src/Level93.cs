/*
 * Each of the four level hooks only logs one Unity console line naming Level93 and the event.
 */
using UnityEngine;

public class Level93 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level93 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level93 Started");
    }

    public void OnLevelFailed()
    {
        print("Level93 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level93 Completed");
    }
}
