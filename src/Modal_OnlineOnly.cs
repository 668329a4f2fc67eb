/*
 * Modal shown when a feature needs a connection. It has the same lifecycle as the update modal: a
 * static Show that loads the prefab once, a real-time fade and elastic pop-in, a one-second
 * lockout, and an outro that invokes and clears the stored callback.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Modal_OnlineOnly : MonoBehaviour
{
	public static Modal_OnlineOnly instance;
	
	public Image 		Modal;
	public AudioSource 	MenuWhoosh;
	public Transform 	Container;
	
	private bool isReady;
	
	private static System.Action onDismissed;
	
	public static void Show (System.Action onDismissedHandler)
	{
		// A second Show while open only swaps the callback that runs on close.
		onDismissed = onDismissedHandler;
		
		if( instance == null )
		{
            Instantiate((GameObject)Resources.Load("UI/Modal_OnlineOnly", typeof(GameObject)));
        }
	}
	
	void Awake ()
	{
		instance = this;
		
		Modal.color = new Color(0f,0f,0f,0f);
		Container.localScale = Vector3.zero;
	}
	
	IEnumerator Start ()
	{
		MenuWhoosh.Play();
		
		// Estimated time lets the modal animate even while Time.timeScale is 0.
		LeanTween.alpha(Modal.gameObject, .7f, .3f ).setUseEstimatedTime(true);
		LeanTween.scale(Container.gameObject, Vector3.one, 1f ).setEase(LeanTweenType.easeOutElastic).setUseEstimatedTime(true).setDelay(.1f);
		
		yield return new WaitForSecondsRealtime(1f);
		
		// Taps before the intro's one second are dropped by ClosePressed.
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
		
		// The callback runs after the panel has fully faded and shrunk, and the object is
		// destroyed right after.
		yield return new WaitForSecondsRealtime(.8f);
		
		if( onDismissed != null )
			onDismissed();
		
		onDismissed = null;
		
		Destroy(gameObject);
	}
}
