/*
 * Each xUnit fact starts the game with GameRun.ToMain, loads a level inside Eval, lets it play
 * through Do commands such as "wait", "drag", "key", "show" and power names, and reads state back
 * through Eval as one space-joined string. That string is compared with Assert.Equal, or Do's
 * output is searched with Assert.Contains. Every fact except the first loads level 7 through Level
 * and then builds its enemies, traps and cameras at run time. The helpers place these relative to
 * Player.Object or at world coordinates and pass each object to EngineHost.FillSceneData before
 * play resumes. Each GameRun is disposed by its using block.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Enemies and traps placed in a running level beside the critter, as a level's scene holds them (no level
/// scene is written): they run through the game's own ticking, the engine's triggers and the A* stand-in.
/// </summary>
public class EnemyTests
{
    #region Jobs

    [Fact]
    public void GuardPatrolsSeesTheCritterInItsConeChasesAndCatchesItAndTheLevelReloads()
    {
        using (var run = GameRun.ToMain())
        {
            // LoadLevel runs inside Eval, which needs a string result, so the lambda returns an
            // empty one; the 3 s wait then lets the level start before the guard is placed.
            run.Eval(() => { CritterEscape.LoadLevel(11); return ""; });
            run.Do("wait 3");
            run.Eval(() =>
            {
                NPC_WelkGuard guard = Enemy<NPC_WelkGuard>(new Vector3(0f, 0f, 10f), Vector3.forward);
                // The waypoints are world coordinates, while the offset given to Enemy is added to
                // the critter's position.
                guard.RoamingWaypoints.Add(new Vector3(0f, 1f, 16f));
                guard.RoamingWaypoints.Add(new Vector3(0f, 1f, 4f));
                return "";
            });

            // Walking away to its first waypoint, the critter behind it.
            run.Do("wait 0.5");
            // Three checks are joined: the guard is past z 11, no enemy has seen the critter yet,
            // and its Animation.playing reads walk.
            Assert.Equal("True 0 walk", run.Eval(() => (Guard().transform.position.z > 11f) + " " + CritterEscape.TimesSeenByEnemies + " " + Guard().GetComponent<Animation>().playing));

            // Turning back to the next one it sees the critter, runs at it and catches it.
            string caught = run.Do("wait 3");
            Assert.Contains("Level Failed!", caught);
            // The float 15f prints without decimals, so the expected string is "1 True 15": one
            // sighting, the critter dead, and the guard at its chasing speed.
            Assert.Equal("1 True " + 15f, run.Eval(() => CritterEscape.TimesSeenByEnemies + " " + Player.Object.HasDied + " " + Guard().Speed));
            Assert.Contains("Challenge_Progress \"1/1\"", run.Do("show"));
            Assert.Contains("Level11 Started", run.Do("wait 5"));
            // The reload clears the guard, which was built at run time and is not part of level
            // 11, so no CEEnemy is left and the critter is alive again.
            Assert.Equal("False 0", run.Eval(() => Player.Object.HasDied + " " + UnityEngine.Object.FindObjectsOfType<CEEnemy>().Length));
        }
    }

    [Fact]
    public void GuardamatonSplattersTheCritter()
    {
        using (var run = GameRun.ToMain())
        {
            Level(run);
            // At 12 units ahead and facing back (-z), the Guardamaton faces the critter from the
            // start.
            run.Eval(() => { Enemy<NPC_Guardamaton>(new Vector3(0f, 0f, 12f), Vector3.back); return ""; });
            Assert.Contains("Level Failed!", run.Do("wait 3"));
            // Transform.Find returns null when the splat child is missing, so a missing splat
            // makes the name lookup throw instead of producing a wrong string.
            Assert.Equal("True 1 melee_attack1 CritterSplatPrefab(Clone)", run.Eval(() => Player.Object.HasDied + " " + CritterEscape.TimesSeenByEnemies + " "
                + UnityEngine.Object.FindObjectsOfType<NPC_Guardamaton>()[0].GetComponent<Animation>().playing + " " + Player.Object.transform.Find("CritterSplatPrefab(Clone)").name));
        }
    }

    [Fact]
    public void ScientistRaisesTheAlarmThatSendsAFarGuardAfterTheCritter()
    {
        using (var run = GameRun.ToMain())
        {
            Level(run);
            run.Eval(() =>
            {
                // The remote gets a MeshRenderer that starts disabled, so the check below can see
                // it turn on when the scientist reaches for it.
                Enemy<NPC_WelkScientist>(new Vector3(0f, 0f, 8f), Vector3.back).remote.AddComponent<MeshRenderer>().enabled = false;
                // This guard stands 40 units to the side and faces +x, away from the critter, so
                // it can only learn of the critter through the alarm.
                Enemy<NPC_WelkGuard>(new Vector3(40f, 0f, 0f), Vector3.right);
                return "";
            });

            // It sees the critter and reaches for its remote; the alarm sounds 1.5 s later.
            run.Do("wait 1");
            // After 1 s the scientist plays attack, its remote is shown, no alarm has started yet
            // (AlarmDuration 0), and the critter has been seen once.
            Assert.Equal("attack True 0 1", run.Eval(() => Scientist().GetComponent<Animation>().playing + " " + Scientist().remote.GetComponent<Renderer>().enabled + " "
                + CritterEscape.AlarmDuration + " " + CritterEscape.TimesSeenByEnemies));
            run.Do("wait 1");
            // After a second more the alarm runs for over 8 s, the HUD's alarm overlay is at least
            // half opaque, and the far guard has taken the critter as its target.
            Assert.Equal("True True True", run.Eval(() => (CritterEscape.AlarmDuration > 8f) + " " + (HUD.instance.Overlay_Alarm.color.a >= 0.5f) + " " + (Guard().Target == Player.Object)));

            // The guard 40 units away, facing away, runs at the critter and catches it.
            Assert.Contains("Level Failed!", run.Do("wait 4"));
            // The second sighting counted is the guard's. Its x has fallen from 40 to below 5, so
            // it ran to the critter.
            Assert.Equal("2 True", run.Eval(() => CritterEscape.TimesSeenByEnemies + " " + (Guard().transform.position.x < 5f)));
        }
    }

    [Fact]
    public void TurretSweepsItsConeAndFiresItsLaserAtTheCritter()
    {
        using (var run = GameRun.ToMain())
        {
            Level(run);
            run.Eval(() =>
            {
                // Facing +x, the turret starts 90° from the critter, which lies along -z from it.
                // At 80° a second, 0.5 s turns it 40° and 1.1 s turns it 88°.
                NPC_TCB3 turret = Enemy<NPC_TCB3>(new Vector3(0f, 0f, 6f), Vector3.right);
                // TestHost.Prefab gives the turret a LaserBlast prefab built by the lambda; its
                // Speed is set on that prefab's component.
                turret.LaserBlastPrefab = TestHost.Prefab("LaserBlast", () => new GameObject("LaserBlast").AddComponent<LaserBlast>().gameObject);
                turret.LaserBlastPrefab.GetComponent<LaserBlast>().Speed = 10f;
                return "";
            });

            // Turning at 80 degrees a second, its 30 degree cone reaches the critter after about a second.
            run.Do("wait 0.5");
            // At 0.5 s there is no sighting and no blast, and the scanner's renderer is still
            // shown.
            Assert.Equal("0 0 True", run.Eval(() => CritterEscape.TimesSeenByEnemies + " " + UnityEngine.Object.FindObjectsOfType<LaserBlast>().Length + " " + Turret().ScannerRenderer.enabled));
            run.Do("wait 0.6");
            // At 1.1 s one blast exists and homes on the critter's transform, the scanner is
            // hidden, and the critter is still alive while the shot flies.
            Assert.Equal("1 True False True", run.Eval(() =>
            {
                LaserBlast blast = UnityEngine.Object.FindObjectsOfType<LaserBlast>()[0];
                return CritterEscape.TimesSeenByEnemies + " " + (blast.Target == Player.Object.transform) + " " + Turret().ScannerRenderer.enabled + " " + Player.Object.HasDied;
            }));

            // The shot homes in and is gone on arrival; the critter's capture fails the level.
            Assert.Contains("Level Failed!", run.Do("wait 1"));
            Assert.Equal("0", run.Eval(() => UnityEngine.Object.FindObjectsOfType<LaserBlast>().Length.ToString()));
        }
    }

    [Fact]
    public void SpawnerSpawnsTwoGuardsOnlyWhileTheCritterIsNear()
    {
        using (var run = GameRun.ToMain())
        {
            Level(run);
            run.Eval(() =>
            {
                // Both spawners share one guard prefab, which carries the Animation that the enemy
                // is given in Enemy as well.
                GameObject guard = TestHost.Prefab("Guard", () => { GameObject g = new GameObject("Guard"); g.AddComponent<Animation>(); g.AddComponent<NPC_WelkGuard>(); return g; });
                Spawner near = new GameObject("Near").AddComponent<Spawner>();
                // Spawner positions are world coordinates. Only the near one is expected to spawn,
                // so (50, 1, 50) never appears among the waypoints.
                near.transform.position = new Vector3(30f, 1f, 30f);
                near.SpawnPrefab = guard;
                Spawner far = new GameObject("Far").AddComponent<Spawner>();
                far.transform.position = new Vector3(50f, 1f, 50f);
                far.SpawnPrefab = guard;
                near.ActivationDelay = far.ActivationDelay = 2f;
                return "";
            });

            // One every ActivationDelay seconds, each roaming back to the spawner, never more than two.
            Func<string> guards = () => string.Join(" ", Array.ConvertAll(UnityEngine.Object.FindObjectsOfType<NPC_WelkGuard>(), g => g.RoamingWaypoints[0].ToString()));
            run.Do("wait 1.2");
            // At 1.2 s the 2 s ActivationDelay has not passed, so no guard exists.
            Assert.Equal("", run.Eval(guards));
            run.Do("wait 1.2");
            Assert.Equal("(30.0, 1.0, 30.0)", run.Eval(guards));
            run.Do("wait 5");
            // By 7.4 s three 2-second delays have passed, yet only two guards exist and
            // TotalEnemies is 2, which shows the cap.
            Assert.Equal("(30.0, 1.0, 30.0) (30.0, 1.0, 30.0) 2", run.Eval(guards) + " " + run.Eval(() => CritterEscape.TotalEnemies.ToString()));
        }
    }

    [Fact]
    public void FirePitBurnsTheCritterButNotTheMagician()
    {
        using (var run = GameRun.ToMain())
        {
            // Costume 3, the Magician, puts the fire out and walks on.
            run.Eval(() => { Player.ActiveCostume = 3; return ""; });
            Level(run);
            run.Eval(() => { Pit(); return ""; });
            // The drag runs from (640, 338) to (640, 410) on the middle column of the 1280 by 720
            // screen. The check then expects the critter past z 6, the far edge of a pit spanning
            // z 4 to 6.
            run.Do("drag 640 338 640 410 1", "wait 1");
            // The critter is alive and beyond the pit, and the pit's fire object is inactive, so
            // the Magician put it out.
            Assert.Equal("False True False", run.Eval(() => Player.Object.HasDied + " " + (Player.Object.transform.position.z > 6f) + " " + UnityEngine.Object.FindObjectsOfType<Trap_Firepit>()[0].fire.gameObject.activeSelf));
            Assert.Contains("SmokePrefab(Clone)", run.Do("show"));

            run.Eval(() => { Player.ActiveCostume = 0; return ""; });
            Level(run);
            run.Eval(() => { Pit(); return ""; });
            Assert.Contains("Level Failed!", run.Do("drag 640 338 640 410 1", "wait 2"));
            // With costume 0 the critter dies with z below 4, before the pit's far side.
            Assert.Equal("True True", run.Eval(() => Player.Object.HasDied + " " + (Player.Object.transform.position.z < 4f)));
        }
    }

    [Fact]
    public void LaserGridSlicesTheCritterButNotCostumeSeven()
    {
        using (var run = GameRun.ToMain())
        {
            run.Eval(() => { Player.ActiveCostume = 7; return ""; });
            Level(run);
            run.Eval(() => { Grid(); return ""; });
            run.Do("drag 640 338 640 410 1", "wait 1");
            Assert.Equal("False True", run.Eval(() => Player.Object.HasDied + " " + (Player.Object.transform.position.z > 6f)));

            run.Eval(() => { Player.ActiveCostume = 0; return ""; });
            Level(run);
            run.Eval(() => { Grid(); return ""; });
            Assert.Contains("Level Failed!", run.Do("drag 640 338 640 410 1", "wait 2"));
            // With costume 0 the critter dies, and the zap effect's clone is found under its
            // ZapBone.
            Assert.Equal("True True", run.Eval(() => Player.Object.HasDied + " " + (Player.Object.ZapBone.Find("pZap(Clone)") != null)));
        }
    }

    [Fact]
    public void TrapDoorOpensUnderTheCritterAndMeltsItButNotCostumeFive()
    {
        using (var run = GameRun.ToMain())
        {
            run.Eval(() => { Player.ActiveCostume = 5; return ""; });
            Level(run);
            // The door's AnimatedAsset gets a MeshRenderer for the door to use; the door spans z 6
            // to 8.
            run.Eval(() => { Trap<Trap_TrapDoor>(7f).AnimatedAsset.AddComponent<MeshRenderer>(); return ""; });
            run.Do("drag 640 338 640 410 1", "wait 2");
            Assert.Equal("False True", run.Eval(() => Player.Object.HasDied + " " + UnityEngine.Object.FindObjectsOfType<Trap_TrapDoor>()[0].IsOpen));

            run.Eval(() => { Player.ActiveCostume = 0; return ""; });
            Level(run);
            run.Eval(() => { Trap<Trap_TrapDoor>(7f).AnimatedAsset.AddComponent<MeshRenderer>(); return ""; });
            run.Do("drag 640 338 640 410 1", "wait 0.5");
            // 0.5 s after the same drag the door is still shut and the critter is alive, since the
            // door opens 1.2 s after being stepped on.
            Assert.Equal("False False", run.Eval(() => Player.Object.HasDied + " " + UnityEngine.Object.FindObjectsOfType<Trap_TrapDoor>()[0].IsOpen));

            // Open 1.2 s after the critter steps on it: the critter melts and is drawn to the middle.
            Assert.Contains("Level Failed!", run.Do("wait 3.5"));
            // Being drawn to the middle is checked as |x| under 0.1, since the trap box is centred
            // on x 0.
            Assert.Equal("True True True", run.Eval(() => Player.Object.HasDied + " " + UnityEngine.Object.FindObjectsOfType<Trap_TrapDoor>()[0].IsOpen + " " + (Mathf.Abs(Player.Object.transform.position.x) < 0.1f)));
        }
    }

    #endregion

    #region Rules

    [Fact]
    public void TrapDoorSteppedOnAgainBeforeItOpensRunsOneOpeningAndTheNextIsWhole()
    {
        using (var run = GameRun.ToMain())
        {
            // Costume 5 walks the door unharmed, by keys: on, off and on again before it opens, then off and on once it is shut.
            run.Eval(() => { Player.ActiveCostume = 5; Player.ControlScheme = CritterEscape.ControlSchemes.DPad; return ""; });
            Level(run);
            run.Eval(() => { Trap<Trap_TrapDoor>(3f).AnimatedAsset.AddComponent<MeshRenderer>(); return ""; });
            // The critter steps on, off, and on again at about 0.2 + 0.2 + 0.65 + 0.2 = 1.25 s.
            // After 4.3 s it steps off and on once more, and the final 1.5 s wait covers the 1.2 s
            // opening delay.
            run.Do("key UpArrow 0.2", "key DownArrow 0.2", "wait 0.65", "key UpArrow 0.2", "wait 4.3", "key DownArrow 0.2", "key UpArrow 0.2", "wait 1.5");
            // The second opening keeps its bubbles: no sequence left from the early touch shuts it.
            Assert.Equal("True True", run.Eval(() => UnityEngine.Object.FindObjectsOfType<Trap_TrapDoor>()[0].IsOpen + " " + UnityEngine.Object.FindObjectsOfType<Trap_TrapDoor>()[0].Bubbles.gameObject.activeSelf));
        }
    }

    [Fact]
    public void AWallHidesTheCritterFromAGuardButTheFloorDoesNotAndTheCameraFollowsItInItsArc()
    {
        using (var run = GameRun.ToMain())
        {
            Level(run);
            run.Eval(() =>
            {
                // The wall is on the static-objects layer and spans x -3 to 3, y 0 to 4 and z 4.5
                // to 5.5.
                BoxCollider wall = new GameObject("Wall").AddComponent<BoxCollider>();
                wall.gameObject.layer = REGame.StaticObjectsLayer;
                wall.size = new Vector3(6f, 4f, 1f);
                wall.transform.position = new Vector3(0f, 2f, 5f);
                Enemy<NPC_WelkGuard>(new Vector3(0f, 0f, 8f), Vector3.back);
                // Cameras are placed at world points: one south-west of the level's start and one
                // to the north-east.
                Camera(new Vector3(5f, 3f, -10f));
                Camera(new Vector3(10f, 3f, 10f));
                return "";
            });
            run.Do("wait 1");
            // With the wall standing, the guard 8 units ahead, facing back, neither counts a
            // sighting nor takes a target.
            Assert.Equal("0 False", run.Eval(() => CritterEscape.TimesSeenByEnemies + " " + (Guard().Target != null)));
            run.Eval(() => { UnityEngine.Object.Destroy(GameObject.Find("Wall")); return ""; });
            run.Do("wait 0.5");
            // Destroying the wall is the only change made, and within 0.5 s the guard sees the
            // critter and takes it as its target.
            Assert.Equal("1 True", run.Eval(() => CritterEscape.TimesSeenByEnemies + " " + (Guard().Target != null)));

            // A camera south of the critter turns to it and lights up; one to the north-east stops at the end of its arc, dark.
            Assert.Equal("On True Off 285", run.Eval(() =>
            {
                // The check reads c[0] as the camera at (5, 3, -10) and c[1] as the one at (10, 3,
                // 10), the order in which they were made.
                SecurityCameraScript[] c = UnityEngine.Object.FindObjectsOfType<SecurityCameraScript>();
                // The material names On and Off come from the materials that Camera assigns, so
                // the blinker's state is read by name. The second camera's yaw is rounded to whole
                // degrees.
                return c[0].BlinkerRenderer.material.name + " " + (c[0].transform.eulerAngles.y < 345f) + " " + c[1].BlinkerRenderer.material.name + " " + Mathf.Round(c[1].transform.eulerAngles.y);
            }));
        }
    }

    [Fact]
    public void GuardsSaluteTheUniformWithoutCountingItAndLoseTheGhost()
    {
        using (var run = GameRun.ToMain())
        {
            Level(run);
            run.Eval(() => { Enemy<NPC_WelkGuard>(new Vector3(0f, 0f, 4.5f), Vector3.back); return ""; });
            // The uniform makes the guard 4.5 units ahead salute, and the critter is neither
            // caught nor counted as seen.
            run.Do("ActivateWelkUniform", "wait 1");
            Assert.Equal("salute False 0", run.Eval(() => Guard().GetComponent<Animation>().playing + " " + Player.Object.HasDied + " " + CritterEscape.TimesSeenByEnemies));

            // Seen and about to be caught, the critter turns ghost: the guard is left confused and it stays unseen.
            Level(run);
            run.Eval(() => { Enemy<NPC_WelkGuard>(new Vector3(0f, 0f, 4.5f), Vector3.back); return ""; });
            // At 0.3 s the guard has seen the critter once. Another 0.3 s after the ghost power it
            // plays confused and has no target.
            run.Do("wait 0.3", "ActivateGhost", "wait 0.3");
            Assert.Equal("confused False 1", run.Eval(() => Guard().GetComponent<Animation>().playing + " " + (Guard().Target != null) + " " + CritterEscape.TimesSeenByEnemies));
            run.Do("wait 3");
            // Three seconds later the critter is alive and the guard has still not taken a target.
            Assert.Equal("False False", run.Eval(() => Player.Object.HasDied + " " + (Guard().Target != null)));
        }
    }

    [Fact]
    public void GasDazesTheGuardAndTheScientistAndEachCountsOnce()
    {
        using (var run = GameRun.ToMain())
        {
            Level(run);
            run.Eval(() =>
            {
                // The guard and the scientist stand 2 units to either side, 3 ahead, facing away
                // from the critter.
                Enemy<NPC_WelkGuard>(new Vector3(2f, 0f, 3f), Vector3.forward);
                Enemy<NPC_WelkScientist>(new Vector3(-2f, 0f, 3f), Vector3.forward).remote.AddComponent<MeshRenderer>();
                return "";
            });
            run.Do("ActivateGaseous", "wait 1");
            // One gas dazes both, and EnemiesGassed is 2.
            Assert.Equal("True True 2", run.Eval(() => Guard().Stunned + " " + Scientist().Stunned + " " + CritterEscape.EnemiesGassed));
            run.Do("wait 4");
            // Four seconds later EnemiesGassed is still 2, so each enemy was counted once and no
            // enemy caught the critter.
            Assert.Equal("2 False", run.Eval(() => CritterEscape.EnemiesGassed + " " + Player.Object.HasDied));
        }
    }

    [Fact]
    public void TheGiantKnocksEnemiesDownAndMightyMuckIsNotCaught()
    {
        using (var run = GameRun.ToMain())
        {
            Level(run);
            run.Eval(() =>
            {
                Enemy<NPC_WelkGuard>(new Vector3(0f, 0f, 4.5f), Vector3.back);
                // The Guardamaton stands 4.5 units to the left and faces +x, toward the critter.
                Enemy<NPC_Guardamaton>(new Vector3(-4.5f, 0f, 0f), Vector3.right);
                return "";
            });
            run.Do("ActivateCrystalPower", "wait 0.5");
            // Both enemies are hit within 0.5 s: the guard plays knockdown and the Guardamaton
            // death, EnemiesDefeated is 2 and the critter is alive.
            Assert.Equal("knockdown death 2 False", run.Eval(() => Guard().GetComponent<Animation>().playing + " " + UnityEngine.Object.FindObjectsOfType<NPC_Guardamaton>()[0].GetComponent<Animation>().playing
                + " " + CritterEscape.EnemiesDefeated + " " + Player.Object.HasDied));
            run.Do("wait 2");
            // Two seconds later neither enemy remains among the CEEnemy objects.
            Assert.Equal("0", run.Eval(() => UnityEngine.Object.FindObjectsOfType<CEEnemy>().Length.ToString()));

            // The turret still sees MightyMuck and fires, but cannot catch it.
            run.Eval(() =>
            {
                // The turret is 6 ahead and faces back at the critter; it fires with the default
                // LaserBlast Speed, unlike the faster one set in the turret fact.
                NPC_TCB3 turret = Enemy<NPC_TCB3>(new Vector3(0f, 0f, 6f), Vector3.back);
                turret.LaserBlastPrefab = TestHost.Prefab("LaserBlast", () => new GameObject("LaserBlast").AddComponent<LaserBlast>().gameObject);
                return "";
            });
            run.Do("ActivateMightyMuck", "wait 1");
            // The turret counts one sighting, but the critter is not killed.
            Assert.Equal("1 False", run.Eval(() => CritterEscape.TimesSeenByEnemies + " " + Player.Object.HasDied));
        }
    }

    [Fact]
    public void CostumeNineIsSuspectedThreeTimesBeforeTheAlertAndCostumeEightOnlyPuzzlesTheScientist()
    {
        using (var run = GameRun.ToMain())
        {
            run.Eval(() => { Player.ActiveCostume = 9; return ""; });
            Level(run);
            run.Eval(() => { Enemy<NPC_WelkGuard>(new Vector3(0f, 0f, 4.5f), Vector3.back); return ""; });
            run.Do("wait 0.4");
            // At 0.4 s costume 9 makes the guard play confused without counting a sighting.
            Assert.Equal("confused 0", run.Eval(() => Guard().GetComponent<Animation>().playing + " " + CritterEscape.TimesSeenByEnemies));
            run.Do("wait 0.8");
            // By 1.2 s the guard has counted one sighting and targets the critter.
            Assert.Equal("1 True", run.Eval(() => CritterEscape.TimesSeenByEnemies + " " + (Guard().Target == Player.Object)));

            run.Eval(() => { Player.ActiveCostume = 8; return ""; });
            Level(run);
            // The scientist's remote renderer starts disabled, so the later check shows it was
            // never raised.
            run.Eval(() => { Enemy<NPC_WelkScientist>(new Vector3(0f, 0f, 4.5f), Vector3.back).remote.AddComponent<MeshRenderer>().enabled = false; return ""; });
            run.Do("wait 0.5");
            Assert.Equal("confused", run.Eval(() => Scientist().GetComponent<Animation>().playing));
            run.Do("wait 4");
            // After 4.5 s in all, costume 8 has caused no alarm and no sighting, and the remote is
            // still hidden.
            Assert.Equal("0 0 False", run.Eval(() => CritterEscape.AlarmDuration + " " + CritterEscape.TimesSeenByEnemies + " " + Scientist().remote.GetComponent<Renderer>().enabled));
        }
    }

    [Fact]
    public void CostumeNinesShorterSightEndsWithTheCostume()
    {
        using (var run = GameRun.ToMain())
        {
            // Worn in one level, another costume equipped for the next: a scientist 19 units ahead (its sight is 20) sees the critter.
            run.Eval(() => { Player.ActiveCostume = 9; return ""; });
            Level(run);
            run.Eval(() => { Player.ActiveCostume = 0; return ""; });
            Level(run);
            // The scientist stands 19 units ahead, facing back at the critter; an attack shows
            // that the full sight range holds in this second level.
            run.Eval(() => { Enemy<NPC_WelkScientist>(new Vector3(0f, 0f, 19f), Vector3.back).remote.AddComponent<MeshRenderer>(); return ""; });
            run.Do("wait 1");
            Assert.Equal("attack", run.Eval(() => Scientist().GetComponent<Animation>().playing));

            // Changed from 9 to 0 within a level.
            Level(run);
            run.Eval(() =>
            {
                Player.Object.ActivateCostume(9);
                // The costume is switched directly on the player object, within the same level and
                // without a reload.
                Player.Object.ActivateCostume(0);
                Enemy<NPC_WelkScientist>(new Vector3(0f, 0f, 19f), Vector3.back).remote.AddComponent<MeshRenderer>();
                return "";
            });
            run.Do("wait 1");
            Assert.Equal("attack", run.Eval(() => Scientist().GetComponent<Animation>().playing));
        }
    }

    [Fact]
    public void TrapsKillEnemiesButNotTheTurretAndTheKillsCountTowardTheirCostumes()
    {
        using (var run = GameRun.ToMain())
        {
            run.Eval(() => { Player.ActiveCostume = 5; return ""; });
            Level(run);
            run.Eval(() =>
            {
                // A pit that lights a second later burns those already standing in it.
                Trap_Firepit pit = Trap<Trap_Firepit>(-25f);
                // With a 1 s ActivationDelay, the pit at z -25 lights after the guard and turret
                // standing 26 units behind the critter are already in it.
                pit.ActivationDelay = 1f;
                Enemy<NPC_WelkGuard>(new Vector3(0f, 0f, -26f), Vector3.back);
                NPC_TCB3 turret = Enemy<NPC_TCB3>(new Vector3(2f, 0f, -26f), Vector3.back);
                turret.LaserBlastPrefab = TestHost.Prefab("LaserBlast", () => new GameObject("LaserBlast").AddComponent<LaserBlast>().gameObject);
                Enemy<NPC_Guardamaton>(new Vector3(20f, 0f, 0f), Vector3.right);
                // The grid from Grid is moved to (20, 1.5, 0), into the Guardamaton standing 20
                // units to the side.
                Grid().transform.position = new Vector3(20f, 1.5f, 0f);
                // The scientist stands over the trap door at z 7, facing away, and is expected to
                // melt when the critter steps on the door.
                Enemy<NPC_WelkScientist>(new Vector3(-2f, 0f, 7f), Vector3.left).remote.AddComponent<MeshRenderer>().enabled = false;
                Trap<Trap_TrapDoor>(7f).AnimatedAsset.AddComponent<MeshRenderer>();
                return "";
            });

            // Costume 5 opens the trap door under the scientist without melting.
            run.Do("drag 640 338 640 410 1", "wait 2");
            // One enemy was burned, one zapped and one oozed. The turret survives the pit, and the
            // critter in costume 5 is alive.
            Assert.Equal("1 1 1 1 False", run.Eval(() => CritterEscape.EnemiesBurned + " " + CritterEscape.EnemiesZapped + " " + CritterEscape.EnemiesOozed + " "
                + UnityEngine.Object.FindObjectsOfType<NPC_TCB3>().Length + " " + Player.Object.HasDied));
            // Only three enemies count as defeated: the turret was not killed.
            Assert.Equal("3", run.Eval(() => CritterEscape.EnemiesDefeated.ToString()));

            run.Eval(() => { CritterEscape.LevelCompleted(); return ""; });
            // Costumes 3, 5 and 7 are the ones the facts above show passing the pit, the trap door
            // and the grid. Completing the level records one step toward each.
            Assert.Equal("1 1 1", run.Eval(() => Player.CostumeUnlockProgress(3) + " " + Player.CostumeUnlockProgress(5) + " " + Player.CostumeUnlockProgress(7)));
        }
    }

    #endregion

    /// <summary>Level 7 (chapter 1, no enemies of its own), played: the critter at the start point, the pad 10 units ahead.</summary>
    static void Level(GameRun run)
    {
        run.Eval(() => { CritterEscape.LoadLevel(7); return ""; });
        // The 3 s wait lets the reloaded level run before the fact places anything; facts that
        // reload call Level again and build fresh objects.
        run.Do("wait 3");
    }

    /// <summary>
    /// Each of these returns the first object found. With none present, indexing [0] throws, so
    /// they are only called after the enemy has been made.
    /// </summary>
    static NPC_WelkGuard Guard() { return UnityEngine.Object.FindObjectsOfType<NPC_WelkGuard>()[0]; }
    static NPC_WelkScientist Scientist() { return UnityEngine.Object.FindObjectsOfType<NPC_WelkScientist>()[0]; }
    static NPC_TCB3 Turret() { return UnityEngine.Object.FindObjectsOfType<NPC_TCB3>()[0]; }

    /// <summary>An enemy of the level's scene beside the critter (offset from it, facing the way given): its animated model, the scene's blanks for its art.</summary>
    static T Enemy<T>(Vector3 offset, Vector3 facing) where T : CEEnemy
    {
        // The object is named after the enemy type and placed relative to the critter's current
        // position.
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.position = Player.Object.transform.position + offset;
        // LookRotation points the enemy's forward axis along the given direction, so Vector3.back
        // makes an enemy ahead of the critter face it.
        go.transform.rotation = Quaternion.LookRotation(facing);
        // The Animation is added before T, so it is already on the object when the enemy component
        // is attached.
        go.AddComponent<Animation>();
        T enemy = go.AddComponent<T>();
        EngineHost.FillSceneData(go);
        return enemy;
    }

    /// <summary>A trap of the level's scene: a trigger box across the way at z, harming the critter and the enemies.</summary>
    static T Trap<T>(float z) where T : CETrap
    {
        BoxCollider box = new GameObject(typeof(T).Name).AddComponent<BoxCollider>();
        box.isTrigger = true;
        // The box spans x -3 to 3, y 0.5 to 2.5 and z - 1 to z + 1; for z 5 that is z 4 to 6.
        box.size = new Vector3(6f, 2f, 2f);
        box.transform.position = new Vector3(0f, 1.5f, z);
        T trap = box.gameObject.AddComponent<T>();
        // Both flags are set, so the same trap can harm the critter in the costume facts and the
        // enemies in the kill-count fact.
        trap.AffectsPlayer = trap.AffectsEnemies = true;
        EngineHost.FillSceneData(box.gameObject);
        return trap;
    }

    /// <summary>A fire pit at z 5, burning from the start and for 4 s at a time.</summary>
    static void Pit()
    {
        Trap_Firepit pit = Trap<Trap_Firepit>(5f);
        // With IsActive already true, the pit burns from its first frame.
        pit.IsActive = true;
        pit.ActivationDelay = 4f;
    }

    /// <summary>A laser grid at z 5, on from the start for 5 s, its beams' renderer wired.</summary>
    static Trap_LaserGrid Grid()
    {
        Trap_LaserGrid grid = Trap<Trap_LaserGrid>(5f);
        grid.lasers.AddComponent<MeshRenderer>();
        // An empty Conductors list gives the grid no linked grids.
        grid.Conductors = new System.Collections.Generic.List<Trap_LaserGrid>();
        grid.ActivateOnStart = true;
        grid.Duration = 5f;
        return grid;
    }

    /// <summary>A security camera of the level's scene at the point, facing north, its blinker's materials wired.</summary>
    static void Camera(Vector3 at)
    {
        SecurityCameraScript camera = new GameObject("SecurityCamera").AddComponent<SecurityCameraScript>();
        // No rotation is set, so the camera keeps its identity rotation and faces +z.
        camera.transform.position = at;
        // The blinker's materials are named On and Off so that a check can read which one is
        // showing.
        camera.OnMat = new Material { name = "On" };
        camera.OffMat = new Material { name = "Off" };
        EngineHost.FillSceneData(camera.gameObject);
    }

}
