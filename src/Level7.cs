/*
 * The start, fail and complete hooks each log one Unity console line naming Level7; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level7 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level7 Started");
    }

    public void OnLevelFailed()
    {
        print("Level7 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level7 Completed");
    }
}
