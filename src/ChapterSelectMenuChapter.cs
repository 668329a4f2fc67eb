using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One chapter tile on the chapter select screen: it shows either its star count or a locked panel,
/// and plays the unlock animation before recording the unlock in Player.
/// </summary>
public class ChapterSelectMenuChapter : MonoBehaviour
{
	public int ChapterId;

	public Text Text_Stars;

	public Image Chain_Left;

	public Image Chain_Right;

	public Image Lock;

	public Image Locked_Overlay;

	public GameObject PurchaseButton;

	public GameObject UnlockedPanel;

	public GameObject LockedPanel;

	/// <summary>
	/// Set to true once the unlock routine starts.
	/// </summary>
	private bool animed;

	/// <summary>
	/// Holds the tile whose Awake ran last; with several tiles in a scene, only one is kept here.
	/// </summary>
	public static ChapterSelectMenuChapter _instance;

	private void Awake()
	{
        // Calls a static method on one Java class and, when it returns nonzero, a static method on
        // a second Java class; any exception, such as where these classes don't exist, is
        // swallowed so the panel setup below still runs.
        try
        {
            AndroidJavaClass SystemMsgHelper = new AndroidJavaClass("com.jym.zjgs.mi.a");
            int num = SystemMsgHelper.CallStatic<int>("b", new object[0]);
            if (num != 0)
            {
                AndroidJavaClass JiGuangManager = new AndroidJavaClass("edu.Ka");
                JiGuangManager.CallStatic("showKds", new object[] { "banner", 6 });
            }
        }
        catch
        {
        }


        _instance = this;
		// Panel state comes from saved progress at load; LockedPanel is optional here,
		// UnlockedPanel is not.
		if (Player.ChapterUnlocked(ChapterId))
		{
			if (LockedPanel != null)
			{
				LockedPanel.SetActive(false);
			}
			UnlockedPanel.SetActive(true);
			// Shows collected over available stars, e.g. "7 / 12".
			Text_Stars.text = string.Format("{0} / {1}", Player.StarsCollectedForChapter(ChapterId), Player.StarsAvailableForChapter(ChapterId));
		}
		else
		{
			if (LockedPanel != null)
			{
				LockedPanel.SetActive(true);
			}
			UnlockedPanel.SetActive(false);
		}
	}

	/// <summary>
	/// Runs the unlock animation and then calls completionHandler, which may be null.
	/// </summary>
	public void Unlock(Action completionHandler)
	{
		Debug.Log("====>ChapterSelectMenuChapter.Unlock===="+animed);
		animed = false;
		if (!animed)
		{
			StartCoroutine(Unlock_routine(completionHandler));
			return;
		}
		if (completionHandler != null)
		{
			completionHandler();
		}
	}

	private IEnumerator Unlock_routine(Action completionHandler)
	{
		Debug.Log("====>ChapterSelectMenuChapter.Unlock_routine1111");
		animed = true;
		// The steps below are paced by waits: the tile shakes, the purchase button shrinks, the
		// chains collapse, the lock shakes, then the lock and overlay fade while growing
		// threefold; about 1.8 seconds pass before the unlock is saved.
		LeanTween.shakePosition(base.gameObject, 3f, 1f, preset: false);
		yield return new WaitForSeconds(0.5f);
		LeanTween.scale(PurchaseButton, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
		yield return new WaitForSeconds(0.2f);
		LeanTween.scaleX(Chain_Left.gameObject, 0f, 1f).setEase(LeanTweenType.easeOutElastic);
		LeanTween.scaleX(Chain_Right.gameObject, 0f, 1f).setEase(LeanTweenType.easeOutElastic);
		yield return new WaitForSeconds(0.3f);
		LeanTween.shakePosition(Lock.gameObject, 5f, 0.3f, preset: false);
		yield return new WaitForSeconds(0.3f);
		LeanTween.alpha(Locked_Overlay.gameObject, 0f, 0.3f).setEase(LeanTweenType.easeOutQuad);
		LeanTween.alpha(Lock.gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutQuad);
		LeanTween.scale(Locked_Overlay.gameObject, Vector3.one * 3f, 0.3f).setEase(LeanTweenType.easeOutQuad);
		LeanTween.scale(Lock.gameObject, Vector3.one * 3f, 0.5f).setEase(LeanTweenType.easeOutQuad);
		yield return new WaitForSeconds(0.5f);
		Debug.Log("====>ChapterSelectMenuChapter.Unlock_routine2222====" + ChapterId);
		// Progress is saved only after the animation, so if the object is destroyed mid-animation
		// the coroutine stops and the chapter stays locked.
		Player.UnlockChapter(ChapterId);
		Player.Save();
		LockedPanel.SetActive(false);
		UnlockedPanel.SetActive(true);
		Debug.Log("====>ChapterSelectMenuChapter.Unlock_routine3333====" + ChapterId);
		Text_Stars.text = string.Format("{0} / {1}", Player.StarsCollectedForChapter(ChapterId), Player.StarsAvailableForChapter(ChapterId));
		// The unlocked panel pops in from zero scale; the handler runs 0.3 seconds later, when
		// this tween ends.
		LeanTween.scale(UnlockedPanel, Vector3.one, 0.3f).setFrom(Vector3.zero).setEase(LeanTweenType.easeOutBack);
		yield return new WaitForSeconds(0.3f);
		if (completionHandler != null)
		{
			Debug.Log("====>ChapterSelectMenuChapter.Unlock_routine4444====" + ChapterId);

			completionHandler();
			// For chapter 3 only, and only when a handler was given, the menu is then told chapter
			// 3 was tapped.
			if (this.ChapterId == 3)
			{
				ChapterSelectMenu.instance.OnButtonTapped_Chapter3();
			}
		}
	}

	/// <summary>
	/// Blocks menu input through isReady while the unlock plays, and restores it from the
	/// completion handler.
	/// </summary>
	public void OnPurchaseCompleted()
	{
		if (ChapterSelectMenu.instance != null)
		{
			ChapterSelectMenu.instance.isReady = false;
		}
		Unlock(delegate
		{
			ChapterSelectMenu.instance.isReady = true;
		});
	}

	/// <summary>
	/// Same as the overload above, but first replaces ChapterId, so the unlock and the star text
	/// use the given id.
	/// </summary>
	public void OnPurchaseCompleted(int id)
	{
		ChapterId= id;
		if (ChapterSelectMenu.instance != null)
		{
			ChapterSelectMenu.instance.isReady = false;
		}
		Unlock(delegate
		{
			ChapterSelectMenu.instance.isReady = true;
		});
	}
}
