/*
 * The start, fail and complete hooks each log one Unity console line naming Level6; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level6 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level6 Started");
    }

    public void OnLevelFailed()
    {
        print("Level6 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level6 Completed");
    }
}
