/*
 * Each of the four level hooks only logs one Unity console line naming Level59 and the event.
 */
using UnityEngine;

public class Level59 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level59 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level59 Started");
    }

    public void OnLevelFailed()
    {
        print("Level59 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level59 Completed");
    }
}
