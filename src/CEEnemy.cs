using UnityEngine;

/// <summary>
/// Enemy of the critters. It patrols its RoamingWaypoints in order, from the last back to the
/// first; with none it stays where it is.
/// </summary>
public class CEEnemy : CECharacter
{
    [HideInInspector]
    public bool HasSeenPlayer;

    // Vfx Prefabs
    public GameObject pAlerted;
    public GameObject pAttack;
    public GameObject pConfused;

    // SFX
    public AudioClip sAlerted;
    public AudioClip sDeath;

    private int CurrentRoamingWaypoint;

    public void RoamToCurrentWaypoint() {
        if (RoamingWaypoints.Count > 0) {
            // The list can shrink while roaming, so the index is wrapped each time.
            CurrentRoamingWaypoint %= RoamingWaypoints.Count;
            SetDestination (RoamingWaypoints [CurrentRoamingWaypoint]);
        }
    }

    public void RoamToNextWaypoint() {
        CurrentRoamingWaypoint++;
        RoamToCurrentWaypoint ();
    }
}
