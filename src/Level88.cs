/*
 * Each of the four level hooks only logs one Unity console line naming Level88 and the event.
 */
using UnityEngine;

public class Level88 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level88 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level88 Started");
    }

    public void OnLevelFailed()
    {
        print("Level88 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level88 Completed");
    }
}
