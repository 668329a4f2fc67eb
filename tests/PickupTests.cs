/*
 * Exercises pickups, power-ups, doors, switches, caged and escaping critters, butterflies and
 * crystal variants inside a live level, with the critter driven by the DPad key scheme. Each test
 * starts a GameRun through DPad and loads a level with CritterEscape.LoadLevel. After a wait it
 * builds objects in code with Place, which makes a trigger box at critter height, and Fill, which
 * blanks the engine-typed fields as a scene would. It then moves the critter with timed key
 * presses. Results come back through Eval, which runs a lambda in the game and returns its string,
 * and through the text of Do("show"), so most checks compare space-joined strings. Static game
 * state such as counters and Player data is read directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Pickups and power-ups, doors and switches, friendly critters and butterflies: each placed beside the critter in a
/// running level as a level scene holds it, the critter walked into it by keys (DPad), and the rules they rest on.
/// </summary>
public class PickupTests
{
    #region Jobs

    /// <summary>
    /// Five pickups are lined up 3 units apart to the critter's left, so one 1.2 s LeftArrow press
    /// walks through all of them in order. Every effect is then read back at once as one joined
    /// string.
    /// </summary>
    [Fact]
    public void CrystalAndPowerUpsAreTakenByWalkingIntoThemAndTheTimedOnesRunOut()
    {
        // DPad returns a GameRun already at UI_Main with the key scheme set. The using block
        // disposes it when the test ends, even if an assertion throws.
        using (var run = DPad())
        {
            // LoadLevel runs inside Eval so it executes in the game. Eval's lambda must return a
            // string, hence the empty return.
            run.Eval(() => { CritterEscape.LoadLevel(9); return ""; });
            // Objects are placed only after this wait, once the level runs. Place's x and z
            // offsets are measured from the critter's start.
            run.Do("wait 3");
            run.Eval(() =>
            {
                // Each Place box is 2 wide. At 3-unit spacing the boxes leave a 1-unit gap, so the
                // critter enters each one separately.
                Fill(Place<Pickup_Taco>(-3, 0));
                Fill(Place<Pickup_Ghost>(-6, 0));
                Fill(Place<Pickup_Gaseous>(-9, 0));
                Fill(Place<Pickup_Lightning>(-12, 0));
                Fill(Place<Pickup_WelkUniform>(-15, 0));
                return "";
            });
            // The 0.1 s wait gives the new triggers a step before the critter moves. The 1.2 s
            // press must carry the critter past x -15, where the last pickup sits.
            Assert.Contains("Picked up crystal", run.Do("wait 0.1", "key LeftArrow 1.2"));
            // Expected, in order: crystal found, stealth on, gaseous on, bonus speed 13, disguise
            // on, no REActor left in the scene, crystal counter 1, and a
            // PickupsCollected/TotalPickups tally of 4/4.
            Assert.Equal("True True True 13 True 0 1 4/4", run.Eval(() => string.Join(" ", CritterEscape.FoundCrystal, Player.Object.StealthMode, Player.Object.GaseousMode,
                Player.Object.BonusSpeed, Player.Object.DisguiseMode, Object.FindObjectsOfType<REActor>().Length, CritterEscape.CrystalsCounter, CritterEscape.PickupsCollected + "/" + CritterEscape.TotalPickups)));

            // The crystal star shows; the ghost lays footprints and wears the hat of the uniform; Risky fails at the first power-up.
            string screen = run.Do("wait 0.2", "show");
            Assert.Contains("Challenge_Crystal [image]", screen);
            Assert.Contains("Challenge_Failed [image]", screen);
            // The "(Clone)" suffix is how Unity names instantiated objects, so these footprints
            // are spawned at runtime by the ghost effect.
            Assert.Contains("StealthFootprint(Clone)", screen);
            Assert.Contains("WelkHat [Renderer]", screen);

            // Eight seconds outlasts the timed effects, so all four modes read off and bonus speed
            // falls back to 0.
            run.Do("wait 8");
            Assert.Equal("False False 0 False", run.Eval(() => string.Join(" ", Player.Object.StealthMode, Player.Object.GaseousMode, Player.Object.BonusSpeed, Player.Object.DisguiseMode)));
            Assert.DoesNotContain("StealthFootprints(Clone)", run.Do("show"));
        }
    }

    /// <summary>
    /// A floor switch is wired to a lab door and to a second plate, and a trigger door and a remote
    /// door stand to the right. Their states are read before, during and after the critter walks
    /// over them.
    /// </summary>
    [Fact]
    public void SwitchDrivesItsDirectorsLabDoorAndFloorPlateAndTriggerAndRemoteDoorsOpen()
    {
        using (var run = DPad())
        {
            run.Eval(() => { CritterEscape.LoadLevel(7); return ""; });
            run.Do("wait 3");
            run.Eval(() =>
            {
                // The door sits 20 left and 4 up in z, off the critter's path, so only the switch
                // can open it.
                Gate_LabDoor door = Fill(Place<Gate_LabDoor>(-20, 4));
                // This plate gets an empty Actors list. When the floor switch drives it, the plate
                // turns its own plane on but forwards to nothing.
                Switch_LabFloor plate = Place<Switch_LabFloor>(-20, -4);
                plate.Actors = new List<REActor>();
                Switch_LabFloor floor = Place<Switch_LabFloor>(-3, 0);
                // The floor switch at -3 is the one the critter steps on. It is set active before
                // Fill.
                floor.IsActive = true;
                // Fill(plate) runs inside the list initializer, so the plate gets its blanks as it
                // is added. The door comes first in the list.
                floor.Actors = new List<REActor> { door, Fill(plate) };
                Fill(floor);
                // Fill returns the script itself, so IsEnabled is set on the filled trigger door.
                Fill(Place<PRO_DoorScript>(4, 0)).IsEnabled = true;
                // The remote door is left at its defaults.
                Fill(Place<PRO_DoorScript_Remote>(9, 0));
                return "";
            });
            run.Do("wait 0.1");
            // Before any step, the door's blocker is active, its pylons sit at local y 0, and both
            // plates are off. Both plates read the same value, so the order FindObjectsOfType
            // returns them in does not matter.
            Assert.Equal("True 0 False False", run.Eval(() => string.Join(" ", Find<Gate_LabDoor>().bCollider.activeSelf, Find<Gate_LabDoor>().Pylons.localPosition.y,
                string.Join(" ", Object.FindObjectsOfType<Switch_LabFloor>().Select(p => p.TogglePlaneOn.enabled)))));

            // Onto the floor switch: the lab door opens (its blocker gone, the pylons down) and both plates turn on.
            run.Do("key LeftArrow 0.2", "wait 0.5");
            // Once opened, the blocker is off and the pylons sit at local y -4.5. Both plates now
            // read True.
            Assert.Equal("False -4.5 True True", run.Eval(() => string.Join(" ", Find<Gate_LabDoor>().bCollider.activeSelf, Find<Gate_LabDoor>().Pylons.localPosition.y,
                string.Join(" ", Object.FindObjectsOfType<Switch_LabFloor>().Select(p => p.TogglePlaneOn.enabled)))));

            // The trigger door is open while the critter stands in it; the remote door opens at the first entry only.
            run.Do("key RightArrow 0.5", "wait 0.5");
            // An open door's Target sits at local x -6 and a shut one at 0. Standing in the
            // trigger door's box at x 4, that door reads -6 while the remote door at 9 is still 0.
            Assert.Equal("-6 0", run.Eval(() => Find<PRO_DoorScript>().Target.localPosition.x + " " + Find<PRO_DoorScript_Remote>().Target.localPosition.x));
            run.Do("key RightArrow 0.3", "wait 0.5");
            // Further right, inside the remote door's box at 9: the trigger door has closed behind
            // the critter and the remote door is open.
            Assert.Equal("0 -6", run.Eval(() => Find<PRO_DoorScript>().Target.localPosition.x + " " + Find<PRO_DoorScript_Remote>().Target.localPosition.x));
            run.Do("key RightArrow 0.2", "key LeftArrow 0.2", "wait 0.5");
            // Stepping out and back in leaves the remote door at -6. The critter's x of 9 shows it
            // is back inside that box.
            Assert.Equal("-6 9", run.Eval(() => Find<PRO_DoorScript_Remote>().Target.localPosition.x + " " + Player.Object.transform.position.x));
        }
    }

    /// <summary>
    /// A lab door whose blocker is given a solid 1 by 2 by 4 box stops the critter. After
    /// OnActivate, the same walk carries it through.
    /// </summary>
    [Fact]
    public void AClosedLabDoorStopsTheCritterAndAnOpenOneLetsItPass()
    {
        using (var run = DPad())
        {
            run.Eval(() => { CritterEscape.LoadLevel(7); return ""; });
            run.Do("wait 3");
            // bCollider is a GameObject once filled, so AddComponent gives the blocker a
            // non-trigger box collider that the critter's controller collides with.
            run.Eval(() => { Fill(Place<Gate_LabDoor>(-4, 0)).bCollider.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 4f); return ""; });
            run.Do("wait 0.1", "key LeftArrow 0.5");
            // The door is at x -4 and the box is 1 wide, so its near face is at -3.5. The rounded
            // x of -3 shows the critter stopped just short of it.
            Assert.Equal("-3", run.Eval(() => Mathf.Round(Player.Object.transform.position.x).ToString()));
            // OnActivate is called directly with a null argument, opening the door with no switch
            // involved.
            run.Eval(() => { Find<Gate_LabDoor>().OnActivate(null); return ""; });
            run.Do("wait 0.1", "key LeftArrow 0.5");
            // An x beyond -8 means the critter passed the door at -4 within the 0.5 s press.
            Assert.Equal("True", run.Eval(() => (Player.Object.transform.position.x < -8f).ToString()));
        }
    }

    /// <summary>
    /// A caged critter to the left and an escaping critter heading for a FinishPoint are set up.
    /// The cage is then broken and the critter walks onto the pad.
    /// </summary>
    [Fact]
    public void CagedCritterFreedFollowsAndCountsAndTheEscapingCritterRunsToTheFinishPoint()
    {
        using (var run = DPad())
        {
            run.Eval(() => { CritterEscape.LoadLevel(10); return ""; });
            // Level 10 takes a longer wait, an OnTapped and one more second before anything is
            // placed.
            run.Do("wait 5", "OnTapped", "wait 1");
            run.Eval(() =>
            {
                Cage(-3, 0);
                // The finish point is tagged FinishPoint and sits at z -15, 12 units past the
                // escaping critter's start at z -3.
                GameObject finish = new GameObject("FinishPoint") { tag = "FinishPoint" };
                finish.transform.position = new Vector3(0f, 0f, -15f);
                NPC_EscapingCritter escaping = Critter<NPC_EscapingCritter>(new Vector3(0f, 1f, -3f));
                // CachedModel is pointed at the Model child that Critter built, because the next
                // checks read that model's Animation.
                escaping.CachedModel = escaping.transform.Find("Model").gameObject;
                Fill(escaping);
                return "";
            });
            // With one cage placed and none broken, progress reads 0/1.
            Assert.Contains("Challenge_Progress \"0/1\"", run.Do("wait 0.5", "show"));
            // The escaping critter is already playing its run clip before the player critter
            // moves.
            Assert.Equal("run", run.Eval(() => Find<NPC_EscapingCritter>().CachedModel.GetComponent<Animation>().playing));

            // The cage breaks and the critter in it comes out and follows; the escaping one is gone at the finish point.
            run.Do("key LeftArrow 0.2", "wait 0.5");
            Assert.Contains("Challenge_Progress \"1/1\"", run.Do("show"));
            // Expected: the broken cage's renderer, hidden by Cage, is now shown; SealedCage is
            // null; one NPC_RescuedCritter has been spawned from the prefab; and the escaping
            // critter is destroyed after reaching the finish point.
            Assert.Equal("True False 1 True", run.Eval(() => string.Join(" ", Find<Pickup_CagedCritter>().BrokenCage.GetComponent<Renderer>().enabled,
                Find<Pickup_CagedCritter>().SealedCage != null, Object.FindObjectsOfType<NPC_RescuedCritter>().Length, Find<NPC_EscapingCritter>() == null)));
            run.Do("key RightArrow 0.2", "wait 1");
            // After the critter moves right, the rescued one must be within 3 units of it, so it
            // has followed.
            Assert.Equal("True", run.Eval(() => ((Find<NPC_RescuedCritter>().transform.position - Player.Object.transform.position).magnitude < 3f).ToString()));

            // On the pad with every caged critter rescued and none lost: escaped and Heroic done (bits 1 and 4), costume 11 counts it.
            run.Do("key UpArrow 0.7");
            Assert.Equal("5 1 1", run.Eval(() => string.Join(" ", Player.Levels.Find(l => l.Id == 10).Progress, Player.Data.TotalChallengesCompleted, Player.CostumeUnlockProgress(11))));
        }
    }

    /// <summary>
    /// A spawner fills its box with butterflies over time. They settle when far from the critter
    /// and flee when it comes near. One caught turns into costume 4 progress once the level is
    /// left.
    /// </summary>
    [Fact]
    public void ButterfliesSpawnInTheirBoxFleeAndACatchBecomesCostumeFourProgress()
    {
        using (var run = DPad())
        {
            run.Eval(() => { CritterEscape.LoadLevel(138); return ""; });
            run.Do("wait 3");
            // The spawner is built in code rather than placed. It gets the Butterfly prefab, a cap
            // of 3 butterflies and a 1.4 s activation delay.
            run.Eval(() => { Fill(new GameObject("Spawner").AddComponent<ButterflySpawnerScript>()).SpawnPrefab = Butterfly(); Find<ButterflySpawnerScript>().MaxButterflies = 3; Find<ButterflySpawnerScript>().ActivationDelay = 1.4f; return ""; });
            run.Do("wait 2.3");
            // At 2.3 s, past the 1.4 s delay, exactly one butterfly has appeared.
            Assert.Equal("1", run.Eval(() => Object.FindObjectsOfType<ButterflyController>().Length.ToString()));
            run.Do("wait 2.2");
            // At 4.5 s in all there are three, each inside x -25.4 to 43.4 and z -15.4 to 33.4.
            Assert.Equal("3 True", run.Eval(() => Object.FindObjectsOfType<ButterflyController>().Length + " " + Object.FindObjectsOfType<ButterflyController>().All(b =>
                b.transform.position.x > -25.4f && b.transform.position.x < 43.4f && b.transform.position.z > -15.4f && b.transform.position.z < 33.4f)));

            // Away from the critter they settle on the ground; one brought beside the critter flies off, the critter runs after it and its hand catches it.
            run.Eval(() => { int i = 0; foreach (ButterflyController b in Object.FindObjectsOfType<ButterflyController>()) b.transform.position = new Vector3(20f + 5f * i++, 7f, 20f); return ""; });
            // After being moved to x 20, 25 and 30 at z 20 and y 7, far from the critter, they get
            // 8 s to come down and settle.
            run.Do("wait 8");
            // Only the first one Find returns is brought to x -3, z 0, keeping its height, beside
            // the critter's start.
            run.Eval(() => { Find<ButterflyController>().transform.position = new Vector3(-3f, Find<ButterflyController>().transform.position.y, 0f); return ""; });
            run.Do("wait 0.3");
            // After 0.3 s it has fled left past -3.5, and no butterfly has been caught yet.
            Assert.Equal("True 0", run.Eval(() => (Find<ButterflyController>().transform.position.x < -3.5f) + " " + Player.Data.TotalButterfliesCollected));
            run.Do("key LeftArrow 0.5");
            // Running left for 0.5 s, the critter's hand catches it: one collected and two
            // butterflies left.
            Assert.Equal("1 2", run.Eval(() => Player.Data.TotalButterfliesCollected + " " + Object.FindObjectsOfType<ButterflyController>().Length));
            // This challenge shows a bare count with no total.
            Assert.Contains("Challenge_Progress \"1\"", run.Do("show"));

            // Leaving the level turns the count into costume 4's progress, saved.
            Assert.Contains("Saving data for container [data]", run.Do("OnButtonTapped_Forfeit", "wait 1"));
            // run.Scene is read outside Eval. The forfeit lands on UI_ChapterSelect with costume 4
            // at the one catch.
            Assert.Equal("UI_ChapterSelect 1", run.Scene + " " + run.Eval(() => Player.CostumeUnlockProgress(4).ToString()));
        }
    }

    #endregion

    #region Rules

    /// <summary>
    /// Hidden crystals stay invisible and untouchable until the goggles are on. A present bursts
    /// into crystals from a prefab built here.
    /// </summary>
    [Fact]
    public void HiddenCrystalsShowOnlyUnderTheGogglesAndAPresentBurstsIntoCrystalsThatPopNearTheCritter()
    {
        using (var run = DPad())
        {
            run.Eval(() => { CritterEscape.LoadLevel(7); return ""; });
            run.Do("wait 3");
            run.Eval(() =>
            {
                Pickup_TacoG hidden = Place<Pickup_TacoG>(-3, 0);
                // Place adds no renderer, so a MeshRenderer is added before Fill to give the
                // hidden crystal one to switch off.
                hidden.gameObject.AddComponent<MeshRenderer>();
                Fill(hidden);
                Pickup_Present present = Place<Pickup_Present>(3, 0);
                // TestHost.Prefab takes a name and a builder that returns the root GameObject. The
                // Pickup_TacoR sits on a child named Taco, so the burst is counted both by that
                // type and by the root's Crystal(Clone) name.
                present.CrystalPrefab = TestHost.Prefab("Crystal", () =>
                {
                    GameObject crystal = new GameObject("Crystal");
                    new GameObject("Taco").AddComponent<Pickup_TacoR>().transform.SetParent(crystal.transform, false);
                    return crystal;
                });
                Fill(present);
                return "";
            });
            run.Do("wait 0.1", "key LeftArrow 0.2", "key RightArrow 0.2");
            // Walking left over the hidden crystal and back took nothing. Expected: one hidden
            // crystal and one present counted, the hidden one's renderer and CachedCollider both
            // off, and one entry in the static HiddenCrystals list.
            Assert.Equal("1 1 False False 1", run.Eval(() => string.Join(" ", CritterEscape.HiddenCrystalsCounter, CritterEscape.PresentsCounter,
                Find<Pickup_TacoG>().GetComponent<Renderer>().enabled, Find<Pickup_TacoG>().CachedCollider.enabled, Pickup_TacoG.HiddenCrystals.Count)));

            // CrystalGogglesActivated is static and is called with no instance. The crystal's
            // renderer reads on afterwards.
            run.Eval(() => { Pickup_TacoG.CrystalGogglesActivated(); return ""; });
            Assert.Equal("True", run.Eval(() => Find<Pickup_TacoG>().GetComponent<Renderer>().enabled.ToString()));
            run.Do("key LeftArrow 0.2", "wait 0.5");
            // Once visible, the crystal is taken: the object is destroyed and its HiddenCrystals
            // entry removed.
            Assert.Equal("True 0", run.Eval(() => (Find<Pickup_TacoG>() == null) + " " + Pickup_TacoG.HiddenCrystals.Count));

            // The present bursts: five crystals 0.2 s apart, each popping once the critter is within 4 units.
            run.Do("key RightArrow 0.4", "wait 0.3");
            // Some Pickup_TacoR crystals are already out 0.3 s after the present is reached.
            Assert.Equal("True", run.Eval(() => (Object.FindObjectsOfType<Pickup_TacoR>().Length > 0).ToString()));
            run.Do("wait 2");
            // Two seconds more covers all five bursts, 0.2 s apart: the present is gone and no
            // Crystal(Clone) remains, each having popped near the critter.
            Assert.Equal("True 0", run.Eval(() => (Find<Pickup_Present>() == null) + " " + GameObject.FindObjectsOfType<Transform>().Count(t => t.name == "Crystal(Clone)")));
        }
    }

    [Fact]
    public void BonusCrystalsCountAndTheLastHeldUpEndsTheLevel()
    {
        using (var run = DPad())
        {
            run.Eval(() => { CritterEscape.LoadLevel(109); return ""; });
            run.Do("wait 3");
            // Two bonus crystals at -3 and -6, so each 0.2 s press takes one.
            run.Eval(() => { Fill(Place<BonusTaco>(-3, 0)); Fill(Place<BonusTaco>(-6, 0)); return ""; });
            run.Do("wait 0.1", "key LeftArrow 0.2");
            Assert.Contains("Challenge_Progress \"1/2\"", run.Do("show"));

            // The second press's output is kept so that two messages can be checked in it: the
            // last crystal is announced, but the level is not yet complete.
            string last = run.Do("key LeftArrow 0.2");
            Assert.Contains("Last Crystal Was Collected", last);
            Assert.DoesNotContain("Level Completed!", last);
            // During the hold-up, gameplay stops, the crystal is reparented under TriforceBone,
            // and the critter's model plays triforce.
            Assert.Equal("False TriforceBone triforce", run.Eval(() => string.Join(" ", CritterEscape.GameplayActive, Find<BonusTaco>().transform.parent.name,
                Player.Object.transform.Find("Critter").GetComponent<Animation>().playing)));

            // Chapter 5 after the hold-up: complete, back to the level select.
            Assert.Contains("Level Completed!", run.Do("wait 3"));
            run.Do("wait 1.5");
            // After 1.5 s more, the scene is UI_LevelSelect and level 109's progress is 1.
            Assert.Equal("UI_LevelSelect 1", run.Scene + " " + run.Eval(() => Player.Levels.Find(l => l.Id == 109).Progress.ToString()));
        }
    }

    [Fact]
    public void PrologueCrystalsShareOneCounterAndTheLastOrTheMarkerEndsTheStep()
    {
        using (var run = DPad())
        {
            // Both the prologue step and chapter 0 are set first, and LoadLevel is then given
            // Player.CurrentLevel.
            run.Eval(() => { CritterEscape.CurrentPrologueLevel = 2; Player.CurrentChapter = 0; CritterEscape.LoadLevel(Player.CurrentLevel); return ""; });
            run.Do("wait 5", "OnTapped", "wait 1");
            // Three crystals share one counter: a red one at -3 marked isPrologueCrystal, and a
            // ProTaco at each of -6 and 3.
            run.Eval(() => { Fill(Place<Pickup_RedCrystal>(-3, 0)).isPrologueCrystal = true; Fill(Place<ProTaco>(-6, 0)); Fill(Place<ProTaco>(3, 0)); return ""; });
            run.Do("wait 0.1");
            // The shared counter reads 3 once all three are filled.
            Assert.Equal("3", run.Eval(() => CritterEscape.PrologueCrystalsCounter.ToString()));

            // A crystal that is not the last is gone and leaves its poof.
            run.Do("key RightArrow 0.2");
            // Going right first takes the ProTaco at 3: the counter drops to 2 and a Poof(Clone)
            // is left.
            Assert.Equal("2 True", run.Eval(() => CritterEscape.PrologueCrystalsCounter + " " + (GameObject.Find("Poof(Clone)") != null)));
            run.Do("key LeftArrow 0.2");

            // The red one leaves one; the crystal taken last is held up, then step 3 starts.
            run.Do("key LeftArrow 0.2");
            // The red crystal at -3 drops the counter to 1 and also switches on HulkMode.
            Assert.Equal("1 True", run.Eval(() => CritterEscape.PrologueCrystalsCounter + " " + Player.Object.HulkMode));
            run.Do("key LeftArrow 0.2");
            // The ProTaco at -6 is taken last. The counter is 0, the crystal is held up under
            // TriforceBone, and the step stays 2 until completion.
            Assert.Equal("0 TriforceBone 2", run.Eval(() => CritterEscape.PrologueCrystalsCounter + " " + Find<ProTaco>().transform.parent.name + " " + CritterEscape.CurrentPrologueLevel));
            Assert.Contains("Level Completed!", run.Do("wait 3.1"));
            // After Level Completed, the prologue step has moved on to 3.
            Assert.Equal("3", run.Eval(() => CritterEscape.CurrentPrologueLevel.ToString()));

            // Step 3's completion marker: held up, gameplay stops, then the prologue is done and chapter 1 starts with its comic.
            run.Do("wait 5", "OnTapped", "wait 1");
            // The marker gets IsPrologueCompletionMarker and an empty Children list before Fill.
            run.Eval(() => { TrailMarkerScript marker = Place<TrailMarkerScript>(-3, 0); marker.IsPrologueCompletionMarker = true; marker.Children = new List<GameObject>(); Fill(marker); return ""; });
            run.Do("wait 0.1");
            // Set off by another object first, it still waits for the critter.
            run.Eval(() => { Find<TrailMarkerScript>().Activate(new GameObject("Guard")); return ""; });
            run.Do("key LeftArrow 0.2");
            // Only the critter's entry sets off the hold-up: gameplay stops and a GrabParticle
            // clone is parented under HoldUpTarget.
            Assert.Equal("False HoldUpTarget", run.Eval(() => CritterEscape.GameplayActive + " " + GameObject.Find("GrabParticle(Clone)").transform.parent.name));
            run.Do("wait 3.1");
            // After 3.1 s, chapter 0 counts as completed and CurrentLevel is 1.
            Assert.Equal("True 1", run.Eval(() => Player.LevelCompleted(0) + " " + Player.CurrentLevel));
            Assert.Contains("Comic [image comic_2]", run.Do("wait 1", "show"));
        }
    }

    [Fact]
    public void SecretItemIsSavedAtOnceHeldUpAndKeptAfterARestart()
    {
        // data carries the run's data path out of the first using block, so a second run can start
        // from the same saved files.
        string data;
        using (var run = DPad())
        {
            run.Eval(() => { CritterEscape.LoadLevel(7); return ""; });
            run.Do("wait 3");
            data = run.DataPath;
            // Resting on the floor, which is no moving body: only the critter's entry counts.
            run.Eval(() => { SecretItemScript item = Place<SecretItemScript>(-3, 0); item.ID = 2; item.transform.position = new Vector3(-3f, 0.5f, 0f); return ""; });
            // A moving body that is no player passes through it first.
            run.Eval(() => { GameObject bolt = new GameObject("Bolt"); bolt.AddComponent<Rigidbody>(); bolt.AddComponent<BoxCollider>().isTrigger = true; bolt.transform.position = new Vector3(-3f, 0.5f, 0f); return ""; });
            // The bolt stays 0.1 s, long enough to overlap the item, and is destroyed before the
            // critter arrives.
            run.Do("wait 0.1");
            run.Eval(() => { Object.Destroy(GameObject.Find("Bolt")); return ""; });
            // The save message appears within the same press that reaches the item, so saving
            // happens on entry.
            Assert.Contains("Saving data for container [data]", run.Do("wait 0.1", "key LeftArrow 0.2"));
            // Item 2 is owned, the item is held up under TriforceBone, and critter speed is 0
            // while it is held.
            Assert.Equal("True TriforceBone 0", run.Eval(() => Player.HasItem(2) + " " + Find<SecretItemScript>().transform.parent.name + " " + Player.Object.Speed));
            // The camera holds its close-up of the critter (zoom 1.7, offset 5 up) for the hold-up, then eases back.
            run.Do("wait 1");
            // Zoom is rounded to one decimal place (times 10, rounded, divided by 10) so it can be
            // compared to 1.7.
            Assert.Equal("1.7 5", run.Eval(() => Mathf.Round(CritterEscape.CameraController.zoom * 10f) / 10f + " " + CritterEscape.CameraController.offset.y));
            run.Do("wait 2.1");
            // After the hold-up, the item object is gone, speed is back to 15 and zoom has eased
            // to 2.
            Assert.Equal("True 15 2", run.Eval(() => (Find<SecretItemScript>() == null) + " " + Player.Object.Speed + " " + Mathf.Round(CritterEscape.CameraController.zoom * 10f) / 10f));
        }
        // ToMain with the saved path starts a fresh run from that data.
        using (var again = GameRun.ToMain(data))
        {
            // Item 2 persists and item 1, never taken, stays unowned.
            Assert.Equal("False True", again.Eval(() => Player.HasItem(1) + " " + Player.HasItem(2)));
        }
    }

    [Fact]
    public void OnlyTheGiantFormOfARedCrystalBreaksTheCrackAndWhacksTheDummyAndItRunsOut()
    {
        using (var run = DPad())
        {
            run.Eval(() => { CritterEscape.LoadLevel(7); return ""; });
            run.Do("wait 3");
            run.Eval(() =>
            {
                // Part gives each piece a MeshRenderer so its enabled flag can be read later.
                CrackInTheWallScript crack = Place<CrackInTheWallScript>(-3, 0);
                crack.Barrier = Part(crack, "Barrier");
                crack.Ceiling = Part(crack, "Ceiling");
                crack.CrackInTheWall = Part(crack, "CrackInTheWall");
                crack.Wall = Part(crack, "Wall");
                crack.Rubble = Part(crack, "Rubble");
                crack.BrokenWall = new GameObject("BrokenWall");
                crack.BrokenWall.transform.SetParent(crack.transform, false);
                // BrokenWall has one child, Piece, whose renderer is what GetComponentInChildren
                // finds.
                Part(crack.BrokenWall.transform, "Piece");
                Fill(crack);
                // The dummy sits at z -3, off the line the critter walks along. It gets an
                // Animation so the whack can be read.
                Fill(Place<TargetDummyScript>(0, -3)).gameObject.AddComponent<Animation>();
                Fill(Place<Pickup_RedCrystal>(3, 0));
                return "";
            });
            run.Do("wait 0.1", "key LeftArrow 0.2", "wait 0.5");
            // In normal form the crack holds: Barrier present, Wall shown, Rubble and BrokenWall
            // hidden, dummy still. The dummy's empty playing value leaves the trailing space.
            Assert.Equal("False True False False ", run.Eval(() => string.Join(" ", Find<CrackInTheWallScript>().Barrier == null, Find<CrackInTheWallScript>().Wall.GetComponent<Renderer>().enabled,
                Find<CrackInTheWallScript>().Rubble.GetComponent<Renderer>().enabled, Find<CrackInTheWallScript>().BrokenWall.GetComponentInChildren<Renderer>().enabled, Find<TargetDummyScript>().GetComponent<Animation>().playing)));

            // The red crystal's giant form: the dummy beside it is whacked, and the crack breaks when it is entered again.
            run.Do("key RightArrow 0.4", "wait 0.5");
            // Taking the red crystal at 3 turns on HulkMode. The dummy plays Take 001 and gets a
            // pHulkHit clone.
            Assert.Equal("True Take 001 True", run.Eval(() => Player.Object.HulkMode + " " + Find<TargetDummyScript>().GetComponent<Animation>().playing + " " + (Find<TargetDummyScript>().transform.Find("pHulkHit(Clone)") != null)));
            run.Do("key LeftArrow 0.4", "wait 0.1");
            // Entered again in giant form, the crack breaks: Barrier destroyed, Wall hidden,
            // Rubble and the broken piece shown, and a ShatterParticle clone placed under it.
            Assert.Equal("True False True True True", run.Eval(() => string.Join(" ", Find<CrackInTheWallScript>().Barrier == null, Find<CrackInTheWallScript>().Wall.GetComponent<Renderer>().enabled,
                Find<CrackInTheWallScript>().Rubble.GetComponent<Renderer>().enabled, Find<CrackInTheWallScript>().BrokenWall.GetComponentInChildren<Renderer>().enabled, Find<CrackInTheWallScript>().transform.Find("ShatterParticle(Clone)") != null)));

            // About 5.5 s, then it shrinks back into the critter.
            run.Do("wait 7");
            // Seven seconds outlasts the form. HulkMode is off, the critter's own renderer is back
            // on and the Hulk/Body renderer is off.
            Assert.Equal("False True False", run.Eval(() => string.Join(" ", Player.Object.HulkMode, Player.Object.PrimaryCritterRenderer.enabled, Player.Object.transform.Find("Hulk/Body").GetComponent<Renderer>().enabled)));
        }
    }

    [Fact]
    public void UberCrystalsGiantFormAndAlarmLastAndTheGiantTakesButterfliesWithoutTheHand()
    {
        using (var run = DPad())
        {
            run.Eval(() => { CritterEscape.LoadLevel(138); return ""; });
            run.Do("wait 3");
            run.Eval(() => { Fill(Place<Pickup_UberCrystal>(-3, 0)); return ""; });
            run.Do("wait 0.1", "key LeftArrow 0.2", "wait 10");
            // Ten seconds after the take, all three still hold: HulkMode on, AlarmDuration above
            // 1e30, and the alarm overlay visible.
            Assert.Equal("True True True", run.Eval(() => string.Join(" ", Player.Object.HulkMode, CritterEscape.AlarmDuration > 1e30f, HUD.instance.Overlay_Alarm.color.a > 0f)));

            // A butterfly touching the giant's body (above the hand) is taken; with Mighty Muck a poof is left where it was.
            run.Eval(() => { ((GameObject)Object.Instantiate(Butterfly())).transform.position = new Vector3(20f, 1f, 0f); return ""; });
            run.Do("wait 0.1");
            // The butterfly spawns far off at x 20 and is then moved to x -3 at y 2.3, into the
            // giant's body above the hand.
            run.Eval(() => { Find<ButterflyController>().transform.position = new Vector3(-3f, 2.3f, 0f); return ""; });
            run.Do("wait 0.1");
            // One butterfly is caught and none is left.
            Assert.Equal("1 0", run.Eval(() => Player.Data.TotalButterfliesCollected + " " + Object.FindObjectsOfType<ButterflyController>().Length));
            run.Eval(() =>
            {
                // With Mighty Muck on, a second butterfly is brought in the same way.
                Player.Object.ActivateMightyMuck();
                ((GameObject)Object.Instantiate(Butterfly())).transform.position = new Vector3(20f, 1f, 0f);
                return "";
            });
            run.Do("wait 0.1");
            run.Eval(() => { Find<ButterflyController>().transform.position = new Vector3(-3f, 2.3f, 0f); return ""; });
            run.Do("wait 0.1");
            // The total reaches 2. A poof is counted as a DestroyAfterDelay with no parent, which
            // leaves out ones attached to other objects.
            Assert.Equal("2 1", run.Eval(() => Player.Data.TotalButterfliesCollected + " " + Object.FindObjectsOfType<DestroyAfterDelay>().Count(p => p.transform.parent == null)));
        }
    }

    [Fact]
    public void RescuedCritterDyingCountsAsLostAndFailsHeroicUnlessMightyMuck()
    {
        using (var run = DPad())
        {
            run.Eval(() => { CritterEscape.LoadLevel(10); return ""; });
            run.Do("wait 5", "OnTapped", "wait 1");
            // Two cages, at -3 and -6.
            run.Eval(() => { Cage(-3, 0); Cage(-6, 0); return ""; });
            // The 0.2 s press reaches only the first cage.
            run.Do("wait 0.1", "key LeftArrow 0.2", "wait 0.5");
            // Burn is called directly on the rescued critter, which fails the challenge.
            run.Eval(() => { Find<NPC_RescuedCritter>().Burn(); return ""; });
            Assert.Contains("Challenge_Failed [image]", run.Do("wait 0.5", "show"));
            // Rescued 1, lost 1, trapped 2: the burned critter still counts as rescued.
            Assert.Equal("1 1 2", run.Eval(() => CritterEscape.RescuedCritters + " " + CritterEscape.LostCritters + " " + CritterEscape.TrappedCritters));
            run.Do("wait 2");
            // Two seconds later the burned critter has been removed.
            Assert.Equal("0", run.Eval(() => Object.FindObjectsOfType<NPC_RescuedCritter>().Length.ToString()));

            // The second press breaks the cage at -6.
            run.Do("key LeftArrow 0.2", "wait 0.5");
            // Slice then Die are called with Mighty Muck active.
            run.Eval(() => { Player.Object.ActivateMightyMuck(); Find<NPC_RescuedCritter>().Slice(); Find<NPC_RescuedCritter>().Die(); return ""; });
            run.Do("wait 2.5");
            // Rescued becomes 2, lost stays 1, and one rescued critter remains, so this death was
            // not counted as a loss.
            Assert.Equal("2 1 1", run.Eval(() => CritterEscape.RescuedCritters + " " + CritterEscape.LostCritters + " " + Object.FindObjectsOfType<NPC_RescuedCritter>().Length));
        }
    }

    [Fact]
    public void ConductedSwitchForwardsEveryOtherEntryAndAnInactiveOneIgnoresTheCritter()
    {
        using (var run = DPad())
        {
            run.Eval(() => { CritterEscape.LoadLevel(7); return ""; });
            run.Do("wait 3");
            run.Eval(() =>
            {
                CESwitch conducted = Place<CESwitch>(-3, 0);
                // A chained assignment sets both IsActive and RequiresConductor to true.
                conducted.IsActive = conducted.RequiresConductor = true;
                conducted.Actors = new List<REActor> { Fill(Place<Gate_LabDoor>(-20, 4)) };
                // The second switch, at 3, keeps its default IsActive and is never passed to Fill.
                // Each switch drives its own lab door, 20 units to its side.
                Place<CESwitch>(3, 0).Actors = new List<REActor> { Fill(Place<Gate_LabDoor>(20, 4)) };
                return "";
            });
            run.Do("wait 0.1", "key LeftArrow 0.2", "key RightArrow 0.2");
            // After the first pass over both switches, neither door is active.
            Assert.Equal("False False", run.Eval(() => string.Join(" ", Object.FindObjectsOfType<Gate_LabDoor>().Select(d => d.IsActive))));
            run.Do("key LeftArrow 0.2", "key RightArrow 0.4");
            // After the second entry into the conducted switch, one door reads True and the other
            // stays False.
            Assert.Equal("True False", run.Eval(() => string.Join(" ", Object.FindObjectsOfType<Gate_LabDoor>().Select(d => d.IsActive))));
        }
    }

    [Fact]
    public void CrystalCountsTowardCostumeFifteenOnlyTheFirstTimeAndIsThenDrawnPlain()
    {
        using (var run = DPad())
        {
            run.Eval(() => { CritterEscape.LoadLevel(7); return ""; });
            run.Do("wait 3");
            // The same level 7 crystal run is played twice, and the level is reloaded between
            // plays.
            for (int play = 0; play < 2; play++)
            {
                run.Eval(() => { Fill(Place<Pickup_Taco>(-3, 0)).gameObject.AddComponent<MeshRenderer>(); return ""; });
                run.Do("wait 0.1");
                // ?? "" maps a null material name to an empty string. The first play expects no
                // material name, the second Unlit_Atlas_Crystal.
                Assert.Equal(play == 0 ? "" : "Unlit_Atlas_Crystal", run.Eval(() => Find<Pickup_Taco>().GetComponent<Renderer>().material.name ?? ""));
                // The critter takes the crystal, comes back, and walks up for 0.7 s to end the
                // level.
                run.Do("key LeftArrow 0.2", "key RightArrow 0.2", "key UpArrow 0.7");
                // Both plays give progress 7 and costume 15 progress 1, so the second take adds
                // nothing.
                Assert.Equal("7 1", run.Eval(() => Player.Levels.Find(l => l.Id == 7).Progress + " " + Player.CostumeUnlockProgress(15)));
                run.Eval(() => { CritterEscape.LoadLevel(7); return ""; });
                run.Do("wait 3");
            }
        }
    }

    #endregion

    #region Helpers

    /// <summary>A run through the start to UI_Main, the critter moved by keys (the DPad scheme).</summary>
    static GameRun DPad()
    {
        GameRun run = GameRun.ToMain();
        // The scheme is set inside the game, so the key commands move the critter.
        run.Eval(() => { Player.ControlScheme = CritterEscape.ControlSchemes.DPad; return ""; });
        return run;
    }

    /// <summary>A new object x, z from the level's start beside the critter, at its height, in a trigger box, carrying T.</summary>
    static T Place<T>(float x, float z) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        // Height 1 puts the object level with the critter; x and z are offsets on the ground
        // plane.
        go.transform.position = new Vector3(x, 1f, z);
        BoxCollider box = go.AddComponent<BoxCollider>();
        // As a trigger, the box lets the critter walk in and fire entry events instead of
        // colliding with it.
        box.isTrigger = true;
        box.size = new Vector3(2f, 1f, 2f);
        return go.AddComponent<T>();
    }

    /// <summary>As a scene holds it: the engine-typed fields still empty get blanks.</summary>
    static T Fill<T>(T script) where T : Component
    {
        // Only the fields still empty get blanks, so values set before the call are kept.
        EngineHost.FillSceneData(script.gameObject);
        return script;
    }

    /// <summary>
    /// Returns the first object found, or null when there is none. The tests compare against null
    /// to detect a destroyed object.
    /// </summary>
    static T Find<T>() where T : Object { return Object.FindObjectsOfType<T>().FirstOrDefault(); }

    /// <summary>A shown part (a renderer) of a placed object.</summary>
    static GameObject Part(Component parent, string name)
    {
        GameObject part = new GameObject(name);
        // worldPositionStays is false, so the part sits at its parent's origin.
        part.transform.SetParent(parent.transform, false);
        part.AddComponent<MeshRenderer>();
        return part;
    }

    /// <summary>A friendly critter: its character controller and seeker, the animated model (with its renderer) for its field.</summary>
    static T Critter<T>(Vector3 at) where T : CECharacter
    {
        T critter = new GameObject(typeof(T).Name).AddComponent<T>();
        critter.transform.position = at;
        // CC and PathSeeker are set to new components on the same object.
        critter.CC = critter.gameObject.AddComponent<CharacterController>();
        critter.PathSeeker = critter.gameObject.AddComponent<Seeker>();
        // The Model child carries both a renderer and an Animation. Callers look it up by the name
        // Model.
        Part(critter, "Model").AddComponent<Animation>();
        return critter;
    }

    /// <summary>A cage with its broken look hidden, holding a critter that comes out as a follower.</summary>
    static Pickup_CagedCritter Cage(float x, float z)
    {
        Pickup_CagedCritter cage = Place<Pickup_CagedCritter>(x, z);
        // The prefab is built under the name RescuedCritter. Its model and renderer fields point
        // at the Model child that Critter made.
        cage.critterPrefab = TestHost.Prefab("RescuedCritter", () =>
        {
            NPC_RescuedCritter critter = Critter<NPC_RescuedCritter>(Vector3.zero);
            critter.CachedModel = critter.transform.Find("Model").gameObject;
            critter.CachedCritterRenderer = critter.CachedModel.GetComponent<Renderer>();
            return critter.gameObject;
        });
        cage.BrokenCage = Part(cage, "BrokenCage");
        // The broken look starts hidden, so a shown renderer later means the cage broke.
        cage.BrokenCage.GetComponent<Renderer>().enabled = false;
        return Fill(cage);
    }

    /// <summary>A butterfly: its character controller, the animated wings, the hit trigger that catches it.</summary>
    static GameObject Butterfly()
    {
        return TestHost.Prefab("Butterfly", () =>
        {
            ButterflyController fly = new GameObject("Butterfly").AddComponent<ButterflyController>();
            fly.gameObject.AddComponent<CharacterController>();
            fly.AnimatedMesh = Part(fly, "Wings");
            fly.AnimatedMesh.AddComponent<Animation>();
            SphereCollider hit = new GameObject("Hit").AddComponent<SphereCollider>();
            hit.isTrigger = true;
            hit.transform.SetParent(fly.transform, false);
            // Hit is a child sphere trigger whose ButterflyHitTrigger names the butterfly as its
            // Owner.
            hit.gameObject.AddComponent<ButterflyHitTrigger>().Owner = fly.gameObject;
            return fly.gameObject;
        });
    }

    #endregion
}
