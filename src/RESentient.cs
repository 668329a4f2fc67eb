using UnityEngine;
using System.Collections;

/// <summary>
/// A unit that thinks: once ActivateAI is called, OnAITick runs at that interval, except while the
/// unit sleeps, farther from the player than CritterEscape.SleepDistance (a squared distance).
/// Line of sight is tested against the level's collision and static-object layers.
/// </summary>
public class RESentient : REUnit
{
    public bool IgnoreSleepTimer;
    public bool UseBoundsForLineOfSightChecks;

    /// <summary>
    /// Starts the AI clock. WaitForSeconds follows the time scale, so a paused game stops thinking.
    /// </summary>
    public void ActivateAI(float interval) {
        StartCoroutine (AITimer (interval));
    }

    IEnumerator AITimer(float interval) {
        WaitForSeconds wait = new WaitForSeconds (interval);
        while (true) {
            yield return wait;
            if (IgnoreSleepTimer || !IsAsleep ()) {
                OnAITick ();
            }
        }
    }

    private bool IsAsleep() {
        if (Player.Object == null) {
            return false;
        }
        return (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude > CritterEscape.SleepDistance;
    }

    private static int LineOfSightMask {
        get { return (1 << REGame.CollisionLayer) | (1 << REGame.StaticObjectsLayer); }
    }

    /// <summary>
    /// True when the view from this object's pivot to the point is blocked.
    /// </summary>
    public bool CheckLineOfSightFromRegistration(Vector3 target) {
        return Physics.Linecast (CachedTransform.position, target, LineOfSightMask);
    }

    /// <summary>
    /// True when the body could not pass straight to the point: either of two lines, from the left
    /// and right edges of the collider's bounds to the same offsets around the point, is blocked.
    /// </summary>
    public bool CheckLineOfSightFromBounds(Vector3 target) {
        Bounds bounds = CachedCollider.bounds;
        Vector3 side = CachedTransform.right * bounds.extents.x;
        Vector3 lift = bounds.center - CachedTransform.position;
        return Physics.Linecast (bounds.center - side, target + lift - side, LineOfSightMask)
            || Physics.Linecast (bounds.center + side, target + lift + side, LineOfSightMask);
    }

    public virtual void OnAITick() {
    }
}
