/*
 * Runs the game from its loading scene on per-test data folders and checks the log and the scene
 * reached: a first online start creating the account and default data, later starts logging back
 * in, starts without a service using bundled or cached data, a higher service version holding the
 * game on an update modal, an old save file unlocking content once, and the main menu's gear fan,
 * buttons and first Play. Tests that put several GameRun blocks on one folder depend on what the
 * earlier runs stored there. Each test that needs the service stops it in finally, so a failed
 * assert never leaves it running for the next test.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start from UI_Loading (online, offline, update needed, old save) and the main menu.</summary>
public class StartupTests
{
    /// <summary>
    /// A Guid in N form gives each call a new path under the temp folder, so no test sees another's
    /// saves; the folder itself is not created here.
    /// </summary>
    static string NewDataFolder() { return Path.Combine(Path.GetTempPath(), "critter-test-" + Guid.NewGuid().ToString("N")); }

    [Fact]
    public void OnlineStartCreatesTheAccountAndTheNextRunsLogInAndLoadItBack()
    {
        string data = NewDataFolder();
        SdkService.Service.Start();
        try
        {
            // First run on an empty folder: with no stored login, an account is created and the
            // default containers are saved.
            using (var run = new GameRun(data))
            {
                string start = run.Start();
                Assert.Contains("Server Manager Initialized! Online [True]", start);
                Assert.Contains("No default Login info exists.", start);
                Assert.Contains("Account Creation Response returned with status [SUCCESS]", start);
                Assert.Contains("Login Info successfully stored!", start);
                Assert.Contains("Default Save [Success]", start);
                Assert.Contains("Saving data for container [levels_d]", start);
                Assert.Contains("Saving data for container [lexiconEnglish]", start);
                Assert.Contains("Setting Language to [English] Succeeded!", start);
                Assert.Contains("ea=Launch", start);
                Assert.Equal("UI_Main", run.Scene);

                // The service's strings reach the costume screen's LocalizedText (costume 0 is the Helmet).
                run.Do("OnButtonTapped_Costumes");
                run.Do("wait 1");
                Assert.Contains("\"Helmet\"", run.Do("show"));
            }

            // Second run on the same folder: the stored login is used, so neither account creation
            // nor default data appear.
            using (var run = new GameRun(data))
            {
                string start = run.Start();
                Assert.Contains("Login Response returned with status [SUCCESS]", start);
                Assert.DoesNotContain("Account Creation", start);
                Assert.DoesNotContain("Creating default data", start);
                Assert.Equal("UI_Main", run.Scene);
            }
        }
        finally
        {
            // Stopped before the third run, so that run starts offline.
            SdkService.Service.Stop();
        }

        // With the service gone, the cached metadata and language serve.
        using (var run = new GameRun(data))
        {
            // Offline on a folder the earlier runs filled: the levels container is not saved
            // again, and English is still set.
            string start = run.Start();
            Assert.Contains("Online [False]", start);
            Assert.DoesNotContain("Saving data for container [levels_d]", start);
            Assert.Contains("Setting Language to [English] Succeeded!", start);
            run.Do("OnButtonTapped_Costumes");
            run.Do("wait 1");
            Assert.Contains("\"Helmet\"", run.Do("show"));
        }
    }

    [Fact]
    public void StoredEmailLoginStaysWholeOverRestarts()
    {
        string data = NewDataFolder();
        SdkService.Service.Start();
        try
        {
            // The SDK console signs up by email and stores that login on the device.
            using (var console = new GameRun(data, "Initializer"))
            {
                console.WaitFor("Norvelia Initialized!");
                // The console runs on the same folder as the game runs below, so the game starts
                // with the email login it stored.
                console.Do("type 1 a@b.com", "type 2 secret12", "click Email - Create");
                console.WaitFor("OnAccountLoaded");
            }

            // Each start logs in by that email; none falls back to a new account.
            for (int i = 0; i < 2; i++)
            {
                // Two starts, so the second shows that the first start left the stored login
                // whole.
                using (var run = new GameRun(data))
                {
                    string start = run.Start();
                    Assert.Contains("Login Response returned with status [SUCCESS]", start);
                    Assert.DoesNotContain("Account Creation", start);
                }
            }
        }
        finally
        {
            SdkService.Service.Stop();
        }
    }

    [Fact]
    public void OfflineStartTakesTheBundledDataToTheMainMenu()
    {
        // No service is started, so this start is offline on an empty folder.
        using (var run = new GameRun(NewDataFolder()))
        {
            string start = run.Start();
            Assert.Contains("Server Manager Initialized! Online [False]", start);
            Assert.Contains("Creating default data", start);
            Assert.Contains("Saving data for container [levels_d]", start);
            Assert.Contains("Failed to retrieve language info", start);
            Assert.Equal("UI_Main", run.Scene);
        }
    }

    [Fact]
    public void NewerServerVersionOpensTheUpdateModalAndStaysLoading()
    {
        // The service reports application version 52.
        SdkService.Service.Start(52);
        try
        {
            using (var run = new GameRun(NewDataFolder()))
            {
                // Four seconds of frames first, then up to the default 15 s for the version line.
                run.Do("wait 4");
                run.WaitFor("Application Version [52]");
                // The modal also closes while the game's time is stopped.
                run.Eval(() => { Time.timeScale = 0f; return ""; });
                run.Do("wait 10");
                Assert.Equal("UI_Loading", run.Scene);
                Assert.Contains("Modal_NeedsUpdate(Clone)", run.Do("show"));
                // The initialization line never appears, so the start halts at the version check.
                Assert.DoesNotContain("Server Manager Initialized!", run.Log);

                // The close's output and that of the following second are joined, so the expected
                // text may be logged by either; the scene still stays on UI_Loading.
                Assert.Contains("torlanex.com", run.Do("ClosePressed") + run.Do("wait 1"));
                Assert.Equal("UI_Loading", run.Scene);
            }
        }
        finally
        {
            SdkService.Service.Stop();
        }
    }

    [Fact]
    public void OldSaveUnlocksEverythingOnceAndItIsSavedToTheService()
    {
        string data = NewDataFolder();
        // The folder is made and an old-style .txt save placed in it before the first run, which
        // is what sets off the unlock.
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "0123456789.txt"), "old save");
        SdkService.Service.Start();
        try
        {
            using (var run = new GameRun(data))
            {
                string unlock = run.Start();
                Assert.Contains("Unlocking content for old player that upgraded the game.", unlock);
                Assert.Contains("Account Cloud Save [Success]", unlock);
                // No .txt file is left: the old save is consumed, so the next run cannot unlock
                // again.
                Assert.Empty(Directory.GetFiles(data, "*.txt"));

                run.Do("OnButtonTapped_Play");
                run.Do("wait 1");
                // After the unlock, Play leads to the chapter select.
                Assert.Equal("UI_ChapterSelect", run.Scene);
            }

            using (var run = new GameRun(data))
            {
                // Second run: no unlock message, yet Play still reaches the chapter select from
                // the progress saved by the first run.
                Assert.DoesNotContain("Unlocking content", run.Start());
                run.Do("OnButtonTapped_Play");
                run.Do("wait 1");
                Assert.Equal("UI_ChapterSelect", run.Scene);
            }
        }
        finally
        {
            SdkService.Service.Stop();
        }
    }

    [Fact]
    public void MainMenuGearFanButtonsAndFirstPlay()
    {
        string data = NewDataFolder();
        using (var run = new GameRun(data))
        {
            run.Start();
            // On a fresh folder the exclamation hint shows, since the gear has not been tapped.
            Assert.Contains("Image_Exclamation", run.Do("show"));

            // The gear opens the fan (Info left, Media right, Settings down), remembers the tap, and closes it again.
            run.Do("OnButtonTapped_Gear");
            run.Do("wait 1");
            // Info at x -270, Media at x 270 and Settings at y -270; after the background tap, all
            // three are back at 0.
            Assert.Equal("-270 270 -270", run.Eval(() => Fan()));
            Assert.DoesNotContain("Image_Exclamation", run.Do("show"));
            run.Do("OnButtonTapped_Background");
            run.Do("wait 1");
            Assert.Equal("0 0 0", run.Eval(() => Fan()));

            // Each scene's own Back is its menu's job: the menu comes back as a new load of UI_Main.
            foreach (string[] button in new[] { new[] { "Info", "UI_About" }, new[] { "Media", "UI_Media" }, new[] { "Costumes", "UI_Costumes" } })
            {
                // Each button loads its scene, and run.Load brings UI_Main back directly rather
                // than going through the scene's Back.
                run.Do("OnButtonTapped_" + button[0]);
                run.Do("wait 0.1");
                Assert.Equal(button[1], run.Scene);
                run.Load("UI_Main");
                run.Do("wait 0.1");
            }

            run.Do("OnButtonTapped_Settings");
            // Settings opens a modal over the menu, not a new scene; the waits cover its opening
            // and closing.
            Assert.Contains("Modal_Settings(Clone)", run.Do("show"));
            run.Do("wait 1.5");
            run.Do("ClosePressed");
            run.Do("wait 1.5");

            // A first Play: the intro movie, the prologue's comic, then the prologue level (level 0, scene 124).
            Assert.Contains("PlayFullScreenMovie(intro.mp4)", run.Do("OnButtonTapped_Play") + run.Do("wait 1"));
            // Twelve seconds of frames before OnTapped moves on to the prologue level.
            run.Do("wait 12");
            run.Do("OnTapped");
            run.Do("wait 2");
            Assert.Equal("Level124", run.Scene);
        }

        // The gear was tapped once: no hint on the next run.
        using (var run = new GameRun(data))
        {
            // Same folder as above: the gear tap was stored, so the hint stays hidden.
            run.Start();
            Assert.DoesNotContain("Image_Exclamation", run.Do("show"));
        }
    }

    /// <summary>Where the gear's fan stands: Info and Media across, Settings down.</summary>
    static string Fan()
    {
        // Single throws unless exactly one MainMenu is active, so the positions are read from the
        // one menu on screen.
        MainMenu menu = EngineHost.ActiveBehaviours().OfType<MainMenu>().Single();
        // x for Info and Media and y for Settings, formatted by string.Format, so whole values
        // such as -270 print without decimals.
        return string.Format("{0} {1} {2}", menu.Button_Info.localPosition.x, menu.Button_Media.localPosition.x, menu.Button_Settings.localPosition.y);
    }
}
