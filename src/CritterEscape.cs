/*
 * Central static hub for one game session: it holds metadata tables and a string table, per-level
 * counters and timing, challenge evaluation, music and sound playback, and the level load,
 * complete and fail flow. Level scripts and triggers update the counters during play;
 * ChallengeCompleted and ChallengeFailed read them together with the current level's metadata.
 * LoadLevel resets the counters, saves Player.CurrentLevel and, after an optional movie or comic,
 * loads the scene. LevelCompleted and LevelFailed freeze the runtime, silence the theme, raise
 * events and update player progress, then schedule the next scene with ThreadedDelegate. A single
 * persistent component instance, created on first use of Instance, owns the theme AudioSource and
 * runs the alarm coroutine.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Norvelia.Core.Client;
using Norvelia.Core.Client.Utilities;

/// <summary>
/// This is the main game manager class, with global settings, delegates, and methods.
/// </summary>
public class CritterEscape : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance; stays null until the first access creates the component.
    /// </summary>
    private static CritterEscape _instance;

    public enum ControlSchemes
    {
        PathDrawing,
        DPad,
    }

    /// <summary>
    /// Level metadata stores challenges as int and the code casts them to this enum, so the numbers
    /// follow member order (None = 0, Greedy = 1 … Butterflies = 11). Inserting or reordering
    /// members changes how every stored challenge value is read.
    /// </summary>
    public enum ChallengeTypes
    {
        None,
        Greedy,
        Speedy,
        Sneaky,
        Bully,
        Risky,
        Heroic,
        Showoff,
        Clever,
        Training,
        Bonus,
        Butterflies,
    }

    /// <summary>
    /// Keyed by level id. ChallengeCompleted, ChallengeFailed, LoadLevel and LevelCompleted look up
    /// Player.CurrentLevel here, and only the first two check that the key exists first.
    /// </summary>
    public static Dictionary<int, LevelMetadata>        Levels              = new Dictionary<int, LevelMetadata>();
    public static Dictionary<int, CostumeMetadata>      Costumes            = new Dictionary<int, CostumeMetadata>();
    public static Dictionary<int, ChapterMetadata>      Chapters            = new Dictionary<int, ChapterMetadata>();
    public static Dictionary<int, PreviewMetadata>      Previews            = new Dictionary<int, PreviewMetadata>();
    public static Dictionary<int, ChallengeMetadata>    Challenges          = new Dictionary<int, ChallengeMetadata>();

    /// <summary>
    /// Raised from LevelCompleted after the runtime is frozen and the theme muted, but before
    /// costume progress and player data are updated.
    /// </summary>
    public static event Action OnLevelCompleted;
    public static event Action OnLevelFailed;

    /// <summary>
    /// Only outer key 0 exists and GetString reads only that table. Inner keys are sparse string
    /// ids, so a missing id falls through to GetString's placeholder.
    /// </summary>
    public static Dictionary<int, Dictionary<int, string>> LocalizedStrings = new Dictionary<int, Dictionary<int, string>>()
    {
        { 0, new Dictionary<int, string>()
            {
                { 8, "Heroic" },
                { 9, "Rescue all critters and escape!" },
                { 10, "Risky" },
                { 11, "Escape without using any powerups!" },
                { 12, "Showoff" },
                { 13, "Alert all captors and escape!" },
                { 14, "Sneaky" },
                { 15, "Escape without being detected!" },
                { 16, "Speedy" },
                { 17, "Escape before the timer expires!" },
                { 18, "Bonus Levels" },
                { 19, "Command Center" },
                { 20, "Clever" },
                { 21, "Grassy Hill" },
                { 22, "Muck Labs" },
                { 23, "Defeat all enemies using the environment and escape!" },
                { 24, "Testing Facility" },
                { 25, "Critter Training" },
                { 26, "Costumes" },
                { 27, "Cowboy" },
                { 28, "Go Country and Western!" },
                { 29, "Cyborg" },
                { 30, "Don't Blink!" },
                { 31, "Firefighter" },
                { 32, "Protect against fire!" },
                { 33, "Fruit Basket" },
                { 34, "Have a tropical good time!" },
                { 35, "Clobber" },
                { 36, "Knock out all captors and escape!" },
                { 37, "Hazmat" },
                { 38, "Protect against ooze!" },
                { 39, "MC Critter" },
                { 40, "Groove to the beat!" },
                { 41, "Helmet" },
                { 42, "For safety!" },
                { 43, "Jester" },
                { 44, "Always clowning around!" },
                { 45, "Gladiator" },
                { 46, "Outta my way!" },
                { 47, "Ninja" },
                { 48, "Be extra stealthy!" },
                { 49, "Pirate" },
                { 50, "Arrrgh, matey!" },
                { 51, "Science!" },
                { 52, "Make friends with scientists!" },
                { 53, "Top Hat" },
                { 54, "Showcase your classic style!" },
                { 55, "Viking" },
                { 56, "Feel the thunder!" },
                { 57, "Sparks" },
                { 58, "Protect against lasers!" },
                { 59, "Wings" },
                { 60, "Move faster!" },
                { 61, "Greedy" },
                { 62, "Collect all powerups and escape!" },
                { 63, string.Empty },
                { 76, "lift finger to begin moving" },
                { 83, "tap critter to stop" },
                { 87, "Bonus" },
                { 88, "Collect all the crystals!" },
                { 89, "Flutter By" },
                { 90, "How many butterflies can you catch?" },
                { 118, "Guardamaton" },
                { 119, "Programmed to seek and destroy." },
                { 120, "Welk Scientist" },
                { 121, "Alerts all guards if alarmed." },
                { 122, "TCB" },
                { 123, "Test Control Bots eliminate muck." },
                { 124, "Flash" },
                { 125, "Increase your speed!" },
                { 126, "Gaseous" },
                { 127, "Noxious fumes daze your enemies." },
                { 128, "Ghost" },
                { 129, "Become invisible to enemies." },
                { 130, "Rampage" },
                { 131, "Dominate your enemies!" },
                { 132, "Welk Uniform" },
                { 133, "Blend in with your enemies." },
                { 134, "Fire pits" },
                { 135, "Flames torch muck and enemies." },
                { 136, "Laser grids" },
                { 137, "Approach with extreme caution." },
                { 138, "Ooze pits" },
                { 139, "Beware of toxic green ooze." },
                { 140, "Switches and doors" },
                { 141, "Step on switches to open doors." },
                { 142, "Combat" },
                { 143, "Swipe again to change direction." },
                { 144, "Draw your chosen path." },
                { 145, "Draw slowly for precise control." },
                { 146, "Use flash pickup to run fast." },
                { 147, "Hold touch to pause and redraw." },
                { 148, "Navigation" },
                { 149, "Steer to avoid obstacles." },
                { 150, "Attack using the rampage powerup." },
                { 151, "Roll touch to control speed." },
                { 152, "Roll touch for precision." },
                { 153, "Select your control scheme." },
                { 154, "Speed Boost" },
                { 155, "Touch screen and hold to steer." },
                { 156, "Swipe screen to move." },
                { 157, "Test" },
                { 177, "Touch and drag to draw a line." },
                { 178, "Training" },
				{ 179, "Item" },
				{ 180, "Obstacle" },
                { 183, "Equip this costume to change the in-game music!" },
                { 184, "Equip this costume to activate an in-game power!" },
                { 185, string.Empty },
                { 186, "Use Gaseous powerups on 100 Enemies to unlock." },
                { 187, "Complete 100 Risky Challenges to unlock." },
                { 188, "Burn 300 Enemies with a Fire Pit to unlock." },
                { 189, "Collect 500 Butterflies to unlock." },
                { 190, "Sink 300 Enemies with a Ooze Pit to unlock." },
                { 191, "Complete 100 Clever Challenges to unlock." },
                { 192, "Zap 300 Enemies with a Laser Grid to unlock." },
                { 193, "Complete 100 Showoff Challenges to unlock." },
                { 194, "Complete 100 Sneaky Challenges to unlock." },
                { 195, "Complete 100 Greedy Challenges to unlock." },
                { 196, "Complete 100 Heroic Challenges to unlock." },
                { 197, "Complete 100 Speedy Challenges to unlock." },
                { 199, "Complete 100 Clobber Challenges to unlock." },
                { 200, "Collect 250 Crystals to unlock." },
                { 201, "Test subject learns how to move." },
                { 202, "Test subject gains advanced movement abilities." },
                { 203, "Test subject accesses super-strength formula." },
            }
        }
    };

    /// <summary>
    /// Reads the current level's challenge type and compares live counters against totals or
    /// against level.ChallengeValue. It returns false when there is no metadata for the level.
    /// </summary>
    public static bool ChallengeCompleted
    {
        get
        {
            if (Levels == null) return false;
            if (!Levels.ContainsKey(Player.CurrentLevel)) return false;

            LevelMetadata level = CritterEscape.Levels[Player.CurrentLevel];
            switch ((ChallengeTypes)level.Challenge)
            {
                case ChallengeTypes.Bonus: return (BonusCrystalsCollected >= BonusCrystalsTotal);
                case ChallengeTypes.Bully: return (EnemiesDefeated >= TotalEnemies);
                // Uses the player's saved lifetime butterfly total, not a per-level counter, so
                // progress from earlier plays counts here.
                case ChallengeTypes.Butterflies: return (Player.Data.TotalButterfliesCollected >= level.ChallengeValue);
                case ChallengeTypes.Clever: return (EnemiesDefeated >= TotalEnemies);
                case ChallengeTypes.Greedy: return (PickupsCollected >= TotalPickups);
                // Both parts are required: rescuing every trapped critter is not enough if even
                // one was lost.
                case ChallengeTypes.Heroic: return (RescuedCritters >= TrappedCritters) && (LostCritters == 0);
                case ChallengeTypes.Risky: return (PickupsCollected == 0);
                case ChallengeTypes.Showoff: return (TimesSeenByEnemies >= TotalEnemies);
                case ChallengeTypes.Sneaky: return (TimesSeenByEnemies == 0);
                // With a ChallengeValue of 30, a runtime of 29.99 passes and 30.01 does not. Once
                // TimeLevelEnded is set, the runtime stops growing, so the result no longer
                // changes.
                case ChallengeTypes.Speedy: return LevelRuntime <= level.ChallengeValue;
                case ChallengeTypes.Training: return PrologueCrystalsCounter == 0;
            }
            // Reached for None, and for any stored value that no case lists, such as Showoff or
            // Clobber outside this switch.
            return false;
        }
    }

    /// <summary>
    /// Not the negation of ChallengeCompleted. For example, a Greedy level with 3 of 5 pickups
    /// collected is neither completed nor failed. Only rules that can no longer be met once broken
    /// report failure.
    /// </summary>
    public static bool ChallengeFailed
    {
        get
        {
            if (Levels == null) return false;
            if (!Levels.ContainsKey(Player.CurrentLevel)) return false;

            LevelMetadata level = CritterEscape.Levels[Player.CurrentLevel];
            switch ((ChallengeTypes)level.Challenge)
            {
                // none of these can ever fail
                case ChallengeTypes.Bonus: return false;
                case ChallengeTypes.Bully: return false;
                case ChallengeTypes.Butterflies: return false;
                case ChallengeTypes.Clever: return false;
                case ChallengeTypes.Greedy: return false;
                case ChallengeTypes.Showoff: return false;
                case ChallengeTypes.Training: return false;

                // these can
                case ChallengeTypes.Heroic: return LostCritters > 0;
                case ChallengeTypes.Risky: return PickupsCollected > 0;
                case ChallengeTypes.Sneaky: return TimesSeenByEnemies > 0;
                // Becomes true as soon as the live runtime passes the limit, even while the level
                // is still being played.
                case ChallengeTypes.Speedy: return LevelRuntime > level.ChallengeValue;
            }
            return false;
        }
    }

    /// <summary>
    /// Reset to false whenever Instance has to create a new component.
    /// </summary>
    public static bool Initialized;

    public static LineDrawer    ActiveLineDrawer;
    public static LevelScript   ActiveLevelScript;
    public static CameraController CameraController;

    public static bool  AllLevelsArePlayable    = false;
    public static bool  GameplayActive          = false;

    public static float SleepDistance           = 4800f;
    public static float EnemyViewMod            = 1f;

    /// <summary>
    /// TimeLevelPaused holds total paused seconds to subtract, not a timestamp. A TimeLevelEnded of
    /// zero or less means the level is still running.
    /// </summary>
    public static float TimeLevelStarted        = 0f;
    public static float TimeLevelPaused         = 0f;
    public static float TimeLevelEnded          = 0f;
    public static float LevelRuntime
    {
        // Uses Time.time while running, otherwise the end time, then rounds to hundredths.
        // Example: started 10.0, paused 2.5, now 25.4567 gives 25.4567 − 12.5 = 12.9567, ×100 =
        // 1295.67, which rounds to 1296, ×0.01 = 12.96.
        get { return( Mathf.Round( ((TimeLevelEnded <= 0f ? Time.time : TimeLevelEnded) - (TimeLevelStarted + TimeLevelPaused) ) * 100f) * 0.01f ); }
    }
    /// <summary>
    /// Seconds of alarm left. A value above zero tells ActivateAlarm that AlarmSequence is already
    /// running.
    /// </summary>
    public static float AlarmDuration           = 0f;
    public static int   TimesSeenByEnemies      = 0;
    public static int   PickupsCollected        = 0;
    public static int   TotalPickups            = 0;
    public static int   EnemiesDefeated         = 0;
    public static int   TotalEnemies            = 0;
    public static int   RescuedCritters         = 0;
    public static int   TrappedCritters         = 0;
    public static int   LostCritters            = 0;

    public static int   EnemiesGassed            = 0;
    public static int   EnemiesBurned            = 0;
    public static int   EnemiesOozed             = 0;
    public static int   EnemiesZapped            = 0;

    public static int           CurrentPrologueLevel        = 0;
    public static int           PrologueCrystalsCounter     = 0;

    public static int           BonusCrystalsCollected      = 0;
    public static int           BonusCrystalsTotal          = 0;
    public static int           CrystalsCounter             = 0;
    public static int           HiddenCrystalsCounter       = 0;
    public static int           PresentsCounter             = 0;
    public static bool          FoundCrystal                = false;
    public static bool          LevelEscaped                = false;
    public static AudioSource   ActiveTheme;
    public static AudioClip     LastActiveThemeClip;

    /// <summary>
    /// Never returns null. An unknown id yields a logged default record with a Sneaky challenge,
    /// index 1 and chapter 1, so callers can proceed without metadata.
    /// </summary>
    public static LevelMetadata GetLevelData( int levelId )
    {
        if( Levels == null || !Levels.ContainsKey(levelId) )
        {
            Debug.LogFormat( "Returning default level metadata." );
            LevelMetadata level = new LevelMetadata();
            {
                level.LevelId           = levelId;
                level.Challenge         = (int)ChallengeTypes.Sneaky;
                level.Index             = 1;
                level.ChapterId         = 1;
            }
            return( level );
        }

        return( Levels[levelId] );
    }

    public static ChapterMetadata GetChapterData( int chapterId )
    {
        if( Chapters == null || !Chapters.ContainsKey(chapterId) )
        {
            Debug.LogFormat( "Returning default chapter metadata." );
            ChapterMetadata chapter = new ChapterMetadata();
            {
                chapter.Id              = chapterId;
                chapter.Name            = 0;
            }
            return( chapter );
        }

        return( Chapters[chapterId] );
    }

    public static ChallengeMetadata GetChallengeData( int challengeId )
    {
        if( Challenges == null || !Challenges.ContainsKey(challengeId) )
        {
            Debug.LogFormat( "Returning default challenge metadata." );
            ChallengeMetadata challenge = new ChallengeMetadata();
            {
                challenge.Id            = challengeId;
                challenge.Name          = 0;
                challenge.Description   = 0;
            }
            return( challenge );
        }

        return( Challenges[challengeId] );
    }

    /// <summary>
    /// Reads only table 0 and returns the literal "&lt;NULL&gt;" for an unknown id. For example, 63
    /// and 185 exist but map to empty strings.
    /// </summary>
    public static string GetString( int id )
    {
        if( !LocalizedStrings[0].ContainsKey(id) )
        {
            return( "<NULL>" );
        }

        return( LocalizedStrings[0][id] );
    }

    public static CritterEscape Instance
    {
        get
        {
            // Lazily builds a GameObject carrying this component and marks it to survive scene
            // loads, so the theme AudioSource and the alarm coroutine live across level changes.
            if (_instance == null)
            {
                Initialized = false;
                _instance = new GameObject("CritterEscape").AddComponent<CritterEscape>();
                DontDestroyOnLoad(_instance);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Clears per-level counters and flags before a level loads. The timing fields, GameplayActive
    /// and CurrentPrologueLevel are left as they are.
    /// </summary>
    public static void ResetLevelStats()
    {
        AlarmDuration       = 0f;
        TimesSeenByEnemies  = 0;
        PickupsCollected    = 0;
        TotalPickups        = 0;
        EnemiesDefeated     = 0;
        TotalEnemies        = 0;
        RescuedCritters     = 0;
        TrappedCritters     = 0;
        LostCritters        = 0;

        PrologueCrystalsCounter = 0;
        BonusCrystalsCollected  = 0;
        BonusCrystalsTotal      = 0;
        PresentsCounter         = 0;
        CrystalsCounter         = 0;
        HiddenCrystalsCounter   = 0;

        EnemiesGassed           = 0;
        EnemiesBurned           = 0;
        EnemiesOozed            = 0;
        EnemiesZapped           = 0;

        FoundCrystal            = false;
        LevelEscaped            = false;

        // Restores normal speed in case the previous level ended with time slowed or stopped.
        Time.timeScale          = 1f;
    }

    /// <summary>
    /// Lazily adds one AudioSource to the Instance object and reuses it for all themes. A null clip
    /// pauses the current theme. A new clip restarts playback from the beginning, while the same
    /// clip resumes from where it was paused.
    /// </summary>
    public static void SetTheme( AudioClip clip )
    {
        if( ActiveTheme == null )
        {
            ActiveTheme = Instance.gameObject.AddComponent<AudioSource>();
        }

        if( clip == null )
        {
            if( ActiveTheme != null )
            {
                ActiveTheme.Pause();
            }
            return;
        }

        if( clip != ActiveTheme.clip )
        {
            // Remembers the outgoing clip before it is replaced.
            LastActiveThemeClip     = ActiveTheme.clip;
            ActiveTheme.clip        = clip;
            ActiveTheme.Play();
        }
        else
        {
            ActiveTheme.UnPause();
        }

        ActiveTheme.loop            = true;
        ActiveTheme.spatialBlend    = 0f;
        // Music is muted through volume rather than stopped, so ToggleMusic can bring it back
        // without restarting the clip.
        ActiveTheme.volume          = Player.MusicEnabled ? 1f : 0f;
    }

    public static void SetThemeToBase()
    {
        // Maps chapter numbers 0–6 to theme clips. Chapters 3 and 4 share a clip, as do 0 and 5.
        // Any other chapter leaves the current theme unchanged.
        switch( Player.CurrentChapter )
        {
            case 0: SetTheme( ResourceManager.GetAudioClip("ce_training_theme2")); break;
            case 1: SetTheme( ResourceManager.GetAudioClip("lab_theme")); break;
            case 2: SetTheme( ResourceManager.GetAudioClip("testing_center_theme")); break;
            case 3: SetTheme( ResourceManager.GetAudioClip("command_center_theme")); break;
            case 4: SetTheme( ResourceManager.GetAudioClip("command_center_theme")); break;
            case 5: SetTheme( ResourceManager.GetAudioClip("ce_training_theme2")); break;
            case 6: SetTheme( ResourceManager.GetAudioClip("ce_meadow_music")); break;
        }
    }

    public static void SetThemeToMain()
    {
        SetTheme( ResourceManager.GetAudioClip("main_theme") );
    }

    /// <summary>
    /// Affects only the theme source's volume, and only when one exists. SetTheme applies the flag
    /// again the next time a theme starts.
    /// </summary>
    public static void ToggleMusic()
    {
        Player.MusicEnabled = !Player.MusicEnabled;

        if( ActiveTheme != null )
        {
            ActiveTheme.volume = Player.MusicEnabled ? 1f : 0f;
        }
    }

    public static void ToggleSound()
    {
        Player.Muted        = !Player.Muted;
        // Sets the global listener volume, which scales every sound including the theme,
        // separately from ToggleMusic.
        AudioListener.volume= Player.Muted ? 0f : 1f;
    }

    /// <summary>
    /// Plays a non-spatial one-shot on a temporary GameObject named after the clip. That object is
    /// destroyed after the clip's length in seconds.
    /// </summary>
    public static void PlaySound( AudioClip clip, float volume=1f )
    {
        if( clip == null ) return;

        var audioObject     = new GameObject( clip.name );
        var audioSource     = audioObject.AddComponent<AudioSource>();
        audioSource.clip    = clip;
        audioSource.volume  = volume;
	    audioSource.spatialBlend = 0f;
        audioSource.Play();

        Destroy( audioObject, clip.length );
    }

    /// <summary>
    /// When a camera transform is known, the sound plays one unit from the camera in the direction
    /// of pos. Distance therefore does not change its loudness, but its direction is kept.
    /// </summary>
    public static void PlaySound( AudioClip clip, Vector3 pos, float volume )
    {
        if( clip == null ) return;

        if( CameraController == null
         || CameraController.CachedTransform == null )
        {
            AudioSource.PlayClipAtPoint( clip, pos, volume );
        }
        else if( pos != CameraController.CachedTransform.position )
        {
            // Example: camera at (0,0,0) and pos (10,0,0) gives dir (1,0,0), so the clip plays at
            // (1,0,0).
            Vector3 dir = Vector3.Normalize( pos - CameraController.CachedTransform.position );
            AudioSource.PlayClipAtPoint( clip, CameraController.CachedTransform.position + dir, volume );
        }
        else
        {
            AudioSource.PlayClipAtPoint( clip, CameraController.CachedTransform.position, volume );
        }
    }

    /// <summary>
    /// Order matters here. The theme is paused and the counters cleared before Player.CurrentLevel
    /// is changed and saved, and the scene load waits until any movie or comic calls back.
    /// </summary>
    public static void LoadLevel( int id )
    {
        SetTheme( null );
        ResetLevelStats();

        Player.CurrentLevel     = id;
        Player.Save();

        // Requires id to be a key in Levels. The indexer throws KeyNotFoundException otherwise,
        // unlike GetLevelData.
        LevelMetadata level = Levels[Player.CurrentLevel];
        // The first level of chapters 2 and 3 plays an intro movie, e.g. "chapter2.mp4", before
        // loading.
        if( level.Index == 1 && (level.ChapterId == 2 || level.ChapterId == 3) )
        {
            MoviePlayer.Play( string.Format( "chapter{0}.mp4", level.ChapterId ), () => OnReadyToLoadLevel(id), true );
        }
        else if( level.TransitionId > 0 && (CurrentPrologueLevel==1 || Player.CurrentChapter != 0) )
        {
            // A comic transition shows only when the level has one and the game is not in the
            // prologue chapter, or is at prologue step 1.
            ComicMenu.Show( level.TransitionId, true, () => OnReadyToLoadLevel(id) );
        }
        else
        {
            OnReadyToLoadLevel(id);
        }
    }

    private static void OnReadyToLoadLevel( int id )
    {
        // Scene names are built from SceneId, not the level id. A SceneId of 7 loads "Level7".
        SceneManager.LoadScene( string.Format( "Level{0}", Levels[id].SceneId ) );
    }

    /// <summary>
    /// Handles a successful escape. It freezes the runtime, raises OnLevelCompleted, records
    /// costume unlock progress, then branches on chapter: 0 is the prologue, 5 holds bonus levels,
    /// and any other chapter takes the normal path to the tally screen.
    /// </summary>
    public static void LevelCompleted()
    {
        Debug.LogFormat( "Level Completed!" );

        GameplayActive      = false;
        // Setting TimeLevelEnded first freezes LevelRuntime, so the Speedy check later in this
        // method uses the escape time.
        TimeLevelEnded      = Time.time;
        LevelEscaped        = true;

        if( Player.CurrentChapter > 0 && Player.CurrentChapter < 5 )
        {
            PlaySound( ResourceManager.GetAudioClip("end_level_door1"), 1f );
        }

        if( ActiveTheme != null )
        {
            ActiveTheme.volume = 0;
        }

        if( OnLevelCompleted != null )
        {
            OnLevelCompleted();
        }

        // Feeds this level's environment kill counts into costume progress ids 1, 3, 5 and 7.
        Player.UpdateCostumeUnlockProgress( 1, EnemiesGassed );
        Player.UpdateCostumeUnlockProgress( 3, EnemiesBurned );
        Player.UpdateCostumeUnlockProgress( 5, EnemiesOozed );
        Player.UpdateCostumeUnlockProgress( 7, EnemiesZapped );

        LevelMetadata level = CritterEscape.Levels[Player.CurrentLevel];
        // Adds one completion toward the matching costume for the level's challenge type. This is
        // counted from the type alone and does not check ChallengeCompleted.
        switch( (CritterEscape.ChallengeTypes)level.Challenge )
        {
            case CritterEscape.ChallengeTypes.Bully:    Player.UpdateCostumeUnlockProgress( 14, 1 ); break;
            case CritterEscape.ChallengeTypes.Clever:   Player.UpdateCostumeUnlockProgress(  6, 1 ); break;
            case CritterEscape.ChallengeTypes.Greedy:   Player.UpdateCostumeUnlockProgress( 10, 1 ); break;
            case CritterEscape.ChallengeTypes.Heroic:   Player.UpdateCostumeUnlockProgress( 11, 1 ); break;
            case CritterEscape.ChallengeTypes.Risky:    Player.UpdateCostumeUnlockProgress(  2, 1 ); break;
            case CritterEscape.ChallengeTypes.Showoff:  Player.UpdateCostumeUnlockProgress(  8, 1 ); break;
            case CritterEscape.ChallengeTypes.Sneaky:   Player.UpdateCostumeUnlockProgress(  9, 1 ); break;
            case CritterEscape.ChallengeTypes.Speedy:   Player.UpdateCostumeUnlockProgress( 12, 1 ); break;
        }

        if( Player.CurrentChapter == 0 )
        {
            // The prologue steps through CurrentPrologueLevel up to 3. Only after step 3 is
            // progress saved and the chapter moved to 1. Both branches then reload whatever
            // Player.CurrentLevel holds.
            if( CurrentPrologueLevel < 3 )
            {
                ++CurrentPrologueLevel;
            }
            else
            {
                Player.UpdateCurrentLevelProgress();
                Player.Save();
                Player.CurrentChapter = 1;
            }

            LoadLevel( Player.CurrentLevel );
        }
        else if( Player.CurrentChapter == 5 )
        {
            // Bonus levels credit all BonusCrystalsTotal toward costume 15, but only on a first
            // completion where a crystal was found.
            if( !Player.LevelCompleted(Player.CurrentLevel) && FoundCrystal )
            {
                Player.UpdateCostumeUnlockProgress( 15, BonusCrystalsTotal );
            }

            ++Player.Data.TotalLevelsCompleted;
            Player.SetCurrentLevelProgress( (int)LevelProgress.Completed );
            Player.Save();

            float timeToWait    = 1f;
            ThreadedDelegate.ExecuteDelayed( timeToWait, () =>
            {
                SceneManager.LoadScene( "UI_LevelSelect" );
            });
        }
        else
        {
            // Non-bonus levels credit one crystal toward costume 15 only if this level's crystal
            // was not already recorded.
            if( !Player.LevelCrystalCollected(Player.CurrentLevel) && FoundCrystal )
            {
                Player.UpdateCostumeUnlockProgress( 15, 1 );
            }

            ++Player.Data.TotalLevelsCompleted;
            // A challenge counts only if its condition holds at escape time.
            Player.Data.TotalChallengesCompleted += (ChallengeCompleted ? 1 : 0);

            Player.UpdateCurrentLevelProgress();
            Player.UnlockLevel( Player.NextLevel );
            Player.Save();

            // Level 108 plays the outro movie before moving on to the tally.
            if( Player.CurrentLevel == 108 )
            {
                var movieId = "outro.mp4";
                MoviePlayer.Play( movieId, () => ContinueToTally(), true );
            }
            else
            {
                ContinueToTally();
            }
        }
    }

    /// <summary>
    /// Waits one second before loading the tally scene, giving the escape sound time to play.
    /// </summary>
    private static void ContinueToTally()
    {
        float timeToWait    = 1f;

        ThreadedDelegate.ExecuteDelayed( timeToWait, () =>
        {
            SceneManager.LoadScene( "UI_Tally" );
        });
    }

    /// <summary>
    /// Freezes the runtime, plays the death sound, mutes the theme and raises OnLevelFailed. After
    /// three seconds it restarts the same level through LoadLevel, which resets the counters.
    /// </summary>
    public static void LevelFailed()
    {
        Debug.LogFormat( "Level Failed!" );

        GameplayActive      = false;
        TimeLevelEnded      = Time.time;

        PlaySound( ResourceManager.GetAudioClip("death"), 1f );

        if( ActiveTheme != null )
        {
            ActiveTheme.volume = 0;
        }

        if( OnLevelFailed != null )
        {
            OnLevelFailed();
        }

        float timeToWait    = 3f;

        ThreadedDelegate.ExecuteDelayed( timeToWait, () =>
        {
            LoadLevel( Player.CurrentLevel );
        });
    }

    /// <summary>
    /// If an alarm is already counting down, the duration is just reset, which extends it without
    /// starting a second coroutine. Otherwise the coroutine starts on the persistent Instance.
    /// </summary>
    public static void ActivateAlarm( float duration=10f )
    {
        if( AlarmDuration > 0f )
        {
            AlarmDuration = duration;
            return;
        }

        AlarmDuration = duration;
        Instance.StartCoroutine( Instance.AlarmSequence() );
    }

    public static void DisableAlarm()
    {
        AlarmDuration = 0f;
    }

    /// <summary>
    /// Counts AlarmDuration down once per second while gameplay is active. With the default of 10,
    /// the sound plays at 10, 8, 6, 4 and 2, which is five times.
    /// </summary>
    public IEnumerator AlarmSequence()
    {
        while( GameplayActive && AlarmDuration > 0f )
        {
            // Only whole even values trigger the sound. A fractional start such as 9.5 never meets
            // the test as it counts down.
            if( (AlarmDuration % 2f) == 0f )
            {
                PlaySound( ResourceManager.GetAudioClip("alarm_loop"), 1f );
            }

            yield return new WaitForSeconds( 1f );
            --AlarmDuration;
        }

        // DisableAlarm can push the value to -1 through the decrement after a wait, so the value
        // is set back to zero here for the next ActivateAlarm check.
        AlarmDuration = 0f;
    }
}
