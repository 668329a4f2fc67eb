/*
 * The start, fail and complete hooks each log one Unity console line naming Level9; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level9 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level9 Started");
    }

    public void OnLevelFailed()
    {
        print("Level9 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level9 Completed");
    }
}
