/*
 * Media gallery screen that plays the comics theme and keeps a one-tap guard. Items re-enable the
 * guard through the static EnableTaps after their media closes.
 */
using UnityEngine;
using Critters.Gameplay;
using Misc;
using UnityEngine.SceneManagement;

public class MediaMenu : BaseMenu
{
	/// <summary>
	/// Set in OnAwake so that MediaMenuItem can reach the guard without holding a reference.
	/// </summary>
	private static MediaMenu instance;
	
	private bool isReady = false;
	
	protected override void OnAwake ()
	{
		instance = this;
	}
	
	public void Start ()
	{
		isReady = true;
		
		CritterEscape.SetTheme( ResourceManager.GetAudioClip("ce_motion_comics_theme") );
	}
	
	public void DisableTaps ()
	{
		isReady = false;
	}
	
	public static void EnableTaps ()
	{
		// Does nothing when no media menu has been awakened.
		if( instance == null )
			return;
		
		instance.isReady = true;
    }
	
	public void OnButtonTapped_Back ()
	{
		if( !isReady )
			return;
		
		isReady = false;
		
		CritterEscape.SetThemeToMain();

		SceneManager.LoadScene("UI_Main");
	}
}
