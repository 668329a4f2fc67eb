/*
 * Drives a patrolling enemy that walks its waypoints, reacts to the player on each AI tick, and
 * can raise the global alarm. OnAITick checks, in order, for a killing blow from the player's hulk
 * or muck powers, for gassing, for idling, and then for sightings. Depending on the player's
 * costume, a sighting leads to a one-time confused reaction, a three-tick suspicion count, or an
 * immediate AttackRoutine. AttackRoutine shows the remote, starts a ten-second alarm and sends the
 * character back to its route; OnAITick handles the alarm's expiry. A separate coroutine plays
 * distance-scaled footsteps until death.
 */
using UnityEngine;
using System.Collections;

public class NPC_WelkScientist : CEEnemy
{
    public GameObject remote;
    public bool Alarmed;

    public AudioClip sSink;
    public AudioClip sGassed;
    public AudioClip sFootstep1;
    public AudioClip sFootstep2;
    public AudioClip sFootstep3;
    public AudioClip sFootstep4;

    private bool HasBeenAlerted;

    // Use this for initialization
    public override void OnInitialized() {
        base.OnInitialized();
        PathingEnabled = false;
        ObeysAnimationStates = true;
        SetFaction("Team2");
        ActivateAI(0.25f);
        RoamToCurrentWaypoint();
        GetComponent<Animation>().Play("walk");
        CritterEscape.TotalEnemies++;
        StartCoroutine(FootstepsRoutine());
    }

    public override void OnWaypointReached() {
        base.OnWaypointReached();
    }

    public override void OnDestinationReached() {
        base.OnDestinationReached();
        RoamToNextWaypoint();
    }

    private int IdleCounter = 0;
    private int Suspecting;
    private bool HasEMCd;

    public override void OnAITick() {
        base.OnAITick();
        if (CritterEscape.GameplayActive) {
            Vector3 DistVec = (CachedTransform.position - Player.Object.CachedTransform.position);
            // This is a squared distance, and both checks below compare it directly: against
            // AttackRange as stored, and against 30, which is roughly 5.5 units of real distance.
            float DistanceToObject = DistVec.sqrMagnitude;
            if (Player.Object.HulkMode || Player.Object.MightyMuckActive) {
                if (DistanceToObject <= Player.Object.AttackRange && !HasDied) {
                    // Die so hard.
                    CurrentAnimationState = AnimationStates.ACTION;
                    CritterEscape.PlaySound(sDeath, 1.0f);
                    CritterEscape.EnemiesDefeated ++;
                    Player.Object.HulkAttack(CachedTransform);

                    remote.GetComponent<Renderer>().enabled = false;

                    // Stopping by name works because PerformAttack starts the routine by name; the
                    // early return skips every later check during the two seconds before the
                    // object is destroyed.
                    StopCoroutine("AttackRoutine");
                    HasDied = true;
                    GetComponent<Animation>().Play("death");
                    Destroy(gameObject, 2.0f);
                    return;
                }
            }
            // While the gas is in range the method returns every tick, so a stunned scientist
            // stays frozen and is stunned again on the first tick after the stun wears off.
            if (Player.Object.GaseousMode && DistanceToObject <= 30.0f) {
                if (!Stunned) {
                    remote.GetComponent<Renderer>().enabled = false;

                    StopCoroutine("AttackRoutine");
                    Stun(4.0f);
                    CritterEscape.PlaySound(sGassed, 1.0f);
                    GetComponent<Animation>().Play("dazed");
                    if (!hasBeenGassed) {
                        hasBeenGassed = true;
                        CritterEscape.EnemiesGassed ++;
                    }
                }
                return;
            }
            if (!Encumbered()) {
                if (IsIdle) {
                    // Counts consecutive ticks in which the character barely moved; on the sixth,
                    // clearing AtDestination makes AdvanceToDestination move it again instead of
                    // leaving it standing.
                    IdleCounter++;
                    if (IdleCounter > 5) {
                        AtDestination = false;
                        IdleCounter = 0;
                        return;
                    }
                }
                else {
                    IdleCounter = 0;
                }
                // Sightings are only tested while no alarm runs; if another enemy's alarm is
                // active and Alarmed is false, this tick does nothing further.
                if (CritterEscape.AlarmDuration <= 0.0f && !Alarmed) {
                    // Player Type detection
                    if (!Player.Object.DisguiseMode && !Player.Object.StealthMode && ObjectInFieldOfView(Player.Object.CachedTransform)) {

                        // Costume 8 gets a single confused reaction for this scientist's lifetime;
                        // once HasEMCd is true, sightings in that costume neither react nor
                        // attack.
                        if (Player.ActiveCostume == 8) {
                            if (!HasEMCd) {
                                HasEMCd = true;
                                ActionDelay(2.0f);
                                GetComponent<Animation>().Play("confused");
                                // Volume falls linearly with squared distance: at 20 units (400
                                // squared) it is 1 - 0.25 = 0.75, and it reaches zero at 40 units.
                                CritterEscape.PlaySound(ResourceManager.GetAudioClip("emc2"), CachedTransform.position, 1.0f - (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude * 0.000625f);
                            }
                        }
                        else if (Player.ActiveCostume == 9 && Suspecting < 3) {
                            // The first three costume-9 sighting ticks are tolerated, with the
                            // pause and alert effect only on the first; Suspecting is not cleared
                            // when the player leaves view, so the fourth sighting tick, whenever
                            // it comes, takes the attack branch below.
                            if (Suspecting == 0) {
                                ActionDelay(0.5f);
                                GetComponent<Animation>().Play("confused");
                                GameObject Scream = Instantiate(pAlerted, CachedTransform.position + Vector3.up * CC.center.y * 2.0f, Quaternion.identity);
                                Scream.transform.parent = CachedTransform;
                            }
                            Suspecting ++;
                        }
                        else {
                            Suspecting = 0;
                            GameObject Scream = Instantiate(pAlerted, CachedTransform.position + Vector3.up * CC.center.y * 2.0f, Quaternion.identity);
                            Scream.transform.parent = CachedTransform;
                            PerformAttack();
                        }
                    }
                    else {
                        Speed = WalkSpeed;
                        RoamToCurrentWaypoint();
                    }
                    
                }
                else if (Alarmed && CritterEscape.AlarmDuration <= 0.0f) {
                    Alarmed = false;
                    remote.GetComponent<Renderer>().enabled = false;

                    StopCoroutine("AttackRoutine");
                    // return to work.
                    Speed = WalkSpeed;
                    RoamToNextWaypoint();
                }
            }
        }
    }

    public void PerformAttack() {
        // Stopping first means at most one AttackRoutine runs, and a repeated call restarts it
        // from the beginning.
        StopCoroutine("AttackRoutine");
        StartCoroutine("AttackRoutine");
    }

    IEnumerator AttackRoutine() {
        // The six-second action makes Encumbered true, so OnAITick skips detection meanwhile; the
        // waits below total 5.5 seconds, so the character is still encumbered for half a second
        // after it starts walking again.
        ActionDelay(6.0f);
        CritterEscape.PlaySound(sAlerted, 1.0f);
        if (!HasSeenPlayer) {
            HasSeenPlayer = true;
            CritterEscape.TimesSeenByEnemies++;
        }

        // Targeting its own position marks the character as arrived, and Speed 0 also pauses the
        // footstep loop.
        SetDestination(CachedTransform.position);
        Speed = 0;
        GetComponent<Animation>().Play("attack");

        remote.GetComponent<Renderer>().enabled = true;
        yield return new WaitForSeconds(1.5f);

        // A stun, death or pause in gameplay during the 1.5-second wind-up means no alarm is
        // raised.
        if (CritterEscape.GameplayActive && !Stunned && !HasDied) {
            Alarmed = true;
            CritterEscape.ActivateAlarm(10.0f);

            if (!HasBeenAlerted) {
                HasBeenAlerted = true;
            }

            yield return new WaitForSeconds(2.0f);

            remote.GetComponent<Renderer>().enabled = false;
            GetComponent<Animation>().Play("combat_idle");

            yield return new WaitForSeconds(2.0f);

            // return to work.
            RoamToCurrentWaypoint();
            Speed = WalkSpeed;
        }

        remote.GetComponent<Renderer>().enabled = false;
    }

    public override void OnStatModified(string theStat, float byAmount) {
        base.OnStatModified(theStat, byAmount);
    }

    public override void OnDestroyed() {
        base.OnDestroyed();
    }

    // Update is called once per frame
    public override void OnEnterFrame() {
        base.OnEnterFrame();
    }

    bool hasBeenGassed;
    

    public override void Melt() {
        base.Melt();
        if (!HasDied) {
            CurrentAnimationState = AnimationStates.ACTION;
            CritterEscape.EnemiesDefeated ++;
            CritterEscape.EnemiesOozed ++;
            HasDied = true;
            Speed = 0.0f;
            GetComponent<Animation>().Play("sink");
            CritterEscape.PlaySound(sSink, CachedTransform.position, 0.7f);
            Destroy(gameObject, 1.5f);
        }
    }

    IEnumerator FootstepsRoutine() {
        while (!HasDied) {
            if (Player.Object != null) {
                float DistanceToPlayer = (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude;
                if (DistanceToPlayer < 40.0f * 40.0f && Speed > 0.0f) {
                    // Step interval scales with speed: walking 15/6 gives 0.75 s between steps,
                    // running gives 0.3 s.
                    float SpeedMul = RunSpeed / Speed;
                    if (!IsIdle && CritterEscape.GameplayActive) {
                        // Half the volume is removed up front, so footsteps fall silent at a
                        // squared distance of 800 (about 28 units); between there and 40 units,
                        // steps keep their timing but play at zero volume.
                        float Loudness = 1.0f - DistanceToPlayer * 0.000625f - 0.5f;
                        if (Loudness < 0.0f) {
                            Loudness = 0.0f;
                        }
                        CritterEscape.PlaySound(GetRandomFootStep(), CachedTransform.position, Loudness);
                    }
                    // Out of the 40-unit range, or standing (Speed 0, as while attacking), the
                    // loop yields each frame without playing sounds.
                    yield return new WaitForSeconds(0.3f * SpeedMul);
                }
                else {
                    yield return null;
                }
            }
            else {
                yield return null;
            }
        }
    }

    private AudioClip GetRandomFootStep() {
        // The integer overload excludes its upper bound, so the result is 1 to 4 and every case is
        // reachable; the null return after the switch is not reached.
        switch (Random.Range(1, 5)) {
            case 1:
                return sFootstep1;
            case 2:
                return sFootstep2;
            case 3:
                return sFootstep3;
            case 4:
                return sFootstep4;
        }
        return null;
    }
}
