/*
 * The start, fail and complete hooks each log one Unity console line naming Level1; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level1 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level1 Started");
    }

    public void OnLevelFailed()
    {
        print("Level1 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level1 Completed");
    }
}
