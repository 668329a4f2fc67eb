/*
 * The start, fail and complete hooks each log one Unity console line naming Level70; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level70 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level70 Started");
    }

    public void OnLevelFailed()
    {
        print("Level70 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level70 Completed");
    }
}
