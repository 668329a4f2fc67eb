/*
 * Each of the four level hooks only logs one Unity console line naming Level89 and the event.
 */
using UnityEngine;

public class Level89 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level89 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level89 Started");
    }

    public void OnLevelFailed()
    {
        print("Level89 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level89 Completed");
    }
}
