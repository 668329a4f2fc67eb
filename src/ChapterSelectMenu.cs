using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Norvelia;

public class ChapterSelectMenu : BaseMenu {

    #region Properties

    /// <summary>
    /// Singleton instance that allows us to use this class's self methods with UnityEvents
    /// that are initialized in the Inspector.
    /// </summary>
    public static ChapterSelectMenu instance;

    public HorizontalScrollSnap controller;

    /// <summary>
    /// The three item markers show only while the chapter is locked; the butterfly count shows only
    /// once it is unlocked.
    /// </summary>
    public GameObject GrassyHill_Locked, GrassyHill_Item1_Owned, GrassyHill_Item2_Owned, GrassyHill_Item3_Owned;
    public Text GrassyHill_Butterflies, TotalStarsCollected;

    public bool isReady;

    #endregion

    #region Methods

    protected override void OnAwake() {
        instance = this;

        TotalStarsCollected.text = string.Format("{0} / {1}", Player.StarsCollected, Player.StarsAvailable);

        // The chapter is locked unless all of items 1, 2 and 3 are owned.
        GrassyHill_Locked.SetActive(!Player.HasItem(1) || !Player.HasItem(2) || !Player.HasItem(3));
        if (GrassyHill_Locked.activeInHierarchy) {
            GrassyHill_Item1_Owned.SetActive(Player.HasItem(1));
            GrassyHill_Item2_Owned.SetActive(Player.HasItem(2));
            GrassyHill_Item3_Owned.SetActive(Player.HasItem(3));
        }
        else {
            GrassyHill_Butterflies.text = Player.Data.TotalButterfliesCollected.ToString();
        }
    }

    #endregion

    #region Monobehavior Messages

    /// <summary>
    /// Unity Monobehavior method called before rendering the first frame update.
    /// </summary>
    private void Start() {
        CritterEscape.SetThemeToMain();

        // Returns to the page saved on leaving this menu, or page 1 if none is stored.
        controller.StartPage = PlayerPrefs.GetInt("csmp", 1);
        controller.Initialize();

        isReady = true;
    }

    private void OnDestroy() {
        // Saved here so that leaving through any button restores the same page next time.
        PlayerPrefs.SetInt("csmp", controller.TargetPage);
        PlayerPrefs.Save();
    }

    #endregion

    #region Events

    /// <summary>
    /// Navigates back to the main menu.
    /// </summary>
    public void OnButtonTapped_Back() {
        if (!isReady) return;
        isReady = false;

        SceneManager.LoadScene("UI_Main");
    }

    public void OnButtonTapped_Facebook() {
        Application.OpenURL("http://www.critterescape.example/facebook.php");
    }

    /// <summary>
    /// Loads the intro chapter for the game. No validation check is neccessary since this
    /// level is always available.
    /// </summary>
    public void OnButtonTapped_Prologue() {
        Debug.Log("====>ChapterSelectMenu.OnButtonTapped_Prologue");
        if (!isReady) return;
        isReady = false;

        // Chapter 0 with prologue level 1 always starts the prologue from its first level.
        Player.CurrentChapter = 0;
        CritterEscape.CurrentPrologueLevel = 1;
        CritterEscape.LoadLevel(Player.CurrentLevel);

        Destroy(gameObject);
    }

    /// <summary>
    /// Navigates to the first story chapter.
    /// </summary>
    public void OnButtonTapped_Chapter1() {
        Debug.Log("====>ChapterSelectMenu.OnButtonTapped_Chapter1");
        if (!isReady) return;
        // Unlike chapters 2 and 3, chapter 1 checks ChapterUnlocked before any navigation.
        if (!Player.ChapterUnlocked(1)) return;
        isReady = false;

        Player.CurrentChapter = 1;
        SceneManager.LoadScene("UI_LevelSelect");
    }

    /// <summary>
    /// Navigates to the second story chapter.
    /// </summary>
    public void OnButtonTapped_Chapter2() {
        Debug.Log("====>ChapterSelectMenu.OnButtonTapped_Chapter2");
        if (!isReady) return;
        isReady = false;

        Player.CurrentChapter = 2;
        SceneManager.LoadScene("UI_LevelSelect");
    }

    /// <summary>
    /// Navigates to the third story chapter.
    /// </summary>
    public void OnButtonTapped_Chapter3() {
        Debug.Log("====>ChapterSelectMenu.OnButtonTapped_Chapter3");
        if (!isReady) return;
        isReady = false;

        Player.CurrentChapter = 3;
        SceneManager.LoadScene("UI_LevelSelect");
    }

    /// <summary>
    /// Navigates to the bonus levels for the game.
    /// </summary>
    public void OnButtonTapped_Bonus() {
        Debug.Log("====>ChapterSelectMenu.OnButtonTapped_Bonus");
        if (!isReady) return;
        isReady = false;

        // Bonus levels use chapter number 5; chapter 4 is not used on this menu.
        Player.CurrentChapter = 5;

        SceneManager.LoadScene("UI_LevelSelect");
    }

    /// <summary>
    /// Attempts to load the special 3rd world.
    /// </summary>
    public void OnButtonTapped_GrassyHill() {
        Debug.Log("====>ChapterSelectMenu.OnButtonTapped_GrassyHill");
        if (!isReady) return;
        // The AllLevelsArePlayable setting skips the item check, so the chapter opens without
        // items 1, 2 and 3.
        if (!CritterEscape.AllLevelsArePlayable) {
            if (!Player.HasItem(1) || !Player.HasItem(2) || !Player.HasItem(3)) return;
        }
        isReady = false;

        // Grassy Hill is chapter 6, and it loads a level directly rather than going through the
        // level select scene.
        Player.CurrentChapter = 6;

        CritterEscape.LoadLevel(Player.CurrentLevel);

        Destroy(gameObject);
    }

    #endregion
}
