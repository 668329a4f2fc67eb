/*
 * The start, fail and complete hooks each log one Unity console line naming Level15; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level15 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level15 Started");
    }

    public void OnLevelFailed()
    {
        print("Level15 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level15 Completed");
    }
}
