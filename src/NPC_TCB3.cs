/*
 * Runs a rotating Team2 sentry that patrols waypoints and attacks the nearest Team1 unit in its
 * forward cone. Each AI tick widens the search during an alarm, shrinks it to zero while the
 * player is hidden, and roams when no target is found. A found target still has to pass a
 * line-of-sight check, a distance check and a 30-degree angle check. The attack coroutine raises
 * an alert icon, fires a laser at the target, catches the player or kills any other target, and
 * hides the scanner for two seconds. OnEnterFrame turns the body 80 degrees per second, which
 * sweeps the forward cone around.
 */
using System.Collections;
using UnityEngine;

public class NPC_TCB3 : CEEnemy
{
    [HideInInspector]
    public CECharacter Target;

    public bool RadarDisabled;
    public bool RotatesClockwise = true;

    public GameObject LaserBlastPrefab;
    public GameObject Scanner;
    public Transform  ScannerAxis;
    public Renderer   ScannerRenderer;

    public override void OnInitialized()
    {
        base.OnInitialized();

        this.PathingEnabled = false;

        SetFaction("Team2");
        ActivateAI(.2f);
        this.AlwaysPathfind           = true;
        this.RotatesTowardDestination = false;

        // A disabled radar only hides the scanner until the first destination is reached, where
        // OnDestinationReached turns it back on.
        if (RadarDisabled)
        {
            ScannerRenderer.enabled = false;
        }

        IgnoreSleepTimer = true;

        this.RoamToCurrentWaypoint();
    }

    public override void OnWaypointReached()
    {
        base.OnWaypointReached();
    }

    public override void OnDestinationReached()
    {
        base.OnDestinationReached();

        if (RadarDisabled)
        {
            RadarDisabled           = false;
            ScannerRenderer.enabled = true;
        }

        this.RoamToNextWaypoint();
    }

    public override void OnAITick()
    {
        base.OnAITick();

        if (!Encumbered() && CritterEscape.GameplayActive)
        {
            // The 1000 added during an alarm only widens the nearest-unit search. The check
            // further down still requires the target to be within ViewDistance.
            var distCheck = ViewDistance;

            if (CritterEscape.AlarmDuration > 0f)
            {
                distCheck += 1000f;
            }

            if (Player.Object.StealthMode || Player.Object.DisguiseMode)
            {
                distCheck = 0f;
            }
            
            var unitTarget = GetNearestUnit("Team1", distCheck);
            CECharacter target = null;
            if (unitTarget != null)
            {
                target = unitTarget.gameObject.GetComponent<CECharacter>();
            }
            
            if (target != null)
            {
                var targetPos = target.CachedTransform.position;
                targetPos.y += target.CachedTransform.GetComponent<Collider>().bounds.size.y * 0.5f;

                // The attack proceeds only when this check returns false.
                if (!CheckLineOfSightFromRegistration(targetPos))
                {
                    var dSq = (CachedTransform.position - target.CachedTransform.position).sqrMagnitude;
                    if (dSq <= ViewDistance * ViewDistance)
                    {
                        var vec   = (CachedTransform.position - target.CachedTransform.position);
                        // Vec points from the target to this unit, so a target straight ahead
                        // gives an angle of 180, which becomes 0. Anything under 30 either side, a
                        // 60-degree cone, counts as seen.
                        var angle = Vector3.Angle(CachedTransform.forward, vec) - 180f;

                        if (Mathf.Abs(angle) < 30f)
                        {
                            // HasSeenPlayer is set on the first attack against any Team1 unit,
                            // critters included, so each sentry adds at most one to
                            // TimesSeenByEnemies.
                            if (!HasSeenPlayer)
                            {
                                HasSeenPlayer = true;
                                CritterEscape.TimesSeenByEnemies++;
                            }

                            this.PerformAttack(target);
                        }
                    }
                }
            }
            else
            {
                if (AtDestination)
                    this.RoamToNextWaypoint();
                else
                    this.RoamToCurrentWaypoint();
            }
        }
    }

    public void PerformAttack(CECharacter target)
    {
        if (!target.HasDied)
        {
            StartCoroutine(AttackRoutine(target));
        }
    }

    IEnumerator AttackRoutine(CECharacter target)
    {
        if (target != null)
        {
            this.ActionDelay(2f);
            CritterEscape.PlaySound(sAlerted);
            // The icon is placed at twice the collider centre's height and parented to this unit
            // so it moves with it.
            var alertIcon = Instantiate(pAlerted, CachedTransform.position + Vector3.up * CC.center.y * 2f,
                Quaternion.identity);
            alertIcon.transform.parent = CachedTransform;

            var blasterRay = Instantiate(LaserBlastPrefab);
            blasterRay.transform.position = CachedTransform.position + new Vector3(0f, 3.8f, 0f);

            var laserBlast = blasterRay.GetComponent<LaserBlast>();
            laserBlast.Target = target.CachedTransform;

            ScannerRenderer.enabled = false;

            // The player is caught, not killed, and not at all while MightyMuckActive is set. Any
            // other target dies immediately.
            if (target.gameObject == Player.Object.gameObject)
            {
                if (!Player.Object.MightyMuckActive)
                {
                    Player.Object.SetCaught(CachedTransform);
                }
            }
            else
            {
                target.Die();
            }
        }

        // The scanner is shown again after two seconds even when the target was null.
        yield return new WaitForSeconds(2f);

        ScannerRenderer.enabled = true;
    }

    public override void OnStatModified(string theStat, float byAmount)
    {
        base.OnStatModified(theStat, byAmount);
    }

    public override void OnDestroyed()
    {
        base.OnDestroyed();
    }

    public override void OnEnterFrame()
    {
        base.OnEnterFrame();

        // The sentry turns 80 degrees per second about the vertical axis, negated when
        // RotatesClockwise is false.
        if (RotatesClockwise)
        {
            CachedTransform.Rotate(Vector3.up * Time.deltaTime * 80f);
        }
        else
        {
            CachedTransform.Rotate(Vector3.up * Time.deltaTime * -80f);
        }
    }
}
