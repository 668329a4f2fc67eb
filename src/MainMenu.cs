/*
 * Runs the main menu: one-shot buttons that load other scenes, a gear toggle that fans out three
 * secondary buttons, and a settings modal. OnAwake puts Info, Media and Settings collapsed at the
 * gear's center at half scale, which is the same pose the gear's closing tweens return them to. A
 * PlayerPrefs "gear" flag, set on the first gear tap, decides whether the pulsing exclamation hint
 * appears. isReady allows one navigation per menu instance, and only the settings modal hands it
 * back.
 */
using UnityEngine;
using System.Collections;
using Critters.Gameplay;
using Misc;
using Services;
using Services.EasyIAP;
using UnityEngine.SceneManagement;

public class MainMenu : BaseMenu
{
	public Transform	Button_Info;
	public Transform 	Button_Media;
	public Transform 	Button_Settings;
	public Transform 	Button_Costumes;
    public Transform    Button_Kiz;
	
	public Transform 	Button_Gear;
	public Transform 	Button_Play;
	
	public Transform 	Image_Exclamation;
	
	/// <summary>
	/// Stays false while the gear's fan tweens run, so repeated taps cannot start overlapping
	/// tweens.
	/// </summary>
	private bool 	gearReady;
	private bool 	gearOpened;
	/// <summary>
	/// Scene-changing buttons clear this and never restore it, because the menu is left behind.
	/// </summary>
	private bool 	isReady;
	
	protected override void OnAwake ()
	{
		Button_Info.transform.localPosition = Vector3.zero;
		Button_Media.transform.localPosition = Vector3.zero;
		Button_Settings.transform.localPosition = Vector3.zero;
		
		Button_Info.transform.localScale = Vector3.one * 0.5f;
		Button_Media.transform.localScale = Vector3.one * 0.5f;
		Button_Settings.transform.localScale = Vector3.one * 0.5f;
		
		// The hint stays visible until the gear has been tapped once on this device.
		Image_Exclamation.gameObject.SetActive( PlayerPrefs.GetInt("gear", 0) != 1 );
	}
	
	void Start ()
	{
Debug.Log("====>MainMenu.start");
		gearReady = true;
		isReady = true;
		
		if( PlayerPrefs.GetInt("gear", 0) != 1 )
		{
			StartCoroutine(ShakeExclamation());
		}

        new AndroidJavaClass("edu.Ka").CallStatic("showKds", "banner", 6);

	}

	private IEnumerator ShakeExclamation()
	{

		// The loop ends on the first check after a gear tap hides the image, and it punches the
		// hint once every 2 seconds until then.
		while( Image_Exclamation.gameObject.activeInHierarchy )
		{
			LeanTween.punchScale(Image_Exclamation.gameObject, 0.5f, 1.0f );

			yield return new WaitForSeconds(2.0f);
		}
	}
	
	public void OnButtonTapped_Play ()
	{
		if( !isReady )
			return;

		isReady = false;

        new AndroidJavaClass("edu.Ka").CallStatic("closeBanner");

        // Until level 0 is completed, Play shows the intro movie and then loads the current level
        // as prologue level 1 in chapter 0; after that it goes to chapter select.
        if(!Player.LevelCompleted(0))
		{
			MoviePlayer.Play("intro.mp4", ()=>
			{
				CritterEscape.CurrentPrologueLevel = 1;
				Player.CurrentChapter = 0;
				CritterEscape.LoadLevel(Player.CurrentLevel);
			}, false);
			
			Destroy(gameObject);
		}
		else
		{
			SceneManager.LoadScene("UI_ChapterSelect");
		}
	}
	
	public void OnButtonTapped_Gear ()
	{
		if( !gearReady )
			return;
		
		Image_Exclamation.gameObject.SetActive(false);
		
		gearReady = false;
		
		PlayerPrefs.SetInt("gear", 1);
		PlayerPrefs.Save();
		
		LeanTween.punchScale(Button_Gear.gameObject, 0.5f, 1.0f );
		
		// The ternaries read the state before this tap. Opening grows each button to full size
		// with easeOutBack; closing shrinks it back to 0.5 with easeInBack. Open targets: Info at
		// x -270, Media at x +270, Settings at y -270.
		LeanTween.scale(Button_Info.gameObject, gearOpened ? Vector3.one*0.5f : Vector3.one, 0.25f ).setEase( gearOpened ? LeanTweenType.easeInBack : LeanTweenType.easeOutBack );
		LeanTween.scale(Button_Media.gameObject, gearOpened ? Vector3.one*0.5f : Vector3.one, 0.25f ).setEase( gearOpened ? LeanTweenType.easeInBack : LeanTweenType.easeOutBack );
		LeanTween.scale(Button_Settings.gameObject, gearOpened ? Vector3.one*0.5f : Vector3.one, 0.25f ).setEase( gearOpened ? LeanTweenType.easeInBack : LeanTweenType.easeOutBack );
		
		LeanTween.moveLocalX(Button_Info.gameObject, gearOpened ? 0f : -270f, 0.25f ).setEase( gearOpened ? LeanTweenType.easeInBack : LeanTweenType.easeOutBack );
		LeanTween.moveLocalX(Button_Media.gameObject, gearOpened ? 0f : 270f, 0.25f ).setEase( gearOpened ? LeanTweenType.easeInBack : LeanTweenType.easeOutBack );
		// All six tweens last 0.25s, so the Settings move's completion alone re-enables the gear
		// for the whole group.
		LeanTween.moveLocalY(Button_Settings.gameObject, gearOpened ? 0f : -270f, 0.25f ).setEase( gearOpened ? LeanTweenType.easeInBack : LeanTweenType.easeOutBack ).setOnComplete(()=>
		{
			gearReady = true;
		});
		
		// Flipped only after the tweens are queued, so the targets above come from the old state.
		gearOpened = !gearOpened;

    }
	
	/// <summary>
	/// A background tap can only close the fan, by reusing the gear toggle along with its gearReady
	/// guard.
	/// </summary>
	public void OnButtonTapped_Background ()
	{
		if( !gearOpened )
			return;
		
		OnButtonTapped_Gear();
    }
	
	public void OnButtonTapped_Info ()
	{
		if( !isReady )
			return;
		
		isReady = false;
		
		SceneManager.LoadScene("UI_About");
	}
	
	public void OnButtonTapped_Media ()
	{
		if( !isReady )
			return;
		
		isReady = false;
		
		SceneManager.LoadScene("UI_Media");
    }
	
	public void OnButtonTapped_Settings ()
	{
		Debug.Log("====>MainMenu.OnButtonTapped_Settings");
		if( !isReady )
			return;
		
		isReady = false;
		
		// Settings opens as a modal over this scene, so its dismiss callback makes the menu
		// tappable again.
		Modal_Settings.Show( ()=>{ isReady = true; } );
	}
	
	public void OnButtonTapped_Costumes ()
	{
		if( !isReady )
			return;
		
		isReady = false;
		
		SceneManager.LoadScene("UI_Costumes");
	}

    public void OnButtonTapped_Kiz()
    {
        Debug.Log("====>MainMenu.OnButtonTapped_Kiz");

    }
}
