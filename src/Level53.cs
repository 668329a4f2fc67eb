/*
 * The start, fail and complete hooks each log one Unity console line naming Level53; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level53 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level53 Started");
    }

    public void OnLevelFailed()
    {
        print("Level53 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level53 Completed");
    }
}
