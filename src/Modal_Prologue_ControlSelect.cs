/*
 * Prologue modal for picking DPad or path-drawing controls. Selecting a scheme saves it, moves the
 * highlight and then closes through the shared outro, which calls the optional dismiss callback.
 * Like the other modals, it is loaded from Resources once per open and uses real-time tweens and
 * waits.
 */
using UnityEngine;
using System.Collections;
using Critters;
using UnityEngine.UI;

public class Modal_Prologue_ControlSelect : MonoBehaviour
{
	public static Modal_Prologue_ControlSelect	instance;
	
	public Image 								DPad_Selected;
	public Image 								Path_Selected;
	
	public Image 		Modal;
	public AudioSource 	MenuWhoosh;
	public Transform 	Container;

	private bool isReady;
	
	private static System.Action onDismissed;
	
	/// <summary>
	/// The callback is optional; a null handler simply means nothing runs on close.
	/// </summary>
	public static void Show (System.Action onDismissedHandler = null)
	{
		onDismissed = onDismissedHandler;
		
		if( instance == null )
		{
            Instantiate((GameObject)Resources.Load("UI/Modal_Prologue_ControlSelect", typeof(GameObject)));
        }
	}
	
	void Awake ()
	{
		instance = this;
		
		Modal.SetAlpha(1f, false);
		// The container starts 1000 units up, and Start drops it to local y 0.
		Container.transform.localPosition += Vector3.up * 1000f;
		
		// Every scheme other than PathDrawing shows as DPad, so exactly one marker is lit.
		DPad_Selected.enabled = Player.Data.ControlScheme != (int)CritterEscape.ControlSchemes.PathDrawing;
		Path_Selected.enabled = Player.Data.ControlScheme == (int)CritterEscape.ControlSchemes.PathDrawing;
	}
	
	IEnumerator Start ()
	{
		// The whoosh source is optional on this prefab, so it is checked before playing.
		if( MenuWhoosh )
			MenuWhoosh.Play();

		LeanTween.alpha(Modal.gameObject, .7f, .3f ).setUseEstimatedTime(true);
		// After a 0.5s delay the drop runs for 2s, but taps unlock at 1s, so a choice can close
		// the modal mid-drop.
		LeanTween.moveLocalY(Container.gameObject, 0f, 2f ).setEase(LeanTweenType.easeOutElastic).setUseEstimatedTime(true).setDelay(.5f);
		
		yield return new WaitForSecondsRealtime(1f);
		
		isReady = true;
	}
	
	public void ClosePressed ()
	{
		if( !isReady )
			return;
		
		StartCoroutine(Outro_Sequence());
	}
	
	private IEnumerator Outro_Sequence ()
	{
		isReady = false;
		if( MenuWhoosh )
			MenuWhoosh.Play();
		
		LeanTween.alpha(Modal.gameObject, 0f, .5f ).setUseEstimatedTime(true).setDelay(.1f);
		// The outro shrinks the container in place instead of reversing the drop.
		LeanTween.scale(Container.gameObject, Vector3.zero, .3f ).setEase(LeanTweenType.easeInBack).setUseEstimatedTime(true);
		
		yield return new WaitForSecondsRealtime(.8f);
		
		if( onDismissed != null )
			onDismissed();
		
		onDismissed = null;
		
		Destroy(gameObject);
	}

	public void OnButtonTapped_DPad ()
	{
		// Saved and highlighted at once; ClosePressed does nothing before the intro unlocks, so an
		// early tap keeps the modal open with the new mark.
		Player.ControlScheme = CritterEscape.ControlSchemes.DPad;
		Player.Save();

		DPad_Selected.enabled = true;
		Path_Selected.enabled = false;
		
		ClosePressed();
	}
	
	public void OnButtonTapped_Path ()
	{
		// Choosing PathDrawing also ends up highlighted when the modal is reopened, because Awake
		// reads the saved scheme.
		Player.ControlScheme = CritterEscape.ControlSchemes.PathDrawing;
		Player.Save();

		DPad_Selected.enabled = false;
		Path_Selected.enabled = true;

		ClosePressed();
	}
}
