/*
 * The start, fail and complete hooks each log one Unity console line naming Level8; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level8 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level8 Started");
    }

    public void OnLevelFailed()
    {
        print("Level8 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level8 Completed");
    }
}
