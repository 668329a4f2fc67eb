/*
 * The start, fail and complete hooks each log one Unity console line naming Level66; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level66 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level66 Started");
    }

    public void OnLevelFailed()
    {
        print("Level66 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level66 Completed");
    }
}
