/*
 * Each of the four level hooks only logs one Unity console line naming Level102 and the event.
 */
using UnityEngine;

public class Level102 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level102 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level102 Started");
    }

    public void OnLevelFailed()
    {
        print("Level102 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level102 Completed");
    }
}
