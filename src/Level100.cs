/*
 * Each of the four level hooks only logs one Unity console line naming Level100 and the event.
 */
using UnityEngine;

public class Level100 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level100 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level100 Started");
    }

    public void OnLevelFailed()
    {
        print("Level100 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level100 Completed");
    }
}
