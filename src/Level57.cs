/*
 * All four level hooks have empty bodies, so calling any of them has no effect.
 */
using UnityEngine;

public class Level57 : MonoBehaviour
{
    public void OnLevelLoad()
    {
    }

    public void OnLevelStart()
    {
    }

    public void OnLevelFailed()
    {
    }

    public void OnLevelComplete()
    {
    }
}
