/*
 * The start, fail and complete hooks each log one Unity console line naming Level71; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level71 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level71 Started");
    }

    public void OnLevelFailed()
    {
        print("Level71 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level71 Completed");
    }
}
