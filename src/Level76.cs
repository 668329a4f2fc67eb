/*
 * Each of the four level hooks only logs one Unity console line naming Level76 and the event.
 */
using UnityEngine;

public class Level76 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level76 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level76 Started");
    }

    public void OnLevelFailed()
    {
        print("Level76 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level76 Completed");
    }
}
