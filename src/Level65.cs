/*
 * The start, fail and complete hooks each log one Unity console line naming Level65; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level65 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level65 Started");
    }

    public void OnLevelFailed()
    {
        print("Level65 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level65 Completed");
    }
}
