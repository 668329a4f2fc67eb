/*
 * The start, fail and complete hooks each log one Unity console line naming Level68; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level68 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level68 Started");
    }

    public void OnLevelFailed()
    {
        print("Level68 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level68 Completed");
    }
}
