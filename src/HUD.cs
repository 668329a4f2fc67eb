/*
 * Runs the in-level heads-up display as one instance, created from the "UI/HUD" resource by Show
 * when none exists. OnAwake caches the current level, chapter and challenge metadata and sets up
 * the panels, overlays and challenge icons. Start fades the overlay out, then shows a preview or
 * calls OnReadyToBegin, which creates enemy pointers and sets isReady. Update polls static game
 * state each frame to drive the floating DPad, the challenge icons, the progress text and the
 * alarm flash. The pause, restart and forfeit buttons ignore taps until isReady is set, and
 * restart and forfeit clear it again before fading out.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HUD : BaseMenu
{
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PUBLIC FIELDS :                                      
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    public GameObject Panel_Play;
    public GameObject Panel_Pause;
    public GameObject Panel_Help;

    /// <summary>
    /// Chapter_GrassyHill replaces Chapter_Layout only when the current chapter is 6; OnAwake hides
    /// it in every other chapter.
    /// </summary>
    public GameObject Chapter_GrassyHill;
    public GameObject Chapter_Layout;

    /// <summary>
    /// Overlay_Fade starts opaque when a fade-in was requested. Start tweens it to transparent, and
    /// the level-end events, restart and forfeit tween it back to opaque.
    /// </summary>
    public Image Overlay_Fade;
    /// <summary>
    /// Pulses between half and full opacity while CritterEscape.AlarmDuration is above zero.
    /// </summary>
    public Image Overlay_Alarm;
    public Image Overlay_Goggles;

    public LocalizedText Challenge_Text;
    public Text Challenge_Progress;
    public Image Challenge_Butterfly;
    public Image Challenge_Crystal;
    public Image Challenge_Star;
    public Image Challenge_Complete;
    public Image Challenge_Failed;

    public GameObject Button_Pause;
    /// <summary>
    /// A hidden template; each enemy pointer is a clone placed under the same parent at the same
    /// local position.
    /// </summary>
    public GameObject Template_EnemyPointer;

    /// <summary>
    /// Both DPad parts are shown only while a press is held under the DPad control scheme.
    /// DPad_Touch follows the pointer but stays within 100 units of DPad_Base.
    /// </summary>
    public Transform DPad_Base;
    public Transform DPad_Touch;

    public Image Pause_Muted;
    public LocalizedText Pause_Chapter;
    public LocalizedText Pause_ChallengeName;
    public LocalizedText Pause_ChallengeDescription;
    public Text Pause_Level;

    public GameObject Help_Draw1;
    public GameObject Help_Draw2;
    public GameObject Help_Drag1;
    public GameObject Help_Drag2;

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PUBLIC STATIC FIELDS :                               
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    public static HUD instance;

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PRIVATE FIELDS :                                     
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    private bool isReady;
    /// <summary>
    /// Seconds the alarm has been flashing. A nonzero value tells Update that the overlay still has
    /// to be cleared once the alarm ends.
    /// </summary>
    private float alarmCounter;
    /// <summary>
    /// Set once in OnAwake from Player.CurrentLevel and never refreshed, so the HUD keeps showing
    /// the level it was created for.
    /// </summary>
    private LevelMetadata cachedLevel;
    private ChapterMetadata cachedChapter;
    private ChallengeMetadata cachedChallenge;
    /// <summary>
    /// True between a press and its release under the DPad scheme; it keeps the base from jumping
    /// while the press is held.
    /// </summary>
    private bool dPadActive;

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PROPERTIES :                                     
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    private Vector3 mousePosition
    {
        // Converts the pointer's screen position into this canvas's local space through the canvas
        // camera, so the DPad lines up with the touch. The z of the returned Vector3 is 0.
        get
        {
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, Input.mousePosition, GetComponent<Canvas>().worldCamera, out localPoint);
            return localPoint;
        }
    }

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PRIVATE STATIC FIELDS :                              
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    private static bool needsFade;

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PUBLIC STATIC FUNCTIONS :                            
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    public static void Show(bool fadeIn = true)
    {
        // The flag is static so that the value set here is read by the new instance's OnAwake and
        // Start. If a HUD already exists, only the flag changes.
        needsFade = fadeIn;
        if (instance == null)
            Instantiate(Resources.Load("UI/HUD", typeof(GameObject)));
    }

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PUBLIC VIRTUAL FUNCTIONS :                           
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    protected override void OnAwake()
    {
        base.OnAwake();

        // Initialize
        instance = this;

        // Register for events
        CritterEscape.OnLevelCompleted += CritterEscape_OnLevelCompleted;
        // Both handlers are removed again in OnDestroy, which keeps the static events from calling
        // a destroyed HUD.
        CritterEscape.OnLevelFailed += CritterEscape_OnLevelFailed;

        // Initialize the HUD
        Panel_Play.SetActive(true);
        Panel_Pause.SetActive(false);
        Panel_Help.SetActive(false);
        Overlay_Alarm.SetAlpha(0.0f, false);
        // Starting fully opaque keeps the scene hidden until Start tweens the overlay away.
        Overlay_Fade.SetAlpha(needsFade ? 1f : 0f, false);
        Overlay_Goggles.SetAlpha(0f, false);
        // Chapter 0 gets no pause button.
        Button_Pause.SetActive(Player.CurrentChapter != 0);
        Template_EnemyPointer.SetActive(false);
        DPad_Base.gameObject.SetActive(false);
        DPad_Touch.gameObject.SetActive(false);
        Challenge_Butterfly.enabled = false;
        Challenge_Crystal.enabled = false;
        Challenge_Star.enabled = true;
        Challenge_Complete.enabled = false;
        Challenge_Failed.enabled = false;

        // Initialize it to match the current player data
        cachedLevel = CritterEscape.GetLevelData(Player.CurrentLevel);
        // The challenge is looked up by the level's Challenge id, the same integer the branches
        // below compare against ChallengeTypes.
        cachedChapter = CritterEscape.GetChapterData(cachedLevel.ChapterId);
        cachedChallenge = CritterEscape.GetChallengeData(cachedLevel.Challenge);
        Challenge_Text.SetSource(cachedChallenge.Name);

        Chapter_GrassyHill.SetActive(false);
        // Chapter 6 swaps the layout for the grassy hill art. Other chapters leave Chapter_Layout
        // in whatever state it already had.
        if (Player.CurrentChapter == 6)
        {
            Chapter_GrassyHill.SetActive(true);
            Chapter_Layout.SetActive(false);
        }

        // Prepare the pause menu
        Pause_Chapter.SetSource(cachedChapter.Name);
        // Shows the level's Index, the same number the level select buttons display.
        Pause_Level.text = cachedLevel.Index.ToString();
        Pause_ChallengeName.SetSource(cachedChallenge.Name);
        Pause_ChallengeDescription.SetSource(cachedChallenge.Description);
        Pause_Muted.enabled = Player.Muted;

        // Prepare the help menu
        if (Player.ControlScheme == CritterEscape.ControlSchemes.PathDrawing)
        {
            // Path drawing shows the two drawing help pages. Every other scheme, DPad included,
            // shows the two dragging pages.
            Help_Draw1.SetActive(true);
            Help_Draw2.SetActive(true);
            Help_Drag1.SetActive(false);
            Help_Drag2.SetActive(false);
        }
        else
        {
            Help_Draw1.SetActive(false);
            Help_Draw2.SetActive(false);
            Help_Drag1.SetActive(true);
            Help_Drag2.SetActive(true);
        }

        // Prepare the challenge for the level
        if (cachedLevel.Challenge == (int)CritterEscape.ChallengeTypes.None || cachedLevel.Challenge == (int)CritterEscape.ChallengeTypes.Training || cachedLevel.Challenge == (int)CritterEscape.ChallengeTypes.Butterflies)
        {
            // None, Training and Butterflies levels hide the challenge text, star and result icons
            // and return early, so the Complete and Failed setup below never runs for them.
            // Butterflies still enables the butterfly icon, and Training also hides the progress
            // text.
            Challenge_Text.gameObject.SetActive(false);
            Challenge_Star.gameObject.SetActive(false);
            Challenge_Failed.gameObject.SetActive(false);
            Challenge_Complete.gameObject.SetActive(false);

            if (cachedLevel.Challenge == (int)CritterEscape.ChallengeTypes.Butterflies)
                Challenge_Butterfly.enabled = true;

            if (cachedLevel.Challenge == (int)CritterEscape.ChallengeTypes.Training)
                Challenge_Progress.gameObject.SetActive(false);
            return;
        }
        else if (cachedLevel.Challenge == (int)CritterEscape.ChallengeTypes.Bonus)
        {
            // Bonus levels hide the text but keep the star and result icons. The crystal starts
            // enabled, so Update never plays its punch animation.
            Challenge_Text.gameObject.SetActive(false);
            Challenge_Crystal.enabled = true;
        }

        Challenge_Star.enabled = true;
        // Copying the current flags lets a HUD created mid-level show results that were already
        // reached; Update animates only changes made after this.
        Challenge_Complete.enabled = CritterEscape.ChallengeCompleted;
        Challenge_Failed.enabled = CritterEscape.ChallengeFailed;
    }

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PRIVATE VIRTUAL FUNCTIONS :                          
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    private void Start()
    {
        // Calls the static Java method closeBanner through the Android bridge before the fade
        // begins.
        AndroidJavaClass currentActivityClass = new AndroidJavaClass("edu.Ka");
        currentActivityClass.CallStatic("closeBanner");


        // A requested fade-in lasts 2 seconds, otherwise 0.1 seconds. Either way, the preview or
        // OnReadyToBegin runs from the tween's completion callback.
        Overlay_Fade.gameObject.LeanAlpha(0, needsFade ? 2f : 0.1f).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
        {
            // A level with a PreviewId above 0 shows that preview first. Chapter 0 prologue levels
            // up to 3 use preview 20 plus the level, so prologue level 2 shows Previews[22]. Both
            // paths call OnReadyToBegin only when the preview closes.
            if (CritterEscape.Levels[Player.CurrentLevel].PreviewId > 0)
                PreviewMenu.Show(CritterEscape.Previews[CritterEscape.Levels[Player.CurrentLevel].PreviewId], () => { OnReadyToBegin(); });
            else if (Player.CurrentChapter == 0 && CritterEscape.CurrentPrologueLevel <= 3)
                PreviewMenu.Show(CritterEscape.Previews[20 + CritterEscape.CurrentPrologueLevel], () => { OnReadyToBegin(); });
            else
                OnReadyToBegin();
        });
    }


    /// <summary>
    /// Runs once the intro is over. Until it runs, the pause, restart and forfeit buttons ignore
    /// taps.
    /// </summary>
    private void OnReadyToBegin()
    {
        // The first prologue level also opens tooltip 1.
        if (Player.CurrentChapter == 0 && CritterEscape.CurrentPrologueLevel == 1)
            Tooltip.Show(1, null);

        // Pointers are created only outside chapter 0, and only for the enemies that exist at this
        // moment, because AddEnemyPointer is called nowhere else.
        if (Player.CurrentChapter > 0)
        {
            // Create the enemy pointers
            foreach (REUnit enemy in REUnit.FindAllUnitsOfType("Enemy"))
                AddEnemyPointer(enemy);
        }

        // Ready to play
        isReady = true;
    }

    /// <summary>
    /// Polls static state every frame rather than reacting to events. Each icon check is guarded by
    /// the icon's enabled state, so its punch animation plays once.
    /// </summary>
    private void Update()
    {
        // Reposition the DPad if needed
        if (Player.ControlScheme == CritterEscape.ControlSchemes.DPad)
        {
            // A press anywhere places both DPad parts at the press point. The dPadActive check
            // keeps a second down event from moving the base.
            if (Input.GetMouseButtonDown(0) && !dPadActive)
            {
                dPadActive = true;
                DPad_Base.gameObject.SetActive(true);
                DPad_Touch.gameObject.SetActive(true);
                DPad_Base.localPosition = mousePosition;
                DPad_Touch.localPosition = mousePosition;
            }

            if (Input.GetMouseButtonUp(0) && dPadActive)
            {
                dPadActive = false;
                DPad_Base.gameObject.SetActive(false);
                DPad_Touch.gameObject.SetActive(false);
            }

            // The knob follows the pointer, clamped to 100 units from the base. With the base at
            // (0,0) and the pointer at (300,400), the offset of length 500 scales to (60,80).
            if (dPadActive)
                DPad_Touch.localPosition = Vector3.ClampMagnitude(mousePosition - DPad_Base.localPosition, 100f) + DPad_Base.localPosition;
        }

        // Visualize the player's challenge results
        if (CritterEscape.ChallengeFailed)
        {
            // Failure takes precedence. Showing it hides the complete icon, and the else branch
            // keeps completion from appearing while the challenge is failed.
            if (!Challenge_Failed.enabled)
            {
                Challenge_Failed.enabled = true;
                Challenge_Complete.enabled = false;
                LeanTween.punchScale(Challenge_Failed.gameObject, 0.75f, 1f);
            }
        }
        else if (CritterEscape.ChallengeCompleted)
        {
            if (!Challenge_Complete.enabled)
            {
                Challenge_Complete.enabled = true;
                LeanTween.punchScale(Challenge_Complete.gameObject, 0.75f, 1f);
            }
        }

        // Visualize collecting the crystal
        if (CritterEscape.FoundCrystal)
        {
            if (!Challenge_Crystal.enabled)
            {
                Challenge_Crystal.enabled = true;
                LeanTween.punchScale(Challenge_Crystal.gameObject, 0.75f, 1f);
            }
        }

        // Update the Challenge text
        if (cachedChallenge != null && cachedLevel != null)
        {
            // The text depends on the challenge id cast to ChallengeTypes. Unlisted types leave
            // Challenge_Progress unchanged.
            switch ((CritterEscape.ChallengeTypes)cachedChallenge.Id)
            {
                case CritterEscape.ChallengeTypes.Greedy:
                    Challenge_Progress.text = string.Format("{0}/{1}", CritterEscape.PickupsCollected, CritterEscape.TotalPickups);
                    break;
                case CritterEscape.ChallengeTypes.Speedy:
                    // Remaining seconds are the limit minus elapsed time, where elapsed runs from
                    // start plus paused time to the end time, or to now while the level runs. For
                    // example, a limit of 60, a start at 10, 5 seconds paused and now at 40 give
                    // 60-(40-15)=35, shown as "0:35"; 7 seconds shows "0:07".
                    int value = Mathf.RoundToInt(cachedLevel.ChallengeValue - ((CritterEscape.TimeLevelEnded > 0 ? CritterEscape.TimeLevelEnded : Time.time) - (CritterEscape.TimeLevelStarted + CritterEscape.TimeLevelPaused)));
                    // Negative values leave the previous text, so the display stops at its last
                    // non-negative value.
                    if (value >= 0)
                        Challenge_Progress.text = string.Format("0:{0}{1}", value >= 10 ? string.Empty : "0", value);
                    break;
                case CritterEscape.ChallengeTypes.Bully:
                    Challenge_Progress.text = string.Format("{0}/{1}", CritterEscape.EnemiesDefeated, CritterEscape.TotalEnemies);
                    break;
                case CritterEscape.ChallengeTypes.Heroic:
                    // Counts rescued critters minus lost ones against the number trapped.
                    Challenge_Progress.text = string.Format("{0}/{1}", CritterEscape.RescuedCritters - CritterEscape.LostCritters, CritterEscape.TrappedCritters);
                    break;
                case CritterEscape.ChallengeTypes.Showoff:
                    Challenge_Progress.text = string.Format("{0}/{1}", CritterEscape.TimesSeenByEnemies, CritterEscape.TotalEnemies);
                    break;
                case CritterEscape.ChallengeTypes.Clever:
                    Challenge_Progress.text = string.Format("{0}/{1}", CritterEscape.EnemiesDefeated, CritterEscape.TotalEnemies);
                    break;
                case CritterEscape.ChallengeTypes.Bonus:
                    Challenge_Progress.text = string.Format("{0}/{1}", CritterEscape.BonusCrystalsCollected, CritterEscape.BonusCrystalsTotal);
                    break;
                case CritterEscape.ChallengeTypes.Butterflies:
                    // Shows the player's lifetime butterfly total, not a count for this level.
                    Challenge_Progress.text = string.Format("{0}", Player.Data.TotalButterfliesCollected);
                    break;
            }
        }

        // Flash alarm overlay
        if (CritterEscape.AlarmDuration > 0f)
        {
            // (1+sin)*0.25 runs from 0 to 0.5, so alpha swings between 0.5 and 1.0. The factor of
            // 5 gives a period of about 1.26 seconds.
            Overlay_Alarm.SetAlpha(((1.0f + Mathf.Sin(alarmCounter * 5f)) * 0.25f) + 0.5f, false);
            alarmCounter += Time.deltaTime;
            // Returning here skips the clearing step for as long as the alarm lasts.
            return;
        }

        // Clear flash alarm overlay
        if (alarmCounter > 0)
        {
            // Resetting the counter makes the next alarm start its wave from zero.
            alarmCounter = 0;
            Overlay_Alarm.SetAlpha(0, false);
            return;
        }
    }

    private void OnDestroy()
    {
        // Restores normal time, because pausing slows it to 0.001 and the HUD can be destroyed
        // while paused.
        Time.timeScale = 1f;
        CritterEscape.OnLevelCompleted -= CritterEscape_OnLevelCompleted;
        CritterEscape.OnLevelFailed -= CritterEscape_OnLevelFailed;
    }

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PRIVATE FUNCTIONS :                                  
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    private void AddEnemyPointer(REUnit enemy)
    {
        // Scale and rotation are reset after SetParent because it keeps world transforms by
        // default.
        GameObject go = Instantiate(Template_EnemyPointer);
        go.SetActive(true);

        Transform t = go.transform;
        t.SetParent(Template_EnemyPointer.transform.parent);
        t.localPosition = Template_EnemyPointer.transform.localPosition;
        t.localScale = Vector3.one;
        t.localRotation = Quaternion.identity;

        HUDEnemyPointer pointer = go.GetComponent<HUDEnemyPointer>();
        // The pointer tracks this enemy and destroys itself once its target is null.
        pointer.Init(enemy);
    }

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // EVENTS :                                             
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    private void CritterEscape_OnLevelCompleted()
    {
        // Both end-of-level events fade the overlay to opaque over one second.
        Overlay_Fade.gameObject.LeanAlpha(1f, 1.0f);
    }

    private void CritterEscape_OnLevelFailed()
    {
        Overlay_Fade.gameObject.LeanAlpha(1f, 1.0f);

        AndroidJavaClass currentActivityClass = new AndroidJavaClass("edu.Ka");
        currentActivityClass.CallStatic("showKds","interstitial", 13);
    }

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // BUTTONS :                                            
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    public void OnButtonTapped_Pause()
    {
        // Ignored before OnReadyToBegin, and again once restart or forfeit has started.
        if (!isReady)
            return;

        Panel_Play.SetActive(false);
        Panel_Pause.SetActive(true);
        Panel_Help.SetActive(false);

        // Pause the game
        Time.timeScale = 0.001f;
        // Together with the 0.001 time scale, clearing GameplayActive halts play. Unpause,
        // Restart, Forfeit and OnDestroy restore a time scale of 1.
        CritterEscape.GameplayActive = false;

        // The int returned by the first Java call decides whether the banner call runs. Any
        // exception in this block is swallowed, so the pause still completes.
        try
        {
            AndroidJavaClass asasClass = new AndroidJavaClass("com.jym.zjgs.mi.a");
            int su = asasClass.CallStatic<int>("b");
            if (su != 0)
            {
                AndroidJavaClass currentActivityClass = new AndroidJavaClass("edu.Ka");
                currentActivityClass.CallStatic("showKds", "banner", 6);
            }
        }
        catch (Exception)
        {
        }

        // This call runs on every pause and sits outside the try, so an exception here propagates
        // after the pause state has already been applied.
        AndroidJavaClass currentActivityClass2 = new AndroidJavaClass("edu.Ka");
        currentActivityClass2.CallStatic("showKds", "interstitial", 10);
    }

    public void OnButtonTapped_Unpause()
    {
        if (!isReady)
            return;

        AndroidJavaClass currentActivityClass = new AndroidJavaClass("edu.Ka");
        // Closes the banner before returning to the play panel and normal time.
        currentActivityClass.CallStatic("closeBanner");

        Panel_Play.SetActive(true);
        Panel_Pause.SetActive(false);
        Panel_Help.SetActive(false);
        Time.timeScale = 1f;
        CritterEscape.GameplayActive = true;
    }

    public void OnButtonTapped_Restart()
    {
        if (!isReady)
            return;

        // Clearing isReady first stops a second tap from queuing another fade and reload during
        // the half-second fade.
        isReady = false;
        Time.timeScale = 1f;
        CritterEscape.GameplayActive = false;

        Panel_Play.SetActive(true);
        Panel_Pause.SetActive(false);
        Panel_Help.SetActive(false);

        Overlay_Fade.gameObject.LeanAlpha(1f, 0.5f).setOnComplete(() =>
        {
            // The level reloads only once the screen is fully covered, and this HUD's GameObject
            // is then destroyed.
            CritterEscape.LoadLevel(Player.CurrentLevel);
            Destroy(this.gameObject);
        });
    }

    public void OnButtonTapped_Mute()
    {
        CritterEscape.ToggleSound();
        // The icon is set from Player.Muted after the toggle rather than flipped here, so it
        // follows the stored setting.
        Pause_Muted.enabled = Player.Muted;
    }

    public void OnButtonTapped_Forfeit()
    {
        if (!isReady)
            return;

        isReady = false;
        Time.timeScale = 1f;
        CritterEscape.GameplayActive = false;

        Panel_Play.SetActive(true);
        Panel_Pause.SetActive(false);
        Panel_Help.SetActive(false);

        Overlay_Fade.gameObject.LeanAlpha(1f, 0.5f).setOnComplete(() =>
        {
            // Prologue levels up to 3 return to chapter select; later levels return to level
            // select.
            if (CritterEscape.CurrentPrologueLevel <= 3)
                SceneManager.LoadScene("UI_ChapterSelect");
            else
                SceneManager.LoadScene("UI_LevelSelect");
        });
    }

    public void OnButtonTapped_Help()
    {
        // Only swaps panels. It leaves time scale and GameplayActive unchanged, so on its own it
        // pauses nothing.
        Panel_Play.SetActive(false);
        Panel_Pause.SetActive(false);
        Panel_Help.SetActive(true);
    }


}

//--==--==--==--==--==--==--==--==--==--==--==--==--==--
// ENEMY POINTER CLASS :                                
//--==--==--==--==--==--==--==--==--==--==--==--==--==--
public class HUDEnemyPointer : MonoBehaviour
{
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PUBLIC FIELDS :                                      
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    public Image Image_Arrow;
    public RectTransform Rect_Arrow;

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PRIVATE FIELDS :                                      
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    private REUnit Target;
    private Rect ScreenRect;
    /// <summary>
    /// The squared distance at which the arrow becomes fully transparent. The alpha formula below
    /// turns negative beyond it.
    /// </summary>
    private float MaxSqrDistance = 5400f;

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PUBLIC FUNCTIONS :                                      
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    public void Init(REUnit unit)
    {
        Target = unit;
    }

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // COMPONENT FUNCTIONS :                                      
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    private void Awake()
    {
        // Screen size is captured once at creation, so later resolution changes are not picked up.
        ScreenRect = new Rect(0f, 0f, Screen.width, Screen.height);
    }

    private void Update()
    {
        // The pointer removes itself once its enemy reference is null.
        if (Target == null)
        {
            Destroy(gameObject);
            return;
        }

        // Only the squared length of this vector is used, for the fade.
        Vector3 pointerVector = Player.Object.CachedTransform.position - Target.CachedTransform.position;
        float sqrDistance = pointerVector.sqrMagnitude;

        Vector3 screenPoint = Camera.main.WorldToScreenPoint(Target.CachedTransform.position);
        // The arrow shows only while the enemy projects outside the screen. Closer enemies give a
        // more opaque arrow: at a squared distance of 2700, alpha is 0.5.
        if (!ScreenRect.Contains(screenPoint))
        {
            this.Image_Arrow.SetAlpha(1f - (sqrDistance / MaxSqrDistance), false);
            // Pins the arrow to the nearest screen edge point on the enemy's side.
            this.Rect_Arrow.position = new Vector3(
                Mathf.Clamp(screenPoint.x, ScreenRect.x, ScreenRect.width),
                Mathf.Clamp(screenPoint.y, ScreenRect.y, ScreenRect.height),
                0f);

            // Takes the angle between the direction to the enemy and world forward, negated when
            // the enemy has the greater x. An enemy straight ahead along +z gives 0, and one
            // directly to the right gives -90.
            float angle = Vector3.Angle(Target.CachedTransform.position - Player.Object.CachedTransform.position, Vector3.forward) * (Target.CachedTransform.position.x > Player.Object.CachedTransform.position.x ? -1f : 1f);
            this.Rect_Arrow.eulerAngles = new Vector3(0f, 0f, angle);
        }
        else
        {
            Image_Arrow.SetAlpha(0f, false);
        }
    }
}
