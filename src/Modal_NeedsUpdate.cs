/*
 * Modal telling the player an update is needed. Show records the dismiss callback and instantiates
 * the prefab from Resources only when none exists. Awake registers the instance and hides the
 * panel, Start fades and pops it in, and ClosePressed runs the outro, calls the callback and
 * destroys the object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Modal_NeedsUpdate : MonoBehaviour
{
	public static Modal_NeedsUpdate instance;
	
	public Image 		Modal;
	public AudioSource 	MenuWhoosh;
	public Transform 	Container;
	
	private bool isReady;
	
	private static System.Action onDismissed;
	
	public static void Show (System.Action onDismissedHandler)
	{
		// Stored even when a modal is already open, so a later Show replaces the earlier callback.
		onDismissed = onDismissedHandler;
		
		if( instance == null )
		{
            Instantiate((GameObject)Resources.Load("UI/Modal_NeedsUpdate", typeof(GameObject)));
        }
	}
	
	void Awake ()
	{
		// A destroyed instance compares equal to null in Unity, so Show builds a new modal after
		// this one is gone.
		instance = this;
		
		Modal.color = new Color(0f,0f,0f,0f);
		Container.localScale = Vector3.zero;
	}
	
	IEnumerator Start ()
	{
		MenuWhoosh.Play();
		
		// Estimated time keeps the tweens running even when Time.timeScale is 0; the waits count
		// real time for the same reason.
		LeanTween.alpha(Modal.gameObject, .7f, .3f ).setUseEstimatedTime(true);
		LeanTween.scale(Container.gameObject, Vector3.one, 1f ).setEase(LeanTweenType.easeOutElastic).setUseEstimatedTime(true).setDelay(.1f);
		
		yield return new WaitForSecondsRealtime(1f);
		
		// Closing is ignored until this point, so the outro cannot start during the intro.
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
		MenuWhoosh.Play();
		
		LeanTween.alpha(Modal.gameObject, 0f, .5f ).setUseEstimatedTime(true).setDelay(.1f);
		LeanTween.scale(Container.gameObject, Vector3.zero, .3f ).setEase(LeanTweenType.easeInBack).setUseEstimatedTime(true);
		
		// 0.8s covers the longer of the two tweens, the fade's 0.1s delay plus 0.5s, before the
		// callback fires.
		yield return new WaitForSecondsRealtime(.8f);
		
		if( onDismissed != null )
			onDismissed();
		
		// Cleared so the next Show starts without a stale handler.
		onDismissed = null;
		
		Destroy(gameObject);
	}
}
