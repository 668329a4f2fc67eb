/*
 * The start, fail and complete hooks each log one Unity console line naming Level64; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level64 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level64 Started");
    }

    public void OnLevelFailed()
    {
        print("Level64 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level64 Completed");
    }
}
