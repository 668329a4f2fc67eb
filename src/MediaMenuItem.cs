/*
 * One gallery entry that opens a video or a comic if its level requirement is met, and otherwise
 * punches the requirement text. Its own tap guard and the menu's guard are restored when the media
 * or the punch finishes.
 */
using UnityEngine;
using Critters.Gameplay;
using Services;

public class MediaMenuItem : MonoBehaviour 
{
	public GameObject	LockedPanel;
	public GameObject	ReqText;
	
	public bool 		IsVideo;
	public string 		MediaId;
	
	public int 			LevelRequirement;
	
	private bool 		isReady;
	
	public void Start ()
	{
		isReady = true;
		
		LockedPanel.SetActive( !MeetsRequirement() );
	}
	
	private bool MeetsRequirement ()
	{
		// Requirement 120 also needs every chapter 5 star: with 30 of 32 stars, for example, the
		// entry stays locked even after that level is completed.
		if( !Player.LevelCompleted(LevelRequirement) || (LevelRequirement == 120 && Player.StarsCollectedForChapter(5) != Player.StarsAvailableForChapter(5)) )
		{
			return false;
		}
		
		return true;
	}
	
	private void MediaCompleted ()
	{
		MediaMenu.EnableTaps();
		
		isReady = true;
		
		CritterEscape.SetTheme( ResourceManager.GetAudioClip("ce_motion_comics_theme") );
	}
	
	public void OnTapped ()
	{
		if( !isReady )
			return;
		
		isReady = false;
		
		// The guards come back only after the 0.8s punch ends.
		if( !MeetsRequirement() )
		{
			LeanTween.punchScale(ReqText, .25f, .8f).setOnComplete( ()=>
			{
				isReady = true;
				
				MediaMenu.EnableTaps();
			});
		}
		else if( IsVideo )
		{
			// The theme is silenced for the video, and MediaCompleted turns it back on.
			CritterEscape.SetTheme(null);
			
			MoviePlayer.Play(MediaId + ".mp4", ()=>
			{
				MediaCompleted();
			},false);
        }
		else
		{
			// MediaId must hold a number here, for example "3" opens comic 3; Convert.ToInt32
			// throws on text that isn't numeric.
			ComicMenu.Show(System.Convert.ToInt32(MediaId), false, ()=>
			{
				MediaCompleted();
			});
		}
	}
}
