/*
 * Moves a unit toward a destination through a CharacterController, either straight at it or along
 * a list of waypoints, and tracks vision, stuns, timed actions and idling. SetDestination records
 * the target and may request a path; PathComplete loads a point list and SetWaypoint advances
 * through it as the character arrives. Each frame, OnEnterFrame calls AdvanceToDestination unless
 * Encumbered, then picks walk, run or idle clips from Speed and IsIdle while no ACTION runs.
 * OnAITick refreshes destination visibility and idling, and subclasses react through the
 * OnWaypointReached, OnDestinationReached and OnPathGenerated hooks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RECharacter : RESentient
{
    public enum AnimationStates {
        NONE,
        WALKING,
        RUNNING,
        IDLE,
        ACTION
    }

    public bool PathingEnabled = true;

    public float WalkSpeed = 6.0f;
    public float RunSpeed = 15.0f;
    public float Speed = 1.0f;
    public float SpeedMod = 1.0f;

    public bool RotatesTowardDestination = true;
    public bool ObeysAnimationStates;
    public AnimationStates CurrentAnimationState;

    public float FieldOfView = 85.0f;
    public float ViewDistance = 20.0f;

    public float WaypointLeeway = 1.0f;
    public float CompletionLeeway = 3.0f;

    public float FlockingDistance = 0.5f;

    [HideInInspector]
    public CharacterController CC;

    public Vector3[] Waypoints = new Vector3[0];
    [HideInInspector]
    public Seeker PathSeeker;

    public bool Stunned;
    public bool HasDied;
    public bool PerformingAction;
    public bool IsIdle;

    private Vector3 Destination;

    private Vector3 StoredDestination;
    private Vector3 CurrentWaypoint;
    private int CurrentWaypointIndex = 0;

    private Vector3 LastPosition;

    public float DistanceToNextWaypoint = 0.0f;

    public bool AtDestination = false;
    public bool DestinationInLineOfSight = false;
    public bool IgnoreDestinationInputs = false;

    public bool AlwaysPathfind = true;

    public bool ObjectInFieldOfView(Transform obj) {
        Vector3 TargetCenter = obj.position;
        // Aims at the vertical middle of the target's collider rather than at its pivot.
        TargetCenter.y += obj.GetComponent<Collider>().bounds.size.y * 0.5f;
        // A false result from this check is treated as a clear line, as in BlockedByWall and
        // OnAITick.
        if (!CheckLineOfSightFromRegistration (TargetCenter)) {
            float DistanceFromObject = (CachedTransform.position - obj.position).sqrMagnitude;

            // Both sides are squared, so EnemyViewMod scales the squared range: with ViewDistance
            // 20 and a mod of 1 the limit is 400, while a mod of 4 doubles the reach to 40 units.
            if (DistanceFromObject <= ViewDistance * ViewDistance * CritterEscape.EnemyViewMod) {
                Vector3 TargDir = CachedTransform.position - obj.position;

                // TargDir points from the target back to this character, so a target straight
                // ahead gives 180 and ViewAngle 0; one at 90 degrees to the side gives -90,
                // outside the default 85, making the cone 85 degrees each side of forward.
                float ViewAngle = Vector3.Angle (CachedTransform.forward, TargDir) - 180.0f;

                if (Mathf.Abs (ViewAngle) < FieldOfView) {
                    return true;
                }
            }
        }

        return false;
    }

    public bool BlockedByWall(Transform obj) {
        Vector3 TargetCenter = obj.position;
        TargetCenter.y += obj.GetComponent<Collider>().bounds.size.y * 0.5f;
        if (CheckLineOfSightFromRegistration (TargetCenter)) {
            return true;
        }

        return false;
    }

    public void FacePoint(Vector3 thePosition) {
        Vector3 Dir2Position = thePosition - CachedTransform.position;
        Dir2Position.y = 0.0f;

        if (Dir2Position != Vector3.zero) {
            CachedTransform.rotation = Quaternion.LookRotation (Dir2Position);
            CachedTransform.eulerAngles = new Vector3 (0, CachedTransform.eulerAngles.y, 0);
        }
    }

    public void TurnTowardPoint(Vector3 thePosition) {
        Vector3 Dir2Position = thePosition - CachedTransform.position;
        Dir2Position.y = 0.0f;

        if (Dir2Position != Vector3.zero) {
            // The turn fraction is Speed times frame time: at Speed 6 and 60 frames per second
            // each frame covers a tenth of the remaining angle, and at Speed 0 the character does
            // not turn.
            CachedTransform.rotation = Quaternion.Slerp (CachedTransform.rotation, Quaternion.LookRotation (Dir2Position), Speed * Time.deltaTime);
            CachedTransform.eulerAngles = new Vector3 (0, CachedTransform.eulerAngles.y, 0);
        }
    }

    public virtual void AdvanceTowardPoint(Vector3 thePosition) {
        Vector3 Dir2Position = thePosition - CachedTransform.position;
        Dir2Position.y = 0.0f;

        Dir2Position.Normalize();

        if (RotatesTowardDestination) {
            TurnTowardPoint(thePosition);
        }

        if (CC) {
            CC.Move(Dir2Position * Speed * SpeedMod * Time.deltaTime);
        }
    }

    public void AdvanceToDestination() {
        if (!AtDestination) {
            // Both points get the same height, so the distance checks below are horizontal only.
            Vector3 SourceWithFixedHeight = new Vector3 (CachedTransform.position.x, 1.0f, CachedTransform.position.z);
            Vector3 DestWithFixedHeight = new Vector3 (Destination.x, 1.0f, Destination.z);
            // Distance is always measured to Destination, not CurrentWaypoint; waypoint progress
            // comes from SetWaypoint, which runs again after each step.
            DistanceToNextWaypoint = (SourceWithFixedHeight - DestWithFixedHeight).sqrMagnitude;

            bool BeenHere = false;

            bool Pathfind = AlwaysPathfind;

            // Waypoints are only forced while at least one lies past the current index; with an
            // empty list or at the last point, the direct branch is used whenever the destination
            // is visible or pathing is off.
            if(CurrentWaypointIndex + 1 >= Waypoints.Length) {
                Pathfind = false;
            }

            if ((DestinationInLineOfSight || !PathingEnabled) && !Pathfind) {
                // The direct and final approaches stop within CompletionLeeway of Destination
                // (default 3, compared as 9), while the middle-of-path branch only ends once
                // Destination is within WaypointLeeway.
                if (DistanceToNextWaypoint >= (CompletionLeeway * CompletionLeeway)) {
                    AdvanceTowardPoint (Destination);
                } else {
                    BeenHere = true;
                }
            } else {
                if (CurrentWaypointIndex >= Waypoints.Length - 1) {
                    // We're at the end
                    if (DistanceToNextWaypoint >= (CompletionLeeway * CompletionLeeway)) {
                        AdvanceTowardPoint (CurrentWaypoint);
                        SetWaypoint (CurrentWaypointIndex);
                    } else {
                        BeenHere = true;
                    }
                } else {
                    // We're in the middle of a path.
                    if (DistanceToNextWaypoint >= (WaypointLeeway * WaypointLeeway)) {
                        AdvanceTowardPoint (CurrentWaypoint);
                        SetWaypoint (CurrentWaypointIndex);
                    } else {
                        BeenHere = true;
                    }
                }
            }

            // AtDestination stops further steps until it is cleared, and OnDestinationReached lets
            // a subclass pick the next target.
            if (BeenHere) {
                AtDestination = true;
                OnDestinationReached();
            }
        }
    }

    private void Flock() {
        if (HasFaction) {
            List<REUnit> Allies = REGame.GetGameInstanceObject ().GetAllUnits (Faction);

            if (Allies.Count == 0) {
                return;
            }

            List<REUnit> Neighbors = RETargetingUtility.UnitsWithinRange (Allies, CachedTransform.position, FlockingDistance);

            foreach (REUnit A in Neighbors) {
                if (A != this.gameObject) {
                    Vector3 Source2Neighbor = CachedTransform.position - A.CachedTransform.position;
                    Source2Neighbor.y = 0.0f;
                    Source2Neighbor.Normalize ();

                    CC.Move (Source2Neighbor * -0.06f);
                }
            }
        }
    }

    public void SetDestination(Vector3 target) {
        if (!IgnoreDestinationInputs) {
            // The new target keeps the previous destination's height, so only its horizontal
            // position changes.
            target.y = Destination.y;
            Destination = target;
            // A target within WaypointLeeway counts as reached at once, with no path request and
            // no OnDestinationReached call.
            if ((CachedTransform.position - target).sqrMagnitude < WaypointLeeway * WaypointLeeway) {
                AtDestination = true;
            } else {
                AtDestination = false;
                if (PathingEnabled) {
                    PathSeeker.StartPath (CachedTransform.position, target);
                }
            }
        }
    }

    private void SetWaypoint(int cpoint) {
        CurrentWaypointIndex = cpoint;
        // An empty list or an index past the end makes the character's own position the current
        // waypoint, which holds it in place.
        if (Waypoints == null || Waypoints.Length == 0 || CurrentWaypointIndex >= Waypoints.Length) {
            CurrentWaypoint = CachedTransform.position;
            return;
        }
        
        if(Waypoints.Length == 1) {
            CurrentWaypoint = Waypoints [0];
            return;
        }

        CurrentWaypoint = Waypoints [CurrentWaypointIndex];
        Vector3 WPNoHeight = CurrentWaypoint;
        WPNoHeight.y = CachedTransform.position.y;

        // Reaching an intermediate point advances the index, fires OnWaypointReached and recurses,
        // so several close points can be passed in one call; passing the last point moves the
        // index to Length, which the first guard turns into standing still, without the hook.
        if (CurrentWaypointIndex < Waypoints.Length - 1) {
            Vector3 Dist2WPDist = CachedTransform.position - WPNoHeight;
            if (Dist2WPDist.sqrMagnitude < WaypointLeeway * WaypointLeeway) {
                CurrentWaypointIndex++;
                OnWaypointReached ();
                SetWaypoint (CurrentWaypointIndex);
            }
        } else if ((CachedTransform.position - WPNoHeight).sqrMagnitude < WaypointLeeway * WaypointLeeway) {
            CurrentWaypointIndex ++;
            SetWaypoint (CurrentWaypointIndex);
        }
    }

    public void PathComplete(Vector3[] newPoints) {
        // The hook runs before Waypoints is replaced; following then restarts at index 0.
        OnPathGenerated ();
        Waypoints = newPoints;
        SetWaypoint(0);
    }

    public void PathError() {
        Debug.Log ("Path Error Occured, no Path found.");
    }

    public bool Encumbered() {
        if (CritterEscape.GameplayActive) {
            // Outside active gameplay this reports false even for a dead or stunned character.
            if (Stunned || HasDied || PerformingAction) {
                return true;
            }
        }
        return false;
    }

    public void ActionDelay(float duration) {
        CurrentAnimationState = AnimationStates.ACTION;
        PerformingAction = true;
        StartCoroutine(ActionDelayTimer(duration));
    }

    IEnumerator ActionDelayTimer(float duration) {
        yield return new WaitForSeconds(duration);
        // Each call runs its own timer, and the first to finish clears PerformingAction:
        // ActionDelay(2) followed a second later by ActionDelay(6) frees the character after two
        // seconds. A dead character keeps ACTION.
        if (!HasDied) {
            CurrentAnimationState = AnimationStates.NONE;
        }
        PerformingAction = false;
    }

    public void Stun(float duration) {
        Stunned = true;
        CurrentAnimationState = AnimationStates.ACTION;
        StartCoroutine(StunTimer(duration));
    }

    IEnumerator StunTimer(float duration) {
        yield return new WaitForSeconds(duration);
        // Overlapping stuns behave the same way: the shortest remaining timer ends the stun.
        Stunned = false;

        if (!HasDied) {
            CurrentAnimationState = AnimationStates.NONE;
        }
    }

    public virtual void Die() {
        CurrentAnimationState = AnimationStates.ACTION;
        HasDied = true;
        GetComponent<Animation>().Play("death");
        Destroy (gameObject, 2.0f);
    }

    public virtual void OnWaypointReached() {
        
    }

    public virtual void OnDestinationReached() {
        
    }

    public virtual void OnPathGenerated() {
        
    }

    public override void OnAITick() {
        base.OnAITick();
        // Line of sight to the destination is only tested beyond WaypointLeeway; closer than that
        // it reads false.
        Vector3 DestDiff = CachedTransform.position - Destination;
        if (DestDiff.sqrMagnitude > WaypointLeeway * WaypointLeeway) {
            if (UseBoundsForLineOfSightChecks) {
                DestinationInLineOfSight = !CheckLineOfSightFromBounds (Destination);
            } else {
                DestinationInLineOfSight = !CheckLineOfSightFromRegistration (Destination);
            }
        } else {
            DestinationInLineOfSight = false;
        }

        if (!Encumbered()) {
            // Idle means moving at most about 0.45 units (0.2 squared) since the last unencumbered
            // tick; LastPosition starts at the origin, so the first comparison is against that
            // point.
            if ((CachedTransform.position - LastPosition).sqrMagnitude <= 0.2f) {
                IsIdle = true;
            }
            else {
                IsIdle = false;
            }
            LastPosition = CachedTransform.position;
        }
    }

    public override void OnStatModified(string theStat, float byAmount) {
        base.OnStatModified (theStat, byAmount);
    }

    // Use this for initialization
    public override void OnInitialized () {
        base.OnInitialized ();
        CC = gameObject.GetComponent<CharacterController>();
        if (!CC) {
            CC = gameObject.AddComponent<CharacterController>();
        }

        PathSeeker = gameObject.GetComponent<Seeker>();
        if (!PathSeeker) {
            PathSeeker = gameObject.AddComponent<Seeker>();
        }

        PathSeeker.removeFirst = true;

        // With Destination set to the current position and AtDestination true, the character stays
        // put until a destination is given.
        Destination = CachedTransform.position;
        AtDestination = true;
        LastPosition = new Vector3();
    }

    public override void OnDestroyed () {
        base.OnDestroyed ();
    }

    // Update is called once per frame
    public override void OnEnterFrame () {
        base.OnEnterFrame ();

        if (CritterEscape.GameplayActive) {
            if (!Encumbered ()) {
                AdvanceToDestination ();
            }
        }

        if (ObeysAnimationStates) {
            // Walk and run clips are chosen by exact equality of Speed with WalkSpeed or RunSpeed,
            // and any other speed keeps the current clip; a clip only starts when the state
            // changes, so it is not restarted every frame.
            if (CurrentAnimationState != AnimationStates.ACTION) {
                if (IsIdle) {
                    if (CurrentAnimationState != AnimationStates.IDLE) {
                        CurrentAnimationState = AnimationStates.IDLE;
                        GetComponent<Animation> ().Play ("combat_idle");
                    }
                } else {
                    if (Speed == WalkSpeed) {
                        if (CurrentAnimationState != AnimationStates.WALKING) {
                            CurrentAnimationState = AnimationStates.WALKING;
                            GetComponent<Animation> ().Play ("walk");
                        }
                    } else {
                        if (Speed == RunSpeed) {
                            if (CurrentAnimationState != AnimationStates.RUNNING) {
                                CurrentAnimationState = AnimationStates.RUNNING;
                                GetComponent<Animation> ().Play ("run");
                            }
                        }
                    }
                }
            }
        }
    }
}
