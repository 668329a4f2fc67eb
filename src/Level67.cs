/*
 * The start hook sets CritterEscape.SleepDistance to 6000; the load, fail and complete hooks do
 * nothing.
 */
using UnityEngine;

public class Level67 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
        CritterEscape.SleepDistance = 6000;
    }

    public void OnLevelFailed()
    {
    }

    public void OnLevelComplete()
    {
    }
}
