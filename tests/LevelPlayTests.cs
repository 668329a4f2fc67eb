/*
 * Tests that drive the game through GameRun. Each Jobs fact opens a fresh run already at UI_Main,
 * types command lines through Do, steps frames with "wait", and checks what comes back: the log
 * text, the "show" screen listing, the scene name, and values read by Eval lambdas inside the
 * run's AppDomain. The Rules facts that create no GameRun call CritterEscape and Player directly
 * in the test's own domain, and restore the statics they touch in finally. Eval takes a
 * Func<string>, so lambdas that are run only for their effect return "".
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The levels (start, HUD, moving, complete, failed, previews and tooltips, camera) after the start from UI_Loading, and the rules they rest on.</summary>
public class LevelPlayTests
{
    #region Jobs

    [Fact]
    public void PlayStartsThePrologueThroughMovieComicAndControlSelectThenHudAndTheLevelsHook()
    {
        // ToMain fails with the run's log unless the loading screen ended in UI_Main, so every
        // step below starts from the main menu.
        using (var run = GameRun.ToMain())
        {
            // The returned text covers only what was written during these two lines, so the movie
            // call must happen within the tapped second.
            Assert.Contains("Handheld.PlayFullScreenMovie(intro.mp4)", run.Do("OnButtonTapped_Play", "wait 1"));
            Assert.Contains("ComicMenu(Clone)", run.Do("show"));
            // The comic is waited out for 20 s before the tap dismisses it; the last 3 s let
            // Level124 load.
            run.Do("wait 20", "OnTapped", "wait 3");
            Assert.Equal("Level124", run.Scene);
            string screen = run.Do("show");
            Assert.Contains("Modal_Prologue_ControlSelect(Clone)", screen);
            // The control choice comes first: the HUD is only built once a scheme has been picked.
            Assert.DoesNotContain("HUD(Clone)", screen);

            // The choice is saved; then the HUD, the prologue's preview card and the level's own start (its first door set).
            Assert.Contains("Saving data for container [data]", run.Do("OnButtonTapped_DPad", "wait 3"));
            screen = run.Do("show");
            Assert.Contains("HUD(Clone)", screen);
            Assert.Contains("PreviewMenu(Clone)", screen);
            Assert.Contains("ProPrefab1(Clone)", screen);
            Assert.DoesNotContain("TargetPrefab(Clone)", screen);
            // The expected string follows the Join order: scheme 1 after the DPad tap, the critter
            // at (0,1,0), the camera targeting it, ProDoor1 enabled, then the theme clip's name.
            Assert.Equal("1 True True True ce_training_theme2", run.Eval(() => string.Join(" ", Player.Data.ControlScheme, Player.Object.transform.position == new Vector3(0, 1, 0),
                CritterEscape.CameraController.target == Player.Object.transform, CritterEscape.ActiveLevelScript.GetComponent<Level124>().ProDoor1.IsEnabled, CritterEscape.ActiveTheme.clip.name)));
        }
    }

    [Fact]
    public void HudPausesMutesHelpsRestartsAndForfeitsAndShowsTheCounters()
    {
        using (var run = GameRun.ToMain())
        {
            // LoadLevel runs inside the run's domain, where the game's statics live; three seconds
            // of frames then let the level start.
            run.Eval(() => { CritterEscape.LoadLevel(11); return ""; });
            Assert.Contains("Level11 Started", run.Do("wait 3"));
            // With no enemies counted yet, the progress text reads "0/0".
            Assert.Contains("Challenge_Progress \"0/0\"", run.Do("show"));

            // Showoff: times seen against the enemies; an alarm flashes the overlay until it runs out.
            run.Eval(() => { CritterEscape.TotalEnemies = 3; CritterEscape.TimesSeenByEnemies = 1; CritterEscape.ActivateAlarm(); return ""; });
            // Half a second of frames lets the HUD pick up the new counters: 1 sight of 3 enemies
            // gives "1/3".
            Assert.Contains("Challenge_Progress \"1/3\"", run.Do("wait 0.5", "show"));
            Assert.Equal("True", run.Eval(() => (HUD.instance.Overlay_Alarm.color.a >= 0.5f).ToString()));
            // Eleven seconds of frames let the alarm run out, so the overlay's alpha drops back to
            // 0.
            run.Do("wait 11");
            Assert.Equal("0", run.Eval(() => HUD.instance.Overlay_Alarm.color.a.ToString()));

            // Pausing calls showKds with the arguments interstitial and 10.
            Assert.Contains("showKds(interstitial, 10)", run.Do("OnButtonTapped_Pause"));
            Assert.Contains("Panel_Pause", run.Do("show"));
            // The pause sets timeScale to 0.001 rather than 0 and turns gameplay off.
            Assert.Equal("0.001 False", run.Eval(() => Time.timeScale + " " + CritterEscape.GameplayActive));
            run.Do("OnButtonTapped_Mute");
            Assert.Contains("Pause_Muted [image]", run.Do("show"));
            run.Do("OnButtonTapped_Unpause");
            // Unpausing restores timeScale 1 and gameplay, while the mute set during the pause
            // stays on.
            Assert.Equal("1 True True", run.Eval(() => Time.timeScale + " " + CritterEscape.GameplayActive + " " + Player.Muted));
            run.Do("OnButtonTapped_Help");
            Assert.Contains("Help_Draw1", run.Do("show"));

            // The help screen is closed by Unpause before Restart, which starts level 11 again.
            Assert.Contains("Level11 Started", run.Do("OnButtonTapped_Unpause", "OnButtonTapped_Restart", "wait 3"));
            run.Do("OnButtonTapped_Forfeit", "wait 1");
            // Forfeit leaves the level for the chapter select within a second.
            Assert.Equal("UI_ChapterSelect", run.Scene);
        }
    }

    [Fact]
    public void DPadCritterMovesByKeysAndByDrag()
    {
        using (var run = GameRun.ToMain())
        {
            // The DPad scheme is picked in Settings and the panel is closed before any level
            // loads, so level 7 starts with that scheme.
            run.Do("OnButtonTapped_Settings", "wait 2", "OnButtonTapped_DPad", "ClosePressed", "wait 2");
            run.Eval(() => { CritterEscape.LoadLevel(7); return ""; });
            run.Do("wait 3", "key W 0.2", "key LeftArrow 0.2");
            // Positions are rounded: W and LeftArrow held 0.2 s each put the critter at x -3, z 3.
            Assert.Equal("-3 3", run.Eval(() => Mathf.Round(Player.Object.transform.position.x) + " " + Mathf.Round(Player.Object.transform.position.z)));
            run.Do("drag 640 300 760 300 0.4");
            // A 120-pixel drag to the right over 0.4 s brings x back to 0 and leaves z at 3.
            Assert.Equal("0 3", run.Eval(() => Mathf.Round(Player.Object.transform.position.x) + " " + Mathf.Round(Player.Object.transform.position.z)));
        }
    }

    [Fact]
    public void CostumeTwelvesWingedHatIsWornAndFollowsTheCritter()
    {
        using (var run = GameRun.ToMain())
        {
            run.Eval(() =>
            {
                // The factory is registered in the same Eval and before LoadLevel, so the
                // costume's object can be built when level 7 dresses the critter.
                EngineHost.RegisterPrefab("Costumes/Prefabs/active_12", () => new GameObject("active_12").AddComponent<WingedHatParticleScript>().gameObject);
                Player.ActiveCostume = 12;
                CritterEscape.LoadLevel(7);
                return "";
            });
            run.Do("wait 3");
            // The hat's Owner must be the critter's own transform for it to follow the critter.
            Assert.Equal("True", run.Eval(() => (Player.Object.Helmet.GetComponent<WingedHatParticleScript>().Owner == Player.Object.transform).ToString()));
        }
    }

    [Fact]
    public void DrawnLineLeadsTheCritterOntoThePadAndTheLevelCompletes()
    {
        using (var run = GameRun.ToMain())
        {
            run.Eval(() => { CritterEscape.LoadLevel(7); return ""; });
            Assert.Contains("TargetPrefab(Clone)", run.Do("wait 3", "show"));
            // The drag, from 640,338 down to 640,480 over one second, draws the line; the next two
            // seconds let the critter walk it onto the pad.
            string done = run.Do("drag 640 338 640 480 1", "wait 2");
            Assert.Contains("Level Completed!", done);
            Assert.Contains("Saving data for container [levels]", done);

            // Escaped and unseen (Sneaky): bits 1 and 4; level 8 opens; costume 9 counts the Sneaky finish.
            Assert.Equal("5 True 1 1", run.Eval(() => string.Join(" ", Player.Levels.Find(l => l.Id == 7).Progress, Player.LevelUnlocked(8),
                Player.CostumeUnlockProgress(9), Player.Data.TotalLevelsCompleted)));
            // One more second after the completion moves the game on to UI_Tally.
            run.Do("wait 1");
            Assert.Equal("UI_Tally", run.Scene);
        }
    }

    [Fact]
    public void DeathFailsTheLevelWhichReloads()
    {
        using (var run = GameRun.ToMain())
        {
            run.Eval(() => { CritterEscape.LoadLevel(7); return ""; });
            run.Do("wait 3");
            // SetBurned kills the critter; the fail calls showKds with interstitial and 13.
            string failed = run.Do("SetBurned", "wait 2");
            Assert.Contains("Level Failed!", failed);
            Assert.Contains("showKds(interstitial, 13)", failed);
            Assert.Equal("False", run.Eval(() => CritterEscape.GameplayActive.ToString()));
            // Five seconds later the level has reloaded itself, and the new critter's HasDied is
            // false again.
            Assert.Contains("Level7 Started", run.Do("wait 5"));
            Assert.Equal("Level7 False", run.Scene + " " + run.Eval(() => Player.Object.HasDied.ToString()));
        }
    }

    [Fact]
    public void PreviewCardShowsOnceAndTooltipVolumesShowTheirTips()
    {
        using (var run = GameRun.ToMain())
        {
            run.Eval(() => { CritterEscape.LoadLevel(6); return ""; });
            Assert.Contains("PreviewMenu(Clone)", run.Do("wait 3", "show"));
            // While the preview card is up, gameplay stays off.
            Assert.Equal("False", run.Eval(() => CritterEscape.GameplayActive.ToString()));
            run.Do("wait 2", "OnTapped", "wait 1");
            // Tapping the card away stores 1 under "pv12" and turns gameplay on; with that pref
            // set, reloading level 6 shows no card.
            Assert.Equal("1 True", run.Eval(() => PlayerPrefs.GetInt("pv12") + " " + CritterEscape.GameplayActive));
            run.Eval(() => { CritterEscape.LoadLevel(6); return ""; });
            Assert.DoesNotContain("PreviewMenu(Clone)", run.Do("wait 3", "show"));

            // Prologue step 2: its card, then the volume halfway to the pad shows tooltip 2.
            run.Eval(() => { CritterEscape.CurrentPrologueLevel = 2; Player.CurrentChapter = 0; CritterEscape.LoadLevel(Player.CurrentLevel); return ""; });
            run.Do("wait 5", "OnTapped", "wait 1");
            // Right after the card is tapped, no tooltip is shown; the tip comes only from the
            // volume reached by the shorter drag, ending at y 410.
            Assert.DoesNotContain("Tooltip(Clone)", run.Do("show"));
            run.Do("drag 640 338 640 410 1", "wait 2");
            string screen = run.Do("show");
            Assert.Contains("Tooltip(Clone)", screen);
            Assert.Contains("Tooltip2", screen);
        }
    }

    [Fact]
    public void TheLevelsOwnHooksRunAtLoadFailAndComplete()
    {
        using (var run = GameRun.ToMain())
        {
            // Level 122 places its prologue step's layout when it loads.
            run.Eval(() => { CritterEscape.CurrentPrologueLevel = 2; CritterEscape.LoadLevel(122); return ""; });
            // Level 122's own load hook writes "Prologue Started" and places PRO2.
            Assert.Contains("Prologue Started", run.Do("wait 3"));
            Assert.Contains("PRO2(Clone)", run.Do("show"));
            Assert.Contains("Prologue Failed", run.Do("SetBurned", "wait 2"));
            // The four-second wait lets the failed level reload before LevelCompleted is called
            // directly, skipping any play.
            run.Do("wait 4");
            run.Eval(() => { CritterEscape.LevelCompleted(); return ""; });
            Assert.Contains("Prologue Level Completed", run.Log);
        }
    }

    [Fact]
    public void CameraFollowsZoomsKeepsItsPrefsAndTakesTheLevelsColour()
    {
        using (var run = GameRun.ToMain())
        {
            run.Eval(() => { CritterEscape.LoadLevel(7); return ""; });
            run.Do("wait 3");
            // Level 7 sets the camera's background colour; before any pinch the stored prefs "cz"
            // and "ctx" read 2 and 60.
            Assert.Equal("RGBA(0.165, 0.146, 0.130, 1.000) 2 60", run.Eval(() => string.Join(" ", Camera.main.backgroundColor, PlayerPrefs.GetFloat("cz"), PlayerPrefs.GetFloat("ctx"))));

            // A pinch (two fingers coming together) zooms out and tilts down; the prefs keep it for the next level.
            run.Eval(() => { Input.HostSetTouches(new Vector2(500, 360), new Vector2(780, 360)); return ""; });
            run.Do("wait 0.1");
            run.Eval(() => { Input.HostSetTouches(new Vector2(600, 360), new Vector2(680, 360)); return ""; });
            run.Do("wait 0.1");
            // HostSetTouches with no arguments lifts both fingers.
            run.Eval(() => { Input.HostSetTouches(); return ""; });
            // The drag moves the critter, so the check below shows the camera following it at the
            // new zoom.
            run.Do("wait 1", "drag 640 338 640 400 1", "wait 3");
            // Expected: "cz" rounded to 2.22, "ctx" rounded to 66, and the camera within 1 unit of
            // the critter's position plus CameraOffset scaled by CameraZoom.
            Assert.Equal("2.22 66 True", run.Eval(() => string.Join(" ", Mathf.Round(PlayerPrefs.GetFloat("cz") * 100f) / 100f, Mathf.Round(PlayerPrefs.GetFloat("ctx")),
                (Camera.main.transform.position - (Player.Object.transform.position + Player.CameraOffset * Player.CameraZoom)).magnitude < 1f)));

            run.Eval(() => { CritterEscape.CurrentPrologueLevel = 2; Player.CurrentChapter = 0; CritterEscape.LoadLevel(Player.CurrentLevel); return ""; });
            run.Do("wait 3");
            // The prologue level brings its own background colour but keeps the 2.22 zoom stored
            // by the pinch.
            Assert.Equal("RGBA(0.498, 0.514, 0.518, 1.000) 2.22", run.Eval(() => string.Join(" ", Camera.main.backgroundColor, Mathf.Round(CritterEscape.CameraController.zoom * 100f) / 100f)));
        }
    }

    #endregion

    #region Rules

    [Fact]
    public void LoadLevelPlaysTheChaptersMovieOnceOrTheTransitionComicBeforeTheScene()
    {
        using (var run = GameRun.ToMain())
        {
            run.Eval(() => { CritterEscape.LoadLevel(53); return ""; });
            string played = run.Do("wait 3");
            // The first load of level 53 plays chapter2.mp4 before the level starts; the second
            // load below skips the movie.
            Assert.Contains("Handheld.PlayFullScreenMovie(chapter2.mp4)", played);
            Assert.Contains("Level53 Started", played);
            run.Eval(() => { CritterEscape.LoadLevel(53); return ""; });
            string again = run.Do("wait 3");
            Assert.DoesNotContain("PlayFullScreenMovie", again);
            Assert.Contains("Level53 Started", again);

            // Level 62 names comic 4: the level loads once the comic is tapped away.
            run.Eval(() => { CritterEscape.LoadLevel(62); return ""; });
            Assert.Contains("Comic [image comic_4]", run.Do("wait 1", "show"));
            // While comic 4 is up, the old scene is still active; level 62 loads only after the
            // tap.
            Assert.Equal("Level53", run.Scene);
            Assert.Contains("Level62 Started", run.Do("wait 20", "OnTapped", "wait 4"));
        }
    }

    [Fact]
    public void CompletingAdvancesThePrologueStepsAndEndsChapterFiveAndLevel108TheirOwnWay()
    {
        using (var run = GameRun.ToMain())
        {
            run.Eval(() => { CritterEscape.CurrentPrologueLevel = 2; Player.CurrentChapter = 0; CritterEscape.LoadLevel(Player.CurrentLevel); return ""; });
            run.Do("wait 3");
            // Completing prologue step 2 moves on to step 3 without marking level 0 completed.
            Assert.Equal("3 False", run.Eval(() => { CritterEscape.LevelCompleted(); return CritterEscape.CurrentPrologueLevel + " " + Player.LevelCompleted(0); }));
            Assert.Contains("Jumping to critter", run.Do("wait 3"));
            // The next step stays in the Level124 scene.
            Assert.Equal("Level124", run.Scene);

            // After step 3 the prologue counts as done and chapter 1 starts (its first level's comic).
            Assert.Equal("3 True 1", run.Eval(() => { CritterEscape.LevelCompleted(); return CritterEscape.CurrentPrologueLevel + " " + Player.LevelCompleted(0) + " " + Player.CurrentLevel; }));
            Assert.Contains("Comic [image comic_2]", run.Do("wait 1", "show"));

            // Chapter 5: progress 1 only, back to the level select.
            run.Eval(() => { CritterEscape.LoadLevel(109); return ""; });
            run.Do("wait 3");
            // A chapter 5 level records progress 1 only and does not unlock level 110.
            Assert.Equal("1 False", run.Eval(() => { CritterEscape.LevelCompleted(); return Player.Levels.Find(l => l.Id == 109).Progress + " " + Player.LevelUnlocked(110); }));
            run.Do("wait 1.5");
            Assert.Equal("UI_LevelSelect", run.Scene);

            // Level 108 plays the outro before the tally.
            run.Eval(() => { PlayerPrefs.SetInt("cm8", 1); CritterEscape.LoadLevel(108); return ""; });
            run.Do("wait 3");
            run.Eval(() => { CritterEscape.LevelCompleted(); return ""; });
            Assert.Contains("Handheld.PlayFullScreenMovie(outro.mp4)", run.Do("wait 0.5"));
            run.Do("wait 1.5");
            Assert.Equal("UI_Tally", run.Scene);
        }
    }

    [Fact]
    public void ProgressBitsOnlyGrowOnUpdateAndAreReplacedOnSet()
    {
        // The static table is saved so that finally can put it back for later tests in this
        // domain.
        Dictionary<int, LevelMetadata> levels = CritterEscape.Levels;
        try
        {
            CritterEscape.Levels = new Dictionary<int, LevelMetadata>
            {
                { 0, new LevelMetadata { LevelId = 0, ChapterId = 0 } },
                { 1, new LevelMetadata { LevelId = 1, ChapterId = 1, Challenge = (int)CritterEscape.ChallengeTypes.Sneaky } },
                { 2, new LevelMetadata { LevelId = 2, ChapterId = 1, Challenge = (int)CritterEscape.ChallengeTypes.Sneaky } },
            };
            // Player's data and levels are set from null, and the level stats are reset, so the
            // progress bits below come only from what this test sets.
            Player.SetData(null);
            Player.SetLevels(null);
            Player.CurrentLevel = 1;
            CritterEscape.ResetLevelStats();

            // Seen (challenge missed), crystal found: bits 1 and 2; a later clean run adds 4 and keeps 2.
            CritterEscape.TimesSeenByEnemies = 1;
            CritterEscape.FoundCrystal = true;
            Player.UpdateCurrentLevelProgress();
            // Seen with the crystal found: completed 1 plus crystal 2 gives 3; the Sneaky bit 4 is
            // missed.
            Assert.Equal(3, Player.Levels.Find(l => l.Id == 1).Progress);
            CritterEscape.TimesSeenByEnemies = 0;
            CritterEscape.FoundCrystal = false;
            Player.UpdateCurrentLevelProgress();
            // The clean run adds 4 and keeps the crystal bit 2 it didn't earn: 3 grows to 7; three
            // set bits give 3 stars.
            Assert.Equal(7, Player.Levels.Find(l => l.Id == 1).Progress);
            Assert.Equal(3, Player.StarsCollected);

            // A level without an entry gets one; Set replaces the bits.
            Player.UpdateLevelProgress(2);
            // Level 2 had no entry; with the counters now clean, it gets 1 + 4 = 5.
            Assert.Equal(5, Player.Levels.Find(l => l.Id == 2).Progress);
            Player.SetLevelProgress(1, 1);
            // Set replaces level 1's 7 with 1, leaving only the completed bit; stars stay 3, one
            // from level 1 and two from level 2's 5.
            Assert.Equal("True False False 3", string.Join(" ", Player.LevelCompleted(1), Player.LevelCrystalCollected(1), Player.LevelChallengeCompleted(1), Player.StarsCollected));
            LevelData six = new LevelData { Progress = 6 };
            // Progress 6 is 2 + 4: the crystal and challenge bits without the completed bit.
            Assert.Equal("False True True", string.Join(" ", six.Completed, six.CrystalFound, six.ChallengeCompleted));
        }
        finally
        {
            CritterEscape.Levels = levels;
            Player.SetData(null);
            Player.SetLevels(null);
        }
    }

    [Fact]
    public void ChallengeChecksFollowTheCountersOfTheirType()
    {
        Dictionary<int, LevelMetadata> levels = CritterEscape.Levels;
        try
        {
            CritterEscape.Levels = new Dictionary<int, LevelMetadata>();
            foreach (CritterEscape.ChallengeTypes type in Enum.GetValues(typeof(CritterEscape.ChallengeTypes)))
            {
                // One level per challenge type, its id equal to the type's value, each with the
                // limit 30.
                CritterEscape.Levels[(int)type] = new LevelMetadata { LevelId = (int)type, Challenge = (int)type, ChallengeValue = 30 };
            }
            // check points CurrentLevel at the type's level and reads both flags; "" means neither
            // is set.
            Func<CritterEscape.ChallengeTypes, string> check = type =>
            {
                Player.CurrentLevel = (int)type;
                return (CritterEscape.ChallengeCompleted ? "done" : "") + (CritterEscape.ChallengeFailed ? "failed" : "");
            };
            CritterEscape.ResetLevelStats();

            // Speedy: the runtime less the pause, rounded to hundredths, against the value.
            CritterEscape.TimeLevelStarted = 10f;
            CritterEscape.TimeLevelPaused = 2f;
            CritterEscape.TimeLevelEnded = 42.004f;
            // 42.004 - 10 - 2 = 30.004, which rounds to 30.00 and meets the limit 30; 42.02 gives
            // 30.02, which fails.
            Assert.Equal("done", check(CritterEscape.ChallengeTypes.Speedy));
            CritterEscape.TimeLevelEnded = 42.02f;
            Assert.Equal("failed", check(CritterEscape.ChallengeTypes.Speedy));

            // Heroic: every trapped critter rescued and none lost.
            CritterEscape.TrappedCritters = 2;
            CritterEscape.RescuedCritters = 2;
            // Two trapped and two rescued meet Heroic; one lost critter then fails it, even with
            // all rescued.
            Assert.Equal("done", check(CritterEscape.ChallengeTypes.Heroic));
            CritterEscape.LostCritters = 1;
            Assert.Equal("failed", check(CritterEscape.ChallengeTypes.Heroic));

            // Showoff is met once every enemy has seen the critter, Sneaky fails at the first sight, Risky at the first pickup.
            CritterEscape.TotalEnemies = 2;
            CritterEscape.TimesSeenByEnemies = 1;
            // One sight of two enemies sets neither Showoff flag, but one sight already fails
            // Sneaky.
            Assert.Equal("", check(CritterEscape.ChallengeTypes.Showoff));
            Assert.Equal("failed", check(CritterEscape.ChallengeTypes.Sneaky));
            CritterEscape.TimesSeenByEnemies = 2;
            Assert.Equal("done", check(CritterEscape.ChallengeTypes.Showoff));
            // Risky is met while no pickup has been collected; the first pickup fails it.
            Assert.Equal("done", check(CritterEscape.ChallengeTypes.Risky));
            CritterEscape.PickupsCollected = 1;
            Assert.Equal("failed", check(CritterEscape.ChallengeTypes.Risky));
            Assert.Equal("", check(CritterEscape.ChallengeTypes.None));

            // A level missing from the data has no challenge.
            CritterEscape.Levels.Remove((int)CritterEscape.ChallengeTypes.Risky);
            // With Risky's entry removed, neither flag is set for that level.
            Assert.Equal("", check(CritterEscape.ChallengeTypes.Risky));
        }
        finally
        {
            // The table, the stats and the player data are restored even if an assertion failed.
            CritterEscape.Levels = levels;
            CritterEscape.ResetLevelStats();
            Player.SetData(null);
        }
    }

    #endregion
}
