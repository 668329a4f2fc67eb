/*
 * The start, fail and complete hooks each log one Unity console line naming Level61; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level61 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level61 Started");
    }

    public void OnLevelFailed()
    {
        print("Level61 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level61 Completed");
    }
}
