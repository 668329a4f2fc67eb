/*
 * Plays a full-screen video once through the static Play call, which stores the video and handler
 * and creates a GameObject carrying this component. Its Start plays the video, and two frames
 * later it marks the video seen in PlayerPrefs under "mp" plus the name. It then runs the handler
 * and destroys itself. While an instance exists, further Play calls do nothing.
 */
using UnityEngine;
using UnityEngine.Video;
using System;

using System.Collections;

public class MoviePlayer : MonoBehaviour
{
	static MoviePlayer instance = null;
	static VideoPlayer player;
	static string targetVideo = null;

	static Action completionHandler = null;

	public static void Play (string video, Action onComplete, bool skippable = false)
	{
		if (instance != null)
			return;

		// A skippable video already marked seen only runs onComplete.
		if (skippable && PlayerPrefs.HasKey("mp" + video))
		{
			if (onComplete != null)
				onComplete();

			return;
		}

		CritterEscape.SetTheme (null);

		targetVideo = video;
		completionHandler = onComplete;

		var movieObject = new GameObject ("MoviePlayer");
		instance = movieObject.AddComponent<MoviePlayer> ();
	}

	void Awake()
	{
		instance = this;
	}

    IEnumerator Start()
    {
        Handheld.PlayFullScreenMovie (targetVideo, Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        OnVideoCompleted();
    }

    void OnVideoCompleted()
    {
        PlayerPrefs.SetInt("mp" + targetVideo, 1);

        if (completionHandler != null)
            completionHandler();

        Destroy(gameObject);
    }
}
