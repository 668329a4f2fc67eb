/*
 * Runs the level-result menu. OnAwake fills the chapter, level and star texts from the current
 * level's data, picks the result message, and puts every animated element in its hidden start
 * state. Start then brings the elements in with staggered tweens while the critter intro plays,
 * shows a check for each objective met and then as many stars, and sets isReady at the end. The
 * three button handlers act only when isReady is set and clear it, so one tap wins. Each starts a
 * critter exit animation and runs the scene or level change after a delay. OnAwake and two
 * handlers also make guarded calls into Android Java classes.
 */
using System.Collections;
using Norvelia.Core.Client.Utilities;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TallyMenu : BaseMenu
{
    public TallyIntro Intro;

    public Transform Panel_Main;

    public Transform StarLayout;

    public Transform TitleGroup;

    public Transform Button_Back;

    public Transform Button_Replay;

    public Transform Button_Next;

    public Image Image_Star1, Image_Star2, Image_Star3;

    public Image Image_Check1, Image_Check2, Image_Check3;

    public LocalizedText Text_Chapter;

    public LocalizedText Text_Result;

    public Text Text_Level, Text_Stars;

    private bool isReady;

    protected override void OnAwake()
    {
        LevelMetadata leveldata = CritterEscape.GetLevelData(Player.CurrentLevel);

        ChapterMetadata chapterdata = CritterEscape.GetChapterData(leveldata.ChapterId);

        Text_Chapter.SetSource(chapterdata.Name);
        Text_Level.text = leveldata.Index.ToString();
        // Collected over available stars for the whole chapter, for example "7 / 12".
        Text_Stars.text = string.Format("{0} / {1}", Player.StarsCollectedForChapter(chapterdata.Id), Player.StarsAvailableForChapter(chapterdata.Id));

        // One star per flag; a count of 0 matches no case and leaves Text_Result on its existing
        // source.
        int stars = (CritterEscape.LevelEscaped ? 1 : 0) +
                    (CritterEscape.FoundCrystal ? 1 : 0) +
                    (CritterEscape.ChallengeCompleted ? 1 : 0);

        switch (stars)
        {
            case 1:
                Text_Result.SetSource(68);
                break;
            case 2:
                Text_Result.SetSource(69);
                break;
            case 3:
                Text_Result.SetSource(67);
                break;
        }

        // Next appears only when Player.NextLevel is positive; Start checks activeInHierarchy to
        // decide whether to animate it.
        Button_Next.gameObject.SetActive(Player.NextLevel > 0);

        // Start undoes these offsets by the same amounts: the title moves up 300, the star row
        // down 200 and the panel right 1000, so each one tweens back to where it was placed.
        TitleGroup.transform.localPosition += (Vector3.up * 300f);
        StarLayout.localPosition += (Vector3.up * -200f);
        Panel_Main.localPosition += (Vector3.right * 1000f);

        // Everything Start reveals begins fully transparent or at zero scale.
        Text_Result.text.SetAlpha(0f);

        Image_Star1.SetAlpha(0f);
        Image_Star2.SetAlpha(0f);
        Image_Star3.SetAlpha(0f);

        Image_Check1.SetAlpha(0f);
        Image_Check2.SetAlpha(0f);
        Image_Check3.SetAlpha(0f);

        Button_Back.localScale = Vector3.zero;
        Button_Replay.localScale = Vector3.zero;
        Button_Next.localScale = Vector3.zero;

        try
        {
            // Calls static method b on the named Java class. When that returns nonzero, it calls
            // showKds with "banner" and 6 on a second class. Any exception from these calls is
            // swallowed.
            AndroidJavaClass jc = new AndroidJavaClass("com.jym.zjgs.mi.a");
            int ret = jc.CallStatic<int>("b");
            if (ret != 0)
            {
                AndroidJavaClass jc1 = new AndroidJavaClass("edu.Ka");
                jc1.CallStatic("showKds", "banner", 6);
            }
        }
        catch
        {
        }

    }

    /// <summary>
    /// Runs as a coroutine. The title starts moving at 0 s and the panel at 0.15 s; checks begin
    /// about 0.65 s in, each shown check adding 0.25 s and each star 0.15 s.
    /// </summary>
    private IEnumerator Start()
    {
        // Starts the critter's score animation; its isEntering flag keeps spin input off until
        // that routine ends.
        Intro.PlayIntro();

        LeanTween.moveLocalY(TitleGroup.gameObject, TitleGroup.transform.localPosition.y - 300f, 0.5f).setEase(LeanTweenType.easeOutBack);

        yield return new WaitForSeconds(0.15f);

        LeanTween.moveLocalX(Panel_Main.gameObject, Panel_Main.localPosition.x - 1000f, 0.5f).setEase(LeanTweenType.easeOutBack);

        yield return new WaitForSeconds(0.5f);

        int stars = 0;

        if (CritterEscape.LevelEscaped)
        {
            stars++;
            LeanTween.alpha(Image_Check1.gameObject, 1f, 0.1f);
            LeanTween.scale(Image_Check1.gameObject, Vector3.one, 1f).setFrom(Vector3.zero).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(0.25f);
        }

        if (CritterEscape.FoundCrystal)
        {
            stars++;
            LeanTween.alpha(Image_Check2.gameObject, 1f, 0.1f);
            LeanTween.scale(Image_Check2.gameObject, Vector3.one, 1f).setFrom(Vector3.zero).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(0.25f);
        }

        // The third check also needs ChallengeFailed to be false, which OnAwake's count does not
        // test, so fewer stars can appear here than the result text's tier implies.
        if (CritterEscape.ChallengeCompleted && !CritterEscape.ChallengeFailed)
        {
            stars++;
            LeanTween.alpha(Image_Check3.gameObject, 1f, 0.1f);
            LeanTween.scale(Image_Check3.gameObject, Vector3.one, 1f).setFrom(Vector3.zero).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(0.25f);
        }

        // Stars light in order up to the count; for example, two checks light Star1 and Star2 and
        // skip Star3.
        if (stars >= 1)
        {
            LeanTween.alpha(Image_Star1.gameObject, 1f, 0.1f);
            LeanTween.scale(Image_Star1.gameObject, Vector3.one, 0.5f).setFrom(Vector3.one * 5f).setEase(LeanTweenType.easeOutBounce);
            yield return new WaitForSeconds(0.15f);
        }
        if (stars >= 2)
        {
            LeanTween.alpha(Image_Star2.gameObject, 1f, 0.1f);
            LeanTween.scale(Image_Star2.gameObject, Vector3.one, 0.5f).setFrom(Vector3.one * 5f).setEase(LeanTweenType.easeOutBounce);
            yield return new WaitForSeconds(0.15f);
        }

        if (stars >= 3)
        {
            LeanTween.alpha(Image_Star3.gameObject, 1f, 0.1f);
            LeanTween.scale(Image_Star3.gameObject, Vector3.one, 0.5f).setFrom(Vector3.one * 5f).setEase(LeanTweenType.easeOutBounce);
            yield return new WaitForSeconds(0.15f);
        }

        LeanTween.alpha(Text_Result.gameObject, 1f, 0.5f);
        LeanTween.scale(Text_Result.gameObject, Vector3.one, 1f).setFrom(Vector3.one * 5f).setEase(LeanTweenType.easeOutBounce);

        yield return new WaitForSeconds(0.25f);

        LeanTween.moveLocalY(StarLayout.gameObject, StarLayout.localPosition.y + 200f, 0.5f).setEase(LeanTweenType.easeOutBack);

        LeanTween.alpha(Button_Back.gameObject, 1f, 0.15f);
        LeanTween.scale(Button_Back.gameObject, Vector3.one, 1f).setEase(LeanTweenType.easeOutElastic);

        yield return new WaitForSeconds(0.15f);

        LeanTween.alpha(Button_Replay.gameObject, 1f, 0.15f);
        LeanTween.scale(Button_Replay.gameObject, Vector3.one, 1f).setEase(LeanTweenType.easeOutElastic);

        // When OnAwake hid Next, the extra 0.15 s wait is skipped too.
        if (Button_Next.gameObject.activeInHierarchy)
        {
            yield return new WaitForSeconds(0.15f);

            LeanTween.alpha(Button_Next.gameObject, 1f, 0.15f);
            LeanTween.scale(Button_Next.gameObject, Vector3.one, 1f).setEase(LeanTweenType.easeOutElastic);
        }

        yield return new WaitForSeconds(0.5f);

        // Buttons respond only from here on, 0.5 s after the last button starts scaling in.
        isReady = true;
    }

    public void OnButtonTapped_Back()
    {
        if (!isReady)
        {
            return;
        }

        // Cleared before the exit, so further taps on any button return early during the delay.
        isReady = false;

        Intro.PlayMain();

        // The scene change waits 1.8 s while the wave animation from PlayMain plays, and the theme
        // is switched before the scene loads.
        ThreadedDelegate.ExecuteDelayed(1.8f, () =>
        {
            CritterEscape.SetThemeToMain();
            SceneManager.LoadScene("UI_LevelSelect");
        });
    }

    public void OnButtonTapped_Replay()
    {
        if (!isReady)
        {
            return;
        }

        // As in OnAwake, a failure of the platform call is swallowed, so the replay still goes on.
        try
        {
            AndroidJavaClass jc1 = new AndroidJavaClass("edu.Ka");
            jc1.CallStatic("closeBanner");
        }
        catch
        {
        }

        // Replay reloads the current level after 1.65 s, then destroys this menu.
        isReady = false;

        Intro.PlayReload();

        ThreadedDelegate.ExecuteDelayed(1.65f, () =>
        {
            CritterEscape.LoadLevel(Player.CurrentLevel);
            Destroy(gameObject);
        });
    }

    public void OnButtonTapped_Next()
    {
        if (!isReady)
        {
            return;
        }

        // As in OnAwake, a failure of the platform calls is swallowed, so the next level still loads.
        try
        {
            AndroidJavaClass jc1 = new AndroidJavaClass("edu.Ka");
            jc1.CallStatic("closeBanner");

            // Every level number divisible by 3 passes "video", and every other one passes
            // "interstitial"; for example, level 6 gives video and level 7 gives interstitial.
            if (Player.CurrentLevel % 3 == 0)
            {
                jc1.CallStatic("showKds", "video", 15);
            }
            else
            {
                jc1.CallStatic("showKds", "interstitial", 15);
            }
        }
        catch
        {
        }

        isReady = false;

        Intro.PlayNext();

        // The shortest delay, 1.1 s; PlayNext also stops the critter's coroutines so the continue
        // animation plays uninterrupted.
        ThreadedDelegate.ExecuteDelayed(1.1f, () =>
        {
            CritterEscape.LoadLevel(Player.NextLevel);

            Destroy(gameObject);
        });
    }

    /// <summary>
    /// Same steps as the delayed action in OnButtonTapped_Replay, without the wait.
    /// </summary>
    private void LoadLevel()
    {
        CritterEscape.LoadLevel(Player.CurrentLevel);
        Destroy(gameObject);
    }

    /// <summary>
    /// Same steps as the delayed action in OnButtonTapped_Next, without the wait.
    /// </summary>
    private void LoadNextLevel()
    {
        CritterEscape.LoadLevel(Player.NextLevel);
        Destroy(gameObject);
    }
}
