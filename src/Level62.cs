/*
 * The start, fail and complete hooks each log one Unity console line naming Level62; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level62 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level62 Started");
    }

    public void OnLevelFailed()
    {
        print("Level62 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level62 Completed");
    }
}
