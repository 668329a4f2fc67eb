/*
 * Each of the four level hooks only logs one Unity console line naming Level90 and the event.
 */
using UnityEngine;

public class Level90 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level90 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level90 Started");
    }

    public void OnLevelFailed()
    {
        print("Level90 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level90 Completed");
    }
}
