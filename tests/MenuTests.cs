/*
 * The tests drive the menus end to end through GameRun. ToMain starts a game at the main menu, Do
 * sends taps and commands as strings and returns what the game logged, Eval runs code inside the
 * game and returns a string, and Load opens a scene by name. Tests of saved state keep DataPath
 * from the first run and pass it to a second ToMain, so the second start reads the profile the
 * first one wrote. Tests that need the network service start SdkService.Service before the run and
 * stop it in a finally block, so a failed assertion never leaves it running. The Jobs region walks
 * the screens, and the Rules region calls Player's unlock, star and next-level logic directly.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The menus (About, Support, Settings, chapter and level select, Tally, Costumes, Media) after the start from UI_Loading, and the rules they rest on.</summary>
public class MenuTests
{
    #region Jobs

    /// <summary>
    /// Each link button's Do output carries the OpenURL call it makes, so Contains checks the
    /// address without opening a browser. Every tap that changes scene is followed by a wait before
    /// Scene is read.
    /// </summary>
    [Fact]
    public void AboutOpensItsLinksAndSupportAndGoesBack()
    {
        using (var run = GameRun.ToMain())
        {
            run.Do("OnButtonTapped_Info");
            run.Do("wait 0.1");
            Assert.Equal("UI_About", run.Scene);
            Assert.Contains("OpenURL: http://www.critterescape.example/twitter.php", run.Do("OnButtonTapped_Twitter"));
            Assert.Contains("OpenURL: http://www.critterescape.example/facebook.php", run.Do("OnButtonTapped_Facebook"));
            Assert.Contains("OpenURL: http://www.critterescape.example/youtube.php", run.Do("OnButtonTapped_Youtube"));
            Assert.Contains("OpenURL: http://www.torlanex.com/privacypolicy.html", run.Do("OnButtonTapped_PrivacyPolicy"));
            Assert.Contains("OpenURL: http://www.torlanex.com/", run.Do("OnButtonTapped_Selrolin"));

            // Back waits while the support modal is open.
            run.Do("OnButtonTapped_SupportRequest");
            run.Do("wait 0.5");
            // The modal is instantiated, so show lists it under the (Clone) suffix that Unity
            // gives to instantiated objects.
            Assert.Contains("Modal_Support(Clone)", run.Do("show"));
            run.Do("OnButtonTapped_Back");
            run.Do("wait 0.1");
            Assert.Equal("UI_About", run.Scene);
            // ClosedPressed, spelled with a d, is the support modal's close message, unlike
            // ClosePressed on the settings and language panels.
            run.Do("ClosedPressed");
            run.Do("wait 0.5");
            Assert.DoesNotContain("Modal_Support(Clone)", run.Do("show"));
            run.Do("OnButtonTapped_Back");
            run.Do("wait 0.1");
            Assert.Equal("UI_Main", run.Scene);
        }
    }

    /// <summary>
    /// The service is started before the run so the support form has something to send to. The
    /// finally block stops it even when an assertion throws mid-test.
    /// </summary>
    [Fact]
    public void SupportReportReachesTheServiceAndFailsWhenItIsGone()
    {
        SdkService.Service.Start();
        try
        {
            using (var run = GameRun.ToMain())
            {
                run.Do("OnButtonTapped_Info");
                run.Do("wait 0.1");
                run.Do("OnButtonTapped_SupportRequest");
                run.Do("wait 0.5");
                // The first input field takes the email and the second takes the request text, as
                // the report's UserEmail field and the RequestContent check below confirm.
                run.Do("type 1 me@example.com");

                // One character is refused: the form stays and nothing is sent.
                run.Do("type 2 x");
                run.Do("SubmitPressed");
                run.Sleep(1);
                Assert.Contains("RequestContent field \"x\"", run.Do("show"));
                // Reports is still empty after the refused submit, so the refusal happens before
                // anything leaves the game.
                Assert.Empty(SdkService.Service.Reports);

                run.Do("type 2 It crashes");
                // The selected report type passes unchanged into the report's Type field, which is
                // checked against 4 below.
                run.Do("ReportTypeSelected 4");
                run.Do("SubmitPressed");
                run.Sleep(2);
                Assert.Contains("SubmittedText \"Thank you!\"", run.Do("show"));
                // Single reads the one report and also fails if the refused submit had sent a
                // second one.
                JObject report = JObject.Parse(SdkService.Service.Reports.Single());
                Assert.Equal(4, (int)report["Type"]);
                Assert.Equal("me@example.com", (string)report["UserEmail"]);
                Assert.Equal("It crashes", (string)report["UserContent"]);

                // The service is stopped inside the run, so the next submit fails and the modal
                // replaces the thanks with the failure text.
                SdkService.Service.Stop();
                run.Do("SubmitPressed");
                run.Sleep(2);
                Assert.Contains("SubmittedText \"Sending failed.\"", run.Do("show"));
            }
        }
        finally
        {
            SdkService.Service.Stop();
        }
    }

    /// <summary>
    /// The first run changes three settings and closes the modal. The second run starts on the same
    /// DataPath and must show all three restored.
    /// </summary>
    [Fact]
    public void SettingsAreSavedAndComeBackOnTheNextStart()
    {
        string data;
        using (var run = GameRun.ToMain())
        {
            data = run.DataPath;
            run.Do("OnButtonTapped_Settings");
            run.Do("wait 1.2");
            // Path_Selected is the control choice on a fresh profile, and after the DPad tap the
            // second run shows DPad_Selected instead.
            Assert.Contains("Path_Selected [image]", run.Do("show"));
            run.Do("OnButtonTapped_DPad");
            run.Do("OnButtonTapped_Sound");
            run.Do("OnButtonTapped_Music");
            // With both the sound and music toggles off, both the listener's volume and the active
            // theme's volume read 0.
            Assert.Equal("0 0", run.Eval(() => AudioListener.volume + " " + CritterEscape.ActiveTheme.volume));
            run.Do("ChangeLanguagePressed");
            Assert.Contains("Panel_SelectLanguage", run.Do("show"));
            run.Do("ClosePressed");
            run.Do("wait 1");
            Assert.DoesNotContain("Modal_Settings(Clone)", run.Do("show"));
        }

        using (var run = GameRun.ToMain(data))
        {
            run.Do("OnButtonTapped_Settings");
            string modal = run.Do("show");
            Assert.Contains("DPad_Selected [image]", modal);
            Assert.Contains("Sound_Disabled [image]", modal);
            Assert.Contains("Music_Disabled [image]", modal);
            // Both volumes are read in the new run before anything is toggled there, so the 0s
            // come from the saved data and not from taps.
            Assert.Equal("0 0", run.Eval(() => AudioListener.volume + " " + CritterEscape.ActiveTheme.volume));

            // With the game's time stopped it still takes Close.
            run.Eval(() => { Time.timeScale = 0f; return ""; });
            // Do takes several commands and runs them in order: the modal finishes opening, Close
            // is pressed, then the close plays out while timeScale is 0.
            run.Do("wait 1.2", "ClosePressed", "wait 1");
            Assert.DoesNotContain("Modal_Settings(Clone)", run.Do("show"));
        }
    }

    [Fact]
    public void ChapterSelectShowsStarsAndOpensTheChaptersItMay()
    {
        using (var run = GameRun.ToMain())
        {
            // A first run's Play starts the prologue, so the chapter select is loaded by name.
            run.Eval(() => { PlayerPrefs.SetInt("csmp", 3); return ""; });
            run.Load("UI_ChapterSelect");
            string screen = run.Do("show");
            Assert.Contains("TotalStarsCollected \"0 / 230\"", screen);
            Assert.Contains("GrassyHill_Locked", screen);
            Assert.Equal("3", run.Eval(() => ChapterSelectMenu.instance.controller.TargetPage.ToString()));
            run.Do("OnButtonTapped_GrassyHill");
            run.Do("wait 0.1");
            // Tapping the still-locked Grassy Hill leaves the chapter select in place.
            Assert.Equal("UI_ChapterSelect", run.Scene);

            run.Do("OnButtonTapped_Chapter1");
            run.Do("wait 0.1");
            // Opening chapter 1 sets CurrentChapter to 1 and leaves csmp at 3, so entering a
            // chapter does not rewrite that saved value.
            Assert.Equal("1 UI_LevelSelect 3", run.Eval(() => Player.CurrentChapter + " " + EngineHost.ActiveScene + " " + PlayerPrefs.GetInt("csmp")));
            run.Do("OnButtonTapped_Back");
            run.Do("wait 0.1");
            run.Do("OnButtonTapped_Bonus");
            run.Do("wait 0.1");
            Assert.Equal("5 UI_LevelSelect", run.Eval(() => Player.CurrentChapter + " " + EngineHost.ActiveScene));
            string bonus = run.Do("show");
            Assert.Contains("BonusText", bonus);
            // The bonus chapter's LevelText of 23 matches its 23 available stars at one per level,
            // as chapter 1's 13 matches its 39 at three per level.
            Assert.Contains("LevelText \"23\"", bonus);
            run.Do("OnButtonTapped_Back");
            run.Do("wait 0.1");

            // The three secret items open Grassy Hill (chapter 6), which starts its level at once.
            run.Eval(() => { Player.AddItem(1); Player.AddItem(2); Player.AddItem(3); return ""; });
            run.Load("UI_ChapterSelect");
            Assert.Contains("GrassyHill_Butterflies \"0\"", run.Do("show"));
            run.Do("OnButtonTapped_GrassyHill");
            run.Do("wait 0.1");
            // Level138 is the same id that the Rules region gives three stars to show that Grassy
            // Hill's stars don't count.
            Assert.Equal("Level138", run.Scene);

            // The prologue: its comic, then its level.
            run.Load("UI_ChapterSelect");
            run.Do("OnButtonTapped_Prologue");
            run.Do("wait 10");
            Assert.Contains("Comic [image comic_1]", run.Do("show"));
            run.Do("OnTapped");
            run.Do("wait 2");
            // The prologue runs with CurrentLevel 0, even though its scene is Level124, and
            // CurrentPrologueLevel reads 1.
            Assert.Equal("0 1 Level124", run.Eval(() => Player.CurrentLevel + " " + CritterEscape.CurrentPrologueLevel + " " + EngineHost.ActiveScene));
        }
    }

    [Fact]
    public void ChaptersTwoAndThreeAskForAnAdAndStayLockedWithoutOne()
    {
        using (var run = GameRun.ToMain())
        {
            run.Load("UI_ChapterSelect");
            // PurchaseProduct with no argument asks for chapter 2, and with 2 it asks for chapter
            // 3. Each call logs showKds with the object and message that a successful video is
            // answered on.
            string asked = run.Do("PurchaseProduct");
            Assert.Contains("edu.Ka.showKds(video, 14, Unlock_Chapter2,ZjzVideoSuccess,level2)", asked);
            // The test host has no ad to show, so the toast call follows, and after the wait
            // neither chapter is unlocked.
            Assert.Contains("edu.Ka.toast(暂无广告)", asked);
            asked = run.Do("PurchaseProduct 2");
            Assert.Contains("edu.Ka.showKds(video, 14, Unlock_Chapter3,ZjzVideoSuccess,level3)", asked);
            Assert.Contains("edu.Ka.toast(暂无广告)", asked);
            run.Do("wait 3");
            Assert.Equal("False False", run.Eval(() => Player.ChapterUnlocked(2) + " " + Player.ChapterUnlocked(3)));

            // The test's own call of the success answer, as the phone would send it; taps wait for the unlock's animation.
            Assert.Equal("False", run.Eval(() => { GameObject.Find("Unlock_Chapter2").SendMessage("ZjzVideoSuccess", "level2"); return ChapterSelectMenu.instance.isReady.ToString(); }));
            string unlocked = run.Do("wait 3");
            // The unlock is written to the levels container during that wait, and only then does
            // ChapterUnlocked(2) turn True.
            Assert.Contains("Saving data for container [levels]", unlocked);
            Assert.Equal("True False", run.Eval(() => Player.ChapterUnlocked(2) + " " + Player.ChapterUnlocked(3)));

            // Chapter 3's unlock goes on to its level select.
            run.Load("UI_ChapterSelect");
            // Chapter 3's success answer does not stop at the chapter select: it goes on to the
            // level select with CurrentChapter 3.
            run.Eval(() => { GameObject.Find("Unlock_Chapter3").SendMessage("ZjzVideoSuccess", "level3"); return ""; });
            run.Do("wait 3");
            Assert.Equal("True 3 UI_LevelSelect", run.Eval(() => Player.ChapterUnlocked(3) + " " + Player.CurrentChapter + " " + EngineHost.ActiveScene));
        }
    }

    [Fact]
    public void LevelSelectPagesTheChapterWithLocksAndStarsAndStartsAnOpenLevel()
    {
        using (var run = GameRun.ToMain())
        {
            // Level 1 done with all three stars, level 6 (Index 2) open, the rest of chapter 1 locked.
            run.Eval(() => { Player.SetLevelProgress(1, 7); Player.UnlockLevel(6); PlayerPrefs.SetInt("lsmp", 2); return ""; });
            run.Load("UI_ChapterSelect");
            run.Do("OnButtonTapped_Chapter1");
            run.Do("wait 0.1");
            string screen = run.Do("show");
            // Chapter 1's levels are spread over two page clones, the two pages the swipe test
            // below relies on.
            Assert.Equal(2, screen.Split('\n').Count(l => l.Contains("PanelTemplate(Clone)")));
            Assert.Contains("LevelText \"13\"", screen);
            Assert.Contains("Text_Stars \"3 / 39\"", screen);
            // Only unlocked levels are listed, each as its LevelText and its count of enabled
            // stars. Level 1 shows 3 stars, and level 6 appears as 2 with none, because its text
            // is its Index and not its id.
            Assert.Equal("1:3 2:0", run.Eval(() => string.Join(" ", UnityEngine.Object.FindObjectsOfType<LevelSelectMenuLevel>().Where(l => !l.Locked.enabled)
                .Select(l => l.LevelText.text + ":" + new[] { l.Star1, l.Star2, l.Star3 }.Count(star => star.enabled)))));
            // The scroll snap starts on page 2, the value stored in lsmp.
            Assert.Equal("2", run.Eval(() => UnityEngine.Object.FindObjectsOfType<HorizontalScrollSnap>().Single().TargetPage.ToString()));

            // Tapping locked level 7 only logs the refusal, and the scene stays the level select.
            Assert.Contains("Level not unlocked", run.Do("OnLevelTapped 7"));
            run.Do("OnButtonTapped_Back");
            run.Do("wait 0.1");
            // Going back keeps lsmp at 2.
            Assert.Equal("UI_ChapterSelect 2", run.Eval(() => EngineHost.ActiveScene + " " + PlayerPrefs.GetInt("lsmp")));

            // An open level: its transition comic, then the level.
            run.Do("OnButtonTapped_Chapter1");
            run.Do("wait 0.1");
            run.Do("OnLevelTapped 6");
            run.Do("wait 0.5");
            Assert.Equal("Level6", run.Scene);
        }
    }

    [Fact]
    public void ALevelSelectPageTurnedByASwipeIsThePageOfTheNextVisit()
    {
        using (var run = GameRun.ToMain())
        {
            // Chapter 1 has two pages: the second swipe to the left finds no third.
            run.Load("UI_ChapterSelect");
            // Each drag moves right to left over 0.3 seconds. The first drag turns to page 2, and
            // the second has no page to go to, so the page stays 2. Back and the second entry then
            // read the page that the swipe left behind.
            run.Do("OnButtonTapped_Chapter1", "wait 0.1", "drag 900 300 300 320 0.3", "drag 900 300 300 320 0.3", "OnButtonTapped_Back", "wait 0.1");
            run.Do("OnButtonTapped_Chapter1", "wait 0.1");
            Assert.Equal("2", run.Eval(() => UnityEngine.Object.FindObjectsOfType<HorizontalScrollSnap>().Single().TargetPage.ToString()));
        }
    }

    [Fact]
    public void SettingsListTheServicesLanguagesAndSpanishSwitchesTheTextsAndTheNextStart()
    {
        SdkService.Service.Start();
        try
        {
            string data;
            using (var run = GameRun.ToMain())
            {
                data = run.DataPath;
                // A label of the scene, as it loads: string 228 in English.
                run.Eval(() =>
                {
                    // The label is created inactive and only activated after StringId and
                    // SizeOverrides are set. Unity runs a component's start-up on activation, so
                    // LocalizedText starts with both set, as a label in a loaded scene would.
                    GameObject label = new GameObject("Thanks");
                    label.SetActive(false);
                    LocalizedText text = label.AddComponent<LocalizedText>();
                    text.StringId = 228;
                    text.SizeOverrides = new System.Collections.Generic.List<LocalizedText.FontSizeOverride>();
                    label.SetActive(true);
                    return "";
                });
                run.Do("OnButtonTapped_Settings", "wait 1.2", "ChangeLanguagePressed");
                string list = run.Do("show");
                // In English, string 228 is the same Thank you! that the support modal shows after
                // a send.
                Assert.Contains("Thanks \"Thank you!\"", list);
                Assert.Contains("Text_CurrentLanguage \"English\"", list);
                Assert.Contains("Text \"Español\"", list);

                // The current language changes nothing; Spanish is loaded from the service.
                run.Do("LanguageSelected 1");
                Assert.DoesNotContain("Panel_Modal", run.Do("show"));
                run.Do("ChangeLanguagePressed", "LanguageSelected 2");
                // Sleep gives the Spanish strings time to arrive from the service before the
                // screen is read.
                run.Sleep(2);
                string screen = run.Do("show");
                // The label created earlier now shows the Spanish text without being made again,
                // so an existing LocalizedText takes the new language.
                Assert.Contains("Thanks \"¡Gracias!\"", screen);
                Assert.Contains("Text_CurrentLanguage \"Español\"", screen);
                Assert.DoesNotContain("Panel_Modal", screen);
            }

            using (var run = GameRun.ToMain(data))
            {
                // The second start's log reports Spanish set from the saved data.
                Assert.Contains("Setting Language to [Spanish] Succeeded!", run.Log);
            }
        }
        finally
        {
            SdkService.Service.Stop();
        }
    }

    [Fact]
    public void TallyShowsTheStarsAndGoesOnByReplayNextAndBack()
    {
        using (var run = GameRun.ToMain())
        {
            run.Load("UI_ChapterSelect");
            run.Do("OnButtonTapped_Chapter1");
            run.Do("wait 0.1");
            run.Do("OnLevelTapped 1");
            // The long wait covers level 1's transition comic before OnTapped dismisses it.
            run.Do("wait 14");
            run.Do("OnTapped");
            run.Do("wait 2");
            Assert.Equal("Level1", run.Scene);

            // Escaped with the crystal; level 1's challenge (Greedy, nothing to pick up) is met: three stars.
            run.Eval(() => { CritterEscape.FoundCrystal = true; CritterEscape.LevelCompleted(); return ""; });
            run.Do("wait 1.5");
            Assert.Equal("UI_Tally", run.Scene);
            run.Do("wait 4");
            // All three stars are at full alpha, and the result StringId differs from the 69 that
            // the two-star tally in StarsAndTheNextLevel shows.
            Assert.Equal("67 1 1 1", run.Eval(() =>
            {
                TallyMenu menu = UnityEngine.Object.FindObjectsOfType<TallyMenu>().Single();
                return menu.Text_Result.StringId + " " + menu.Image_Star1.color.a + " " + menu.Image_Star2.color.a + " " + menu.Image_Star3.color.a;
            }));
            Assert.Contains("Text_Level \"1\"", run.Do("show"));

            // Replay: the level again (its comic was seen); Next: the next level by Index, after the ad call.
            run.Do("OnButtonTapped_Replay");
            run.Do("wait 2");
            Assert.Equal("Level1", run.Scene);
            run.Eval(() => { CritterEscape.LevelCompleted(); return ""; });
            run.Do("wait 5.5");
            // Next's Do output holds the interstitial showKds call, and then Level6 loads, the
            // level after level 1 by Index.
            Assert.Contains("edu.Ka.showKds(interstitial, 15)", run.Do("OnButtonTapped_Next"));
            run.Do("wait 1.5");
            Assert.Equal("Level6", run.Scene);
            run.Eval(() => { CritterEscape.LevelCompleted(); return ""; });
            run.Do("wait 5.5");
            // Back from the tally goes to the level select, not to the chapter select.
            run.Do("OnButtonTapped_Back");
            run.Do("wait 2");
            Assert.Equal("UI_LevelSelect", run.Scene);
        }
    }

    [Fact]
    public void CostumesShowTheirTextsAndProgressAndOnlyAnOwnedOneIsEquipped()
    {
        string data;
        using (var run = GameRun.ToMain())
        {
            data = run.DataPath;
            run.Do("OnButtonTapped_Costumes");
            run.Do("wait 3.5");
            Assert.Equal(16, run.Do("show").Split('\n').Count(l => l.Contains("Template_Costume(Clone)")));

            // Costume 1 (Jester) is locked: its texts and progress, no Equip.
            run.Do("OnButtonTapped_Costume 1");
            run.Do("wait 1.5");
            string screen = run.Do("show");
            Assert.Contains("Text_UnlockProgress \"0 / 100\"", screen);
            Assert.DoesNotContain("Panel_Unlocked", screen);
            // The name, description and unlock description are given as string ids, and the
            // progress slider is at 0 with no progress made.
            Assert.Equal("43 44 186 0", run.Eval(() =>
            {
                CostumeMenu menu = UnityEngine.Object.FindObjectsOfType<CostumeMenu>().Single();
                return menu.Text_Name.StringId + " " + menu.Text_Description.StringId + " " + menu.Text_UnlockDescription.StringId + " " + menu.Slider_UnlockProgress.value;
            }));

            // Costume 3 (Firefighter) owned after 300 burned enemies: Equip, then it is the one worn.
            run.Eval(() => { Player.UpdateCostumeUnlockProgress(3, 300); return ""; });
            run.Do("OnButtonTapped_Costume 3");
            run.Do("wait 1.5");
            Assert.Contains("Panel_Unlocked_Equip", run.Do("show"));
            run.Do("OnButtonTapped_Equip");
            // Equip switches the panel from its Equip state to its Equipped state.
            Assert.Contains("Panel_Unlocked_Equipped", run.Do("show"));
            run.Do("OnButtonTapped_Back");
            run.Do("wait 1.5");
            Assert.Equal("UI_Main", run.Scene);
        }

        using (var run = GameRun.ToMain(data))
        {
            // Opening the costume screen in the next start logs costume 3 as the default, so the
            // equip was saved.
            Assert.Contains("Default costume: [3]", run.Do("OnButtonTapped_Costumes") + run.Do("wait 0.1"));
        }
    }

    [Fact]
    public void MediaItemsOpenByCompletedLevelsAndPlayTheirMovieOrComic()
    {
        using (var run = GameRun.ToMain())
        {
            run.Do("OnButtonTapped_Media");
            run.Do("wait 0.1");
            // With nothing completed, item 1 logs no movie call and show lists its LockedPanel.
            Assert.DoesNotContain("PlayFullScreenMovie", run.Do("OnTapped 1") + run.Do("wait 1"));
            Assert.Contains("LockedPanel", run.Do("show"));

            // The prologue (level 0) and level 1 done open the intro movie and comics 1 and 2.
            run.Eval(() => { Player.SetLevelProgress(0, 1); Player.SetLevelProgress(1, 1); return ""; });
            run.Load("UI_Media");
            // Item 1 now plays intro.mp4 through Handheld.PlayFullScreenMovie.
            Assert.Contains("Handheld.PlayFullScreenMovie(intro.mp4)", run.Do("OnTapped 1") + run.Do("wait 0.2"));

            // Item 3 is comic 2: after 7.5 seconds and then 7 more, it is on its second and then
            // its third image.
            run.Do("OnTapped 3");
            run.Do("wait 7.5");
            Assert.Contains("Comic [image comic_2_2]", run.Do("show"));
            run.Do("wait 7");
            Assert.Contains("Comic [image comic_2_3]", run.Do("show"));
            run.Do("OnTapped 13");
            run.Do("wait 2");
            Assert.DoesNotContain("ComicMenu", run.Do("show"));
            // Once the comic is closed, cm2 is 1, which marks comic 2 as seen.
            Assert.Equal("1", run.Eval(() => PlayerPrefs.GetInt("cm2").ToString()));
            run.Do("OnButtonTapped_Back");
            run.Do("wait 0.1");
            Assert.Equal("UI_Main", run.Scene);
        }
    }

    [Fact]
    public void AComicOrPreviewDismissedOpensTheNextOneItsHandlerShows()
    {
        using (var run = GameRun.ToMain())
        {
            // Each first one's handler shows the second; gameplay stays paused under the second preview.
            run.Eval(() => { ComicMenu.Show(1, false, () => ComicMenu.Show(2)); return ""; });
            run.Do("wait 9", "OnTapped", "wait 2");
            Assert.Contains("Comic [image comic_2]", run.Do("show"));

            run.Eval(() => { PreviewMenu.Show(CritterEscape.Previews[21], () => PreviewMenu.Show(CritterEscape.Previews[22])); return ""; });
            run.Do("wait 3");
            // OnTapped is called on the preview directly. Single also proves that only one
            // PreviewMenu remains after the handler opened the next one.
            run.Eval(() => { UnityEngine.Object.FindObjectsOfType<PreviewMenu>().Single().OnTapped(); return ""; });
            run.Do("wait 1");
            // The title matches preview 22, and GameplayActive is False, so the pause carries over
            // to the second preview.
            Assert.Equal("True False", run.Eval(() => (UnityEngine.Object.FindObjectsOfType<PreviewMenu>().Single().Preview_Title.StringId == CritterEscape.Previews[22].Name) + " " + CritterEscape.GameplayActive));
        }
    }

    [Fact]
    public void AComicSeenJustBeforeQuittingIsStillMarkedSeenAfterARestart()
    {
        string data;
        using (var run = GameRun.ToMain())
        {
            data = run.DataPath;
            run.Eval(() => { Player.SetLevelProgress(0, 1); return ""; });
            run.Load("UI_Media");
            // Media item 2 is comic 1, as item 3 is comic 2, and the run ends two seconds after
            // the comic closes.
            run.Do("OnTapped 2", "wait 20", "OnTapped 13", "wait 2");
        }
        using (var run = GameRun.ToMain(data))
        {
            // cm1, read in the new start, shows that the seen mark reached the saved data.
            Assert.Equal("1", run.Eval(() => PlayerPrefs.GetInt("cm1").ToString()));
        }
    }

    #endregion

    #region Rules

    [Fact]
    public void UnlockRulesForLevelsChaptersBonusLevelsAndCostumes()
    {
        using (var run = GameRun.ToMain())
        {
            // A fresh profile: the prologue and chapter 1's first level.
            Assert.Equal("True True False False", run.Eval(() => Player.LevelUnlocked(0) + " " + Player.ChapterUnlocked(1) + " " + Player.LevelUnlocked(6) + " " + Player.ChapterUnlocked(2)));

            // A chapter's unlock opens its first level by Index only.
            Assert.Equal("True False", run.Eval(() => { Player.UnlockChapter(2); return Player.LevelUnlocked(53) + " " + Player.LevelUnlocked(54); }));

            // Bonus levels open by the stars of chapters 1-5, 12 for each Index; prologue and Grassy Hill stars don't count.
            Assert.Equal("False 0", run.Eval(() => { Player.SetLevelProgress(0, 7); Player.SetLevelProgress(138, 7); return Player.LevelUnlocked(109) + " " + Player.StarsCollected; }));
            // Four chapter-1 levels at three stars make 12, which opens 109, the first bonus
            // level. Level 110 stays locked, since at 12 for each Index it needs 24.
            Assert.Equal("True False 12", run.Eval(() =>
            {
                foreach (int id in new[] { 1, 6, 7, 8 })
                    Player.SetLevelProgress(id, 7);
                return Player.LevelUnlocked(109) + " " + Player.LevelUnlocked(110) + " " + Player.StarsCollected;
            }));

            // Costume 0 is always owned, another once its counter reaches the requirement (costume 3: 300).
            Assert.Equal("True False True", run.Eval(() =>
            {
                bool always = Player.HasCostume(0);
                // 299 falls one short of 300, and a later update of 1 reaches it, so each update
                // adds to the counter and does not replace it.
                Player.UpdateCostumeUnlockProgress(3, 299);
                bool short1 = Player.HasCostume(3);
                Player.UpdateCostumeUnlockProgress(3, 1);
                return always + " " + short1 + " " + Player.HasCostume(3);
            }));
        }
    }

    [Fact]
    public void StarsAndTheNextLevel()
    {
        using (var run = GameRun.ToMain())
        {
            // Three a level in chapters 1-4, one a level in the bonus chapter, none in Grassy Hill; one for each flag.
            Assert.Equal("39 23 0", run.Eval(() => Player.StarsAvailableForChapter(1) + " " + Player.StarsAvailableForChapter(5) + " " + Player.StarsAvailableForChapter(6)));
            Assert.Equal("1 2 3 6", run.Eval(() =>
            {
                // Progress 1, 3 and 7 set one, two and three flags and give 1, 2 and 3 stars, so
                // chapter 1 totals 6.
                Player.SetLevelProgress(6, 1);
                Player.SetLevelProgress(7, 3);
                Player.SetLevelProgress(8, 7);
                return Player.StarsCollectedForLevel(6) + " " + Player.StarsCollectedForLevel(7) + " " + Player.StarsCollectedForLevel(8) + " " + Player.StarsCollectedForChapter(1);
            }));

            // By Index within the chapter; after its last level the next chapter's first once that is unlocked; none after chapter 3.
            Assert.Equal("7 -1 53 -1", run.Eval(() =>
            {
                // After level 6 comes 7. Level 17 is chapter 1's last, so NextLevel is -1 until
                // chapter 2 opens and then 53. Level 108 gives -1.
                Player.CurrentLevel = 6;
                int inChapter = Player.NextLevel;
                Player.CurrentLevel = 17;
                int locked = Player.NextLevel;
                Player.UnlockChapter(2);
                int opened = Player.NextLevel;
                Player.CurrentLevel = 108;
                return inChapter + " " + locked + " " + opened + " " + Player.NextLevel;
            }));

            // The tally of an escape with the challenge met but no crystal: two stars, and no Next after the last level.
            run.Eval(() => { CritterEscape.ResetLevelStats(); CritterEscape.LevelEscaped = true; SceneManager.LoadScene("UI_Tally"); return ""; });
            run.Do("wait 4");
            Assert.Equal("69 1 1 0", run.Eval(() =>
            {
                TallyMenu menu = UnityEngine.Object.FindObjectsOfType<TallyMenu>().Single();
                return menu.Text_Result.StringId + " " + menu.Image_Star1.color.a + " " + menu.Image_Star2.color.a + " " + menu.Image_Star3.color.a;
            }));
            // With no next level, the tally shows no Next button.
            Assert.DoesNotContain("Button_Next", run.Do("show"));
        }
    }

    #endregion
}
