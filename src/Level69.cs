/*
 * The start, fail and complete hooks each log one Unity console line naming Level69; the load hook
 * does nothing.
 */
using UnityEngine;

public class Level69 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        print("Level69 Started");
    }

    public void OnLevelFailed()
    {
        print("Level69 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level69 Completed");
    }
}
