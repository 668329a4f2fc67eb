/*
 * Sets up and tears down a level on the GameObject carrying this component. Awake makes sure UI
 * input and 2D pointer raycasting exist. The Start coroutine then registers this script with
 * CritterEscape, resets level timing, spawns and places the player, points the camera at it and
 * shows the HUD. Only after the HUD exists and two more frames pass does it set GameplayActive.
 * CritterEscape's completed and failed events are forwarded as SendMessage calls, and OnDestroy
 * unsubscribes and winds down level state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Parent Class for all levels
/// </summary>
public class LevelScript : MonoBehaviour
{
    /// <summary>
    /// Spawns the player at the start point, sets up camera and HUD, then starts gameplay
    /// </summary>
    IEnumerator Start()
    {
        CritterEscape.ActiveLevelScript = this;
        // These static events are unsubscribed in OnDestroy. A handler left on them after this
        // object is destroyed would make later SendMessage calls hit a destroyed object.
        CritterEscape.OnLevelCompleted += CritterEscape_OnLevelCompleted;
        CritterEscape.OnLevelFailed += CritterEscape_OnLevelFailed;
        SendMessage("OnLevelLoad", SendMessageOptions.DontRequireReceiver);
        CritterEscape.SleepDistance = 2700f;
        CritterEscape.TimeLevelStarted = Time.time;
        CritterEscape.TimeLevelEnded = 0f;
        // Chapter 6 uses the PlayerGH prefab, and every other chapter uses Player. The player is
        // placed one unit above the StartPoint-tagged object and takes its rotation.
        Transform playerTransform = Object.Instantiate(ResourceManager.GetPrefab(Player.CurrentChapter == 6 ? "PlayerGH" : "Player")).transform;
        Player.Object = playerTransform.GetComponent<CEPlayer>();
        Transform startPoint = GameObject.FindGameObjectWithTag("StartPoint").transform;
        playerTransform.position = startPoint.position + Vector3.up;
        playerTransform.rotation = startPoint.rotation;
        CameraController cameraController = Camera.main.gameObject.GetComponent<CameraController>();
        if (cameraController == null)
        {
            cameraController = Camera.main.gameObject.AddComponent<CameraController>();
        }
        cameraController.SetTarget(playerTransform, true);
        if (Player.CurrentChapter == 0 && CritterEscape.CurrentPrologueLevel == 1)
        {
            // Show the control scheme selection window if this is the first chapter and the first level
            // The hud will be turned on in the callback from the control selection dialog
            Modal_Prologue_ControlSelect.Show(() => HUD.Show(false));
        }
        else
        {
            HUD.Show(true);
        }

        // Waits frame by frame until HUD.instance is set, and only then adds the line drawer, sets
        // the theme and starts gameplay.
        while (HUD.instance == null) { yield return null; }
        if (Player.ControlScheme == CritterEscape.ControlSchemes.PathDrawing)
        {
            CritterEscape.ActiveLineDrawer = gameObject.AddComponent<LineDrawer>();
        }
        CritterEscape.SetThemeToBase();
        yield return null;
        yield return null;
        CritterEscape.GameplayActive = true;
        SendMessage("OnLevelStart", SendMessageOptions.DontRequireReceiver);
    }

    void Awake()
    {
        // Each component is added only if missing, so an existing one is reused. The EventSystem
        // and input module on this object and the Physics2DRaycaster on the main camera let
        // pointer events reach UI and 2D colliders.
        if (GetComponent<EventSystem>() == null)
        {
            gameObject.AddComponent<EventSystem>();
        }
        if (GetComponent<StandaloneInputModule>() == null)
        {
            gameObject.AddComponent<StandaloneInputModule>();
        }
        if (Camera.main.GetComponent<Physics2DRaycaster>() == null)
        {
            Camera.main.gameObject.AddComponent<Physics2DRaycaster>();
        }
    }

    void OnDestroy()
    {
        CritterEscape.OnLevelCompleted -= CritterEscape_OnLevelCompleted;
        CritterEscape.OnLevelFailed -= CritterEscape_OnLevelFailed;
        // Leaving a chapter 6 level passes 4 and the total butterflies collected to
        // SetCostumeUnlockProgress, then saves player data.
        if (Player.CurrentChapter == 6)
        {
            Player.SetCostumeUnlockProgress(4, Player.Data.TotalButterfliesCollected);
            Player.Save();
        }

        if (CritterEscape.ActiveTheme != null)
        {
            CritterEscape.ActiveTheme.volume = 0;
        }
        CritterEscape.AlarmDuration = 0f;
    }

    private void CritterEscape_OnLevelCompleted()
    {
        // DontRequireReceiver means no error is raised when no component on this object defines
        // the handler.
        SendMessage("OnLevelComplete", SendMessageOptions.DontRequireReceiver);
    }

    private void CritterEscape_OnLevelFailed()
    {
        SendMessage("OnLevelFailed", SendMessageOptions.DontRequireReceiver);
    }
}
