/*
 * The start, fail and complete hooks each log one Unity console line naming Level14; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level14 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level14 Started");
    }

    public void OnLevelFailed()
    {
        print("Level14 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level14 Completed");
    }
}
