/*
 * Runs the startup loading screen as a coroutine. It starts the server manager and creeps the bar
 * toward 90% while waiting, then creates the persistent CritterEscape object once per run. An old
 * save found on disk is turned into full unlocks, and the bar then fills before the main menu
 * loads. Awake resets the time scale and applies the saved mute setting before the first frame.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : BaseMenu
{
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PUBLIC FIELDS :                                      
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    public bool AllLevelsPlayable;
    public Text Label_Static_Loading;
    public Image LoadingBar_Background;
    public Image LoadingBar_Fill;
    public Slider LoadingBar;

    /// <summary>
    /// The bar starts at 10%.
    /// </summary>
    private float progress = .1f;

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PUBLIC VIRTUAL FUNCTIONS :                           
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    protected override void Awake()
    {
        Time.timeScale = 1;

        // Applies the stored mute setting globally by silencing the audio listener.
        AudioListener.volume = Player.Muted ? 0 : 1;
        LoadingBar.value = progress;

        AndroidJavaClass currentActivityClass = new AndroidJavaClass("edu.Ka");
        currentActivityClass.CallStatic("unityInit2");
    }

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PRIVATE ROUTINES :                                  
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    private IEnumerator Start()
    {
        Time.timeScale = 1f;
        CritterEscape.SetThemeToMain();

        // The guard keeps a return to this scene from starting the server manager again.
        if (!ServerManager.Initialized)
            ServerManager.Init();

        // Slowly fill the bar while the server starts up
        while (!ServerManager.Initialized)
        {
            // The bar grows 10% per second but stops gaining at 0.9, so from 0.1 it reaches 0.9
            // after about 8 seconds if the server is still not ready.
            if (LoadingBar.value < 0.9f)
                LoadingBar.value += Time.deltaTime * 0.1f;

            yield return null;
        }

        // The guard limits the persistent object and the analytics session to one per run;
        // DontDestroyOnLoad keeps the object across scenes.
        if (!CritterEscape.Initialized)
        {
            // Create the master controller object
            GameObject go = new GameObject("CritterEscape");
            DontDestroyOnLoad(go);

            // Start new session for analytics
            Analytics.StartSession();

            // Ready to begin
            CritterEscape.Initialized = true;
        }

        yield return null;

        // Any .txt file in the persistent data folder counts as an old save. The files are deleted
        // and all content is unlocked.
        if (CheckForOldSaveFile())
            OldSaveExisted();

        // Finish filling the bar
        while (LoadingBar.value < 1f)
        {
            // The bar finishes at 25% per second, so from 0.9 the rest takes about 0.4 seconds.
            LoadingBar.value += Time.deltaTime * 0.25f;
            yield return null;
        }

        // Hold 100% on screen for a bit before disappearing
        yield return new WaitForSeconds(0.1f);

        // Animate the text, bar, background, and bar scale
        Label_Static_Loading.CrossFadeAlpha(0f, 0.25f, true);
        LoadingBar_Background.CrossFadeAlpha(0f, 0.25f, true);
        LoadingBar_Fill.CrossFadeAlpha(0f, 0.25f, true);
        // setUseEstimatedTime makes the tween run on real time, independent of the time scale.
        LeanTween.scale(LoadingBar.gameObject, Vector3.zero, 0.25f).setEase(LeanTweenType.easeInBack).setUseEstimatedTime(true);
        yield return new WaitForSeconds(0.25f);

        SceneManager.LoadScene("UI_Main");
    }

    private bool CheckForOldSaveFile()
    {
        bool found = false;

        // Lists only the top level of the folder, deletes each .txt file found and returns true if
        // there was at least one.
        string[] files = Directory.GetFiles(Application.persistentDataPath, "*.txt");
        if (files != null && files.Length > 0)
        {
            foreach (string txtFile in files)
            {
                Debug.LogFormat("Found txt file [{0}]", txtFile);
                File.Delete(txtFile);

                found = true;
            }
        }

        return found;
    }

    private bool TestLoadSave(string id)
    {
        // Builds the path from the first ten characters of id plus ".txt"; an id shorter than ten
        // characters makes Substring throw.
        string path = string.Format("{0}/{1}", Application.persistentDataPath, id.Substring(0, 10) + ".txt");
        Debug.LogFormat("Checking for Old Save file at path [{0}]", path);

        if (File.Exists(path))
        {
            Debug.Log("*** FOUND **** Deleting Old Save file");
            File.Delete(path);

            return true;
        }

        return false;
    }

    private void OldSaveExisted()
    {
        // Marks every level Completed, grants items 1 to 3, sets each costume's unlock progress to
        // its requirement, and then saves once.
        Debug.LogFormat("Unlocking content for old player that upgraded the game.");

        // Unlock all levels
        foreach (LevelMetadata level in CritterEscape.Levels.Values)
            Player.SetLevelProgress(level.LevelId, (int)LevelProgress.Completed);

        // Unlock the starter items
        Player.AddItem(1, false);
        Player.AddItem(2, false);
        Player.AddItem(3, false);

        // Unlock the costumes
        foreach (CostumeMetadata costume in CritterEscape.Costumes.Values)
            Player.SetCostumeUnlockProgress(costume.Id, costume.UnlockRequirement);

        // Save the unlocks
        Player.Save();
    }
}
