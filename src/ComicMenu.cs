/*
 * Plays a timed motion-comic overlay: one comic image is panned, zoomed, shaken and faded while
 * sound effects play, then a tap fades everything out and records that the comic was seen. Show
 * stores the comic id and dismissal callback in static fields and instantiates the UI/ComicMenu
 * prefab. The new instance reads those fields in OnAwake. Start fades in the frame, runs the
 * per-comic script in ExecuteComicRoutine, and only then accepts taps. OnTapped starts Exit, which
 * writes the seen flag, clears the static instance, runs the callback and destroys the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ComicMenu : BaseMenu
{
	/// <summary>
	/// RectTransform that holds the comic image; every pan, zoom and shake in the comic scripts
	/// moves or scales this rather than the image itself.
	/// </summary>
	public RectTransform Container;
	/// <summary>
	/// Shows the comic texture loaded from Resources/Comics; comic 2 swaps it twice mid-script.
	/// </summary>
	public RawImage Comic;
	public Image Background;
	public Image Bar_Top;
	public Image Bar_Bottom;
	public Text TapToContinue;
	
	/// <summary>
	/// Gate for OnTapped; it is false until the intro, the comic script and the prompt animation
	/// have all finished.
	/// </summary>
	bool isReady;

	/// <summary>
	/// Static because Show has to hand the id over before the prefab instance exists; OnAwake and
	/// the comic script read it later.
	/// </summary>
	static int cachedId;
	static System.Action onDismissed;

	/// <summary>
	/// Refuses to stack a second comic while one is live. When skippable is true and the comic was
	/// already dismissed once (Exit sets its "cm"+id key), the handler is called at once and
	/// nothing is shown. Otherwise the id and handler are stored for the new instance. Example:
	/// Show(3, true, cb) after comic 3 was seen calls cb straight away.
	/// </summary>
	public static void Show(int comicId, bool skippable = false, System.Action onDismissedHandler = null)
	{
		if (instance != null)
		{
			Debug.LogFormat("Cannot display a new comic until old comic completes");
			return;
		}
		
		if (skippable && PlayerPrefs.HasKey("cm" + comicId))
		{
			if (onDismissedHandler != null)
				onDismissedHandler();

			return;
		}

		onDismissed = onDismissedHandler;
		cachedId = comicId;

		// Starts the comic theme only when nothing is playing, so music that is already running
		// carries on.
		if (!CritterEscape.ActiveTheme.isPlaying)
		{
			CritterEscape.SetTheme ( ResourceManager.GetAudioClip("ce_motion_comics_theme"));
			CritterEscape.ActiveTheme.Play();
			
		}
		
		Instantiate(Resources.Load<GameObject>("UI/ComicMenu"));
	}

	/// <summary>
	/// Set in OnAwake and cleared in Exit before the handler runs, so that the handler can show the
	/// next comic. A menu destroyed any other way reads as null through Unity's null check.
	/// </summary>
	static ComicMenu instance;

	protected override void OnAwake()
	{
		instance = this;

		// Any id of zero or below falls back to the inspector-set testId.
		if (cachedId <= 0)
			cachedId = testId;
		
		Comic.texture = Resources.Load<Texture2D>(string.Format("Comics/comic_{0}", cachedId));

		// Every graphic starts invisible, so the later LeanTween.alpha calls fade them in from
		// nothing.
		Background.SetAlpha(0);
		Bar_Top.SetAlpha(0);
		Bar_Bottom.SetAlpha(0);
		Comic.SetAlpha(0);
		TapToContinue.SetAlpha(0);
	}

	public int testId = 1;

	/// <summary>
	/// Unity runs this as a coroutine. The background fades in over 1s, the bars then appear at
	/// once, and the comic script is awaited in full. After that the tap prompt pops in over 0.5s.
	/// Taps are accepted only after that 0.5s wait, so a tap during the prompt animation is
	/// ignored.
	/// </summary>
	IEnumerator Start()
	{
		LeanTween.alpha(Background.gameObject, 1f, 1f).setEase(LeanTweenType.easeInQuad);

		yield return new WaitForSeconds(1f);

		Bar_Top.SetAlpha(1f);
		Bar_Bottom.SetAlpha(1f);
		yield return StartCoroutine(ExecuteComicRoutine());
		LeanTween.alpha(TapToContinue.gameObject, 1f, 0.5f).setEase(LeanTweenType.easeOutQuad);
		LeanTween.scale(TapToContinue.gameObject, Vector3.one, 0.5f).setFrom(Vector3.zero)
			.setEase(LeanTweenType.easeOutElastic);

		yield return new WaitForSeconds(0.5f);

		isReady = true;
	}

	/// <summary>
	/// The fade-out takes 0.15 + 0.5 + 0.5 = 1.15s. The prompt shrinks first, the comic fades from
	/// 0.15s, and the background and bars fade last.
	/// </summary>
	IEnumerator Exit()
	{
		LeanTween.alpha(TapToContinue.gameObject, 0f, 0.25f).setEase(LeanTweenType.easeOutQuad);
		LeanTween.scale(TapToContinue.gameObject, Vector3.zero, 0.25f).setFrom(Vector3.one)
			.setEase(LeanTweenType.easeInBack);
		yield return new WaitForSeconds(0.15f);
		LeanTween.alpha(Comic.gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutQuad);
		yield return new WaitForSeconds(0.5f);
		LeanTween.alpha(Background.gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutQuad);
		LeanTween.alpha(Bar_Top.gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutQuad);
		LeanTween.alpha(Bar_Bottom.gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutQuad);
		yield return new WaitForSeconds(0.5f);
		// Written only here, after the fade-out, so a comic counts as seen for later skippable
		// Show calls only once the player has tapped through it.
		PlayerPrefs.SetInt("cm" + cachedId, 1);

		// Cleared before the handler runs so a handler that calls Show for the next comic is not
		// rejected by the instance check.
		instance = null;
		if (onDismissed != null)
			onDismissed();

		Destroy(gameObject);
		yield break;	
	}

	public void OnTapped()
	{
		if (!isReady)
		{
			return;
		}

		// Cleared before Exit starts so a second tap during the fade cannot start Exit twice.
		isReady = false;

		StartCoroutine(Exit());
	}

	/// <summary>
	/// Runs the scripted camera work for cachedId. Each wait controls when the next step starts. A
	/// tween can run longer than its wait and keep moving after the routine returns, while the tap
	/// prompt appears. Ids without their own case use comic 1's script.
	/// </summary>
	IEnumerator ExecuteComicRoutine()
	{
		switch(cachedId)
		{
		case 1:
		default:
			// Total waits are 3 + 1.8 + 1 = 5.8s. The 1.5s move is followed by a 1.8s wait, which
			// leaves a 0.3s hold.
			Container.localPosition = new Vector3(-600f, -210f, 0f);
			Container.localScale = Vector3.one * 1.6f;
			
			LeanTween.alpha(Comic.gameObject, 1f, 1f).setEase(LeanTweenType.easeInQuad);
			LeanTween.scale(Container.gameObject, Vector3.one * 1.9f, 3f);
			LeanTween.moveLocal(Container.gameObject, new Vector3(-510f, -300f, 0f), 3f);
			yield return new WaitForSeconds(3f);

			LeanTween.scale(Container.gameObject, Vector3.one * 1.66f, 1.5f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.moveLocal(Container.gameObject, new Vector3(450, 0, 0), 1.5f).setEase(LeanTweenType.easeOutQuad);
			
			yield return new WaitForSeconds(1.8f);
			
			LeanTween.scale(Container.gameObject, Vector3.one, 4.5f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.moveLocal(Container.gameObject, new Vector3(0, 0, 0), 4.5f).setEase(LeanTweenType.easeOutQuad);
			
			// The 4.5s settle back to scale 1 at the origin is only waited on for 1s, so it is
			// still easing when the routine ends.
			yield return new WaitForSeconds(1f);
			break;
		case 2:
			Container.localPosition = new Vector3(1950f, -480f, 0f);
			Container.localScale = Vector3.one * 3f;
			LeanTween.alpha(Comic.gameObject, 1f, 1f).setEase(LeanTweenType.easeInQuad);
			LeanTween.scale(Container.gameObject, Vector3.one * 1.8f, 4.5f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.moveLocal(Container.gameObject, new Vector3(450f, -105f, 0), 4.5f).setEase(LeanTweenType.easeOutQuad);

			yield return new WaitForSeconds(4.5f);

			// The scale takes 0.9s and the move 0.6s; the 1.5s wait lets both finish before the
			// texture swap.
			LeanTween.scale(Container.gameObject, Vector3.one * 1.2f, 0.9f).setEase(LeanTweenType.easeOutBack);
			LeanTween.moveLocal(Container.gameObject, new Vector3(-150f, -30f, 0f), 0.6f).setEase(LeanTweenType.easeOutQuad);
			yield return new WaitForSeconds(1.5f);
			// The texture is swapped twice, to comic_2_2 here and comic_2_3 one second later,
			// while the shake started below keeps running for 2.5s.
			Comic.texture = Resources.Load<Texture2D>("Comics/comic_2_2");

			AudioClip foliage = (AudioClip)Resources.Load("Sounds/ce_bust_through_wall");
			AudioClip footstep_big1 = (AudioClip)Resources.Load("Sounds/bigfootstep1");
			AudioClip footstep_big2 = (AudioClip)Resources.Load("Sounds/bigfootstep2");
			CritterEscape.PlaySound(foliage, 0.8f);
			LeanTween.shakePosition(Container.gameObject, 20f /* magnitude */, 2.5f /* time */);

			yield return new WaitForSeconds(1f);
			
			Comic.texture = Resources.Load<Texture2D>("Comics/comic_2_3");
			CritterEscape.PlaySound(footstep_big2, 0.75f);
			yield return new WaitForSeconds(0.5f);
			CritterEscape.PlaySound(footstep_big1, 0.75f);
			yield return new WaitForSeconds(0.5f);

			CritterEscape.PlaySound(footstep_big2, 0.75f);
			yield return new WaitForSeconds(0.5f);

			// The 5s zoom runs under the last five footsteps, 0.5s apart, whose volume drops 0.5,
			// 0.5, 0.25, 0.25, 0.1. Those waits add up to 2.5s, so the zoom is still moving when
			// the routine ends.
			LeanTween.scale(Container.gameObject, Vector3.one * 2.4f, 5f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.moveLocal(Container.gameObject, new Vector3(-900f, -210f, 0f), 5f).setEase(LeanTweenType.easeOutQuad);

			CritterEscape.PlaySound(footstep_big1, 0.5f);
			yield return new WaitForSeconds(0.5f);

			CritterEscape.PlaySound(footstep_big2, 0.5f);
			yield return new WaitForSeconds(0.5f);
			CritterEscape.PlaySound(footstep_big1, 0.25f);
			yield return new WaitForSeconds(0.5f);
			CritterEscape.PlaySound(footstep_big2, 0.25f);
			yield return new WaitForSeconds(0.5f);
			CritterEscape.PlaySound(footstep_big1, 0.1f);
			yield return new WaitForSeconds(0.5f);
			break;
		case 3:
			Container.localPosition = new Vector3(1400, -422, 0f);
			Container.localScale = Vector3.one * 2.4f;
			
			LeanTween.alpha(Comic.gameObject, 1f, 1f).setEase(LeanTweenType.easeInQuad);
			// The horizontal drift takes 10s while the vertical move ping-pongs in 2.5s legs. The
			// waits before the jump add up to 2 + 3 + 3 + 1 + 1.5 = 10.5s, so the drift has ended
			// by the time the position is set directly.
			LeanTween.moveLocalX(Container.gameObject, -1511, 10);
			LeanTween.moveLocalY(Container.gameObject, -522, 2.5f).setEase(LeanTweenType.easeInOutQuad).setLoopCount(4).setLoopPingPong();
			
			AudioClip ce_bubbly_death = (AudioClip)Resources.Load("Sounds/ce_bubbly_death");
			AudioClip ce_scream = (AudioClip)Resources.Load("Sounds/ce_scream");

			yield return new WaitForSeconds(2f);

			CritterEscape.PlaySound(ce_bubbly_death, 1f);
			yield return new WaitForSeconds(3f);
			CritterEscape.PlaySound(ce_bubbly_death, 1f);
			yield return new WaitForSeconds(3f);
			CritterEscape.PlaySound(ce_bubbly_death, 1f);
			yield return new WaitForSeconds(1f);
			
			LeanTween.alpha(Comic.gameObject, 0f, 1f).setEase(LeanTweenType.easeOutQuad);
			
			yield return new WaitForSeconds(1.5f);

			// Container is repositioned while the comic is fully faded out, so the jump to the
			// second framing is not seen.
			Container.localPosition = new Vector3(0f, 326f, 0f);
			Container.localScale = Vector3.one * 2.3f;

			// Waits one frame between the direct position/scale change and the start of the
			// fade-in tweens.
			yield return null;

			LeanTween.alpha(Comic.gameObject, 1f, 2f).setEase(LeanTweenType.easeInQuad);
			LeanTween.scale(Container.gameObject, Vector3.one * 2.5f, 2f).setEase(LeanTweenType.easeOutQuad);

			yield return new WaitForSeconds(1f);

			CritterEscape.PlaySound(ce_scream, 0.6f);

			yield return new WaitForSeconds(1f);
			
			// Two quick easeInBack zooms, 0.35s then 0.25s, snap the view back to scale 1 at the
			// origin. A 2s hold follows.
			LeanTween.scale(Container.gameObject, Vector3.one * 1.64f, 0.35f).setEase(LeanTweenType.easeInBack);
			LeanTween.moveLocal(Container.gameObject, new Vector3(0, 231f, 0), 0.35f).setEase(LeanTweenType.easeInBack);

			yield return new WaitForSeconds(0.35f);

			LeanTween.scale(Container.gameObject, Vector3.one * 1f, 0.25f).setEase(LeanTweenType.easeInBack);
			LeanTween.moveLocal(Container.gameObject, Vector3.zero, 0.25f).setEase(LeanTweenType.easeInBack);
			
			yield return new WaitForSeconds(2f);
			break;
		case 4:
			Container.localPosition = new Vector3(500f, -180f, 0f);
			Container.localScale = Vector3.one * 1.8f;
			LeanTween.alpha(Comic.gameObject, 1f, 1f).setEase(LeanTweenType.easeInQuad);
			// The first zoom has no ease set, so it uses LeanTween's default.
			LeanTween.scale(Container.gameObject, Vector3.one * 1.5f, 4f);

			yield return new WaitForSeconds(4f);

			LeanTween.scale(Container.gameObject, Vector3.one * 1.05f, 0.5f).setEase(LeanTweenType.easeInQuad);
			LeanTween.moveLocal(Container.gameObject, new Vector3(0, 0, 0), 0.5f).setEase(LeanTweenType.easeInQuad);

			yield return new WaitForSeconds(0.5f);

			// The theme is switched mid-comic, about 4.5s in, between the two quick zoom moves.
			CritterEscape.SetTheme(ResourceManager.GetAudioClip("transitiontheme"));
			
			LeanTween.scale(Container.gameObject, Vector3.one * 1.4f, 0.5f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.moveLocal(Container.gameObject, new Vector3(-360, 0, 0), 0.5f).setEase(LeanTweenType.easeOutQuad);

			yield return new WaitForSeconds(1f);
			
			// This 3s settle is only waited on for 1s.
			LeanTween.scale(Container.gameObject, Vector3.one, 3f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.moveLocal(Container.gameObject, new Vector3(0, 0, 0), 3f).setEase(LeanTweenType.easeOutQuad);

			yield return new WaitForSeconds(1f);
			break;
		case 5:
			Container.localPosition = new Vector3(720f, -150f, 0f);
			Container.localScale = Vector3.one * 2.1f;

			// The comic fades in over 2s while a slower 5s zoom starts. The sounds that follow are
			// spaced 0.25s and 1.75s apart.
			LeanTween.alpha(Comic.gameObject, 1f, 2f).setEase(LeanTweenType.easeInQuad);
			LeanTween.scale(Container.gameObject, Vector3.one * 1.8f, 5f).setEase(LeanTweenType.easeInQuad);

			AudioClip cage_open = (AudioClip)Resources.Load("Sounds/cage_open");
			AudioClip guard_flavor7 = (AudioClip)Resources.Load("Sounds/guard_flavor7");
			AudioClip guard_flavor2 = (AudioClip)Resources.Load("Sounds/guard_flavor2");
			AudioClip ce_triforce_get = (AudioClip)Resources.Load("Sounds/ce_triforce_get");
			CritterEscape.PlaySound(cage_open, 0.8f);
			yield return new WaitForSeconds(0.25f);

			CritterEscape.PlaySound(guard_flavor7, 0.8f);
			yield return new WaitForSeconds(1.75f);

			LeanTween.shakePosition(Container.gameObject, 8f /* magnitude */, 0.5f /* time */);
			yield return new WaitForSeconds(1f);
			
			CritterEscape.PlaySound(guard_flavor2, 0.8f);
			LeanTween.shakePosition(Container.gameObject, 8f /* magnitude */, 0.5f /* time */);
			yield return new WaitForSeconds(2f);

			// have guard pick up critter
			LeanTween.scale(Container.gameObject, Vector3.one * 1.5f, 0.5f).setEase(LeanTweenType.easeOutQuint);
			LeanTween.moveLocal(Container.gameObject, new Vector3(-450, -90, 0), 0.5f).setEase(LeanTweenType.easeOutQuint);

			// The sound lands 0.15s into the 0.5s pickup zoom. The 0.85s that follows brings the
			// step to 1s.
			yield return new WaitForSeconds(0.15f);
			CritterEscape.PlaySound(ce_triforce_get, 0.8f);


			yield return new WaitForSeconds(0.85f);
			LeanTween.scale(Container.gameObject, Vector3.one * 1.1f, 2f).setEase(LeanTweenType.easeOutQuint);
			LeanTween.moveLocal(Container.gameObject, new Vector3(-100, 0, 0), 2f).setEase(LeanTweenType.easeOutQuint);
			yield return new WaitForSeconds(2f);
			break;
		case 6:
			Container.localPosition = new Vector3(1350f, -300f, 0f);
			Container.localScale = Vector3.one * 2.4f;

			// Fade-in and drift share the same 3s and ease, while the footsteps play every 0.5s
			// over the first 2s.
			LeanTween.alpha(Comic.gameObject, 1f, 3f).setEase(LeanTweenType.easeInQuad);
			LeanTween.moveLocal(Container.gameObject, new Vector3(1200f, -300f, 0f), 3f).setEase(LeanTweenType.easeInQuad);

			AudioClip guard_footsteps1 = (AudioClip)Resources.Load("Sounds/guard_footsteps1");
			AudioClip guard_footsteps2 = (AudioClip)Resources.Load("Sounds/guard_footsteps2");
			AudioClip guard_loses_critter = (AudioClip)Resources.Load("Sounds/guard_loses_critter2");

			yield return new WaitForSeconds(0.5f);

			CritterEscape.PlaySound(guard_footsteps1, 0.8f);
			yield return new WaitForSeconds(0.5f);
			CritterEscape.PlaySound(guard_footsteps2, 0.8f);
			yield return new WaitForSeconds(0.5f);
			CritterEscape.PlaySound(guard_footsteps1, 0.8f);
			yield return new WaitForSeconds(0.5f);

			LeanTween.scale(Container.gameObject, Vector3.one * 1.4f, 1.5f).setEase(LeanTweenType.easeInQuad);
			LeanTween.moveLocal(Container.gameObject, new Vector3(300f, 0f, 0f), 1.5f).setEase(LeanTweenType.easeInQuad);

			// The sound starts 0.3s into the 1.5s zoom toward (300, 0).
			yield return new WaitForSeconds(0.3f);

			CritterEscape.PlaySound(guard_loses_critter, 0.6f);
			yield return new WaitForSeconds(1.5f);

			LeanTween.scale(Container.gameObject, Vector3.one, 1f).setEase(LeanTweenType.easeInBack);
			LeanTween.moveLocal(Container.gameObject, new Vector3(-9f, 0f, 0f), 1f).setEase(LeanTweenType.easeInQuad);
			
			yield return new WaitForSeconds(2f);
			break;
		case 7:
			// Scale and position are set before the comic is made visible. Its fade-in only starts
			// after the first 0.5s wait.
			Container.localScale = Vector3.one * 1.8f;
			Container.localPosition = new Vector3(540f, 129f, 0f);

			AudioClip whip = (AudioClip)Resources.Load("Sounds/whip");
			AudioClip cartoon_sfx = (AudioClip)Resources.Load("Sounds/cartoon_sfx");

			yield return new WaitForSeconds(0.5f);

			LeanTween.scale(Container.gameObject, Vector3.one * 1.6f, 2).setEase(LeanTweenType.easeInOutQuad);
			LeanTween.alpha(Comic.gameObject, 1f, 1f).setEase(LeanTweenType.easeInQuad);

			yield return new WaitForSeconds(0.5f);

			CritterEscape.PlaySound(cartoon_sfx, 0.4f);

			yield return new WaitForSeconds(1.5f);

			CritterEscape.PlaySound(whip, 0.9f);
			
			// The elastic ease on both tweens makes the 1s move toward (-150, 0) overshoot and
			// bounce.
			LeanTween.scale(Container.gameObject, Vector3.one * 1.2f, 1f).setEase(LeanTweenType.easeInOutElastic);
			LeanTween.moveLocal(Container.gameObject, new Vector3(-150f, 0, 0f), 1f).setEase(LeanTweenType.easeInOutElastic);

			yield return new WaitForSeconds(1.5f);

			LeanTween.moveLocal(Container.gameObject, new Vector3(-105, 0, 0f), 3f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.scale(Container.gameObject, Vector3.one * 1.1f, 3f).setEase(LeanTweenType.easeOutQuad);
			
			yield return new WaitForSeconds(1f);
			break;
		case 8:
			Container.localPosition = new Vector3(540f, 0f, 0f);
			Container.localScale = Vector3.one * 1.9f;
			
			AudioClip laser_death = (AudioClip)Resources.Load("Sounds/lasergriddeath");
			AudioClip footsteps1 = (AudioClip)Resources.Load("Sounds/guardamaton_footsteps1");
			AudioClip footsteps2 = (AudioClip)Resources.Load("Sounds/guardamaton_footsteps2");
			AudioClip guard_angry = (AudioClip)Resources.Load("Sounds/guardamaton_death");
			LeanTween.alpha(Comic.gameObject, 1f, 1f).setEase(LeanTweenType.easeInQuad);
			LeanTween.scale(Container.gameObject, Vector3.one * 1.63f, 3).setEase(LeanTweenType.easeOutQuad);

			// Twelve 0.25s shakes back to back fill exactly the 3s of the zoom to 1.63. Sound
			// follows a repeating footstep, laser, silent pattern.
			LeanTween.shakePosition(Container.gameObject, 3f /* magnitude */, 0.25f /* time */);
			CritterEscape.PlaySound(footsteps2, 0.8f);
			yield return new WaitForSeconds(0.25f);

			LeanTween.shakePosition(Container.gameObject, 3f /* magnitude */, 0.25f /* time */);
			CritterEscape.PlaySound(laser_death, 0.8f);
			yield return new WaitForSeconds(0.25f);
			
			LeanTween.shakePosition(Container.gameObject, 3f /* magnitude */, 0.25f /* time */);
			yield return new WaitForSeconds(0.25f);

			LeanTween.shakePosition(Container.gameObject, 3f /* magnitude */, 0.25f /* time */);
			CritterEscape.PlaySound(footsteps2, 0.8f);
			yield return new WaitForSeconds(0.25f);

			LeanTween.shakePosition(Container.gameObject, 3f /* magnitude */, 0.25f /* time */);
			CritterEscape.PlaySound(laser_death, 0.8f);
			yield return new WaitForSeconds(0.25f);
			
			LeanTween.shakePosition(Container.gameObject, 3f /* magnitude */, 0.25f /* time */);
			yield return new WaitForSeconds(0.25f);

			LeanTween.shakePosition(Container.gameObject, 3f /* magnitude */, 0.25f /* time */);
			CritterEscape.PlaySound(guard_angry, 0.8f);
			CritterEscape.PlaySound(footsteps1, 0.6f);
			yield return new WaitForSeconds(0.25f);

			LeanTween.shakePosition(Container.gameObject, 3f /* magnitude */, 0.25f /* time */);
			CritterEscape.PlaySound(laser_death, 0.8f);
			yield return new WaitForSeconds(0.25f);

			LeanTween.shakePosition(Container.gameObject, 3f /* magnitude */, 0.25f /* time */);
			yield return new WaitForSeconds(0.25f);

			LeanTween.shakePosition(Container.gameObject, 3f /* magnitude */, 0.25f /* time */);
			CritterEscape.PlaySound(footsteps1, 0.8f);
			yield return new WaitForSeconds(0.25f);

			LeanTween.shakePosition(Container.gameObject, 3f /* magnitude */, 0.25f /* time */);
			CritterEscape.PlaySound(laser_death, 0.8f);
			yield return new WaitForSeconds(0.25f);
			
			LeanTween.shakePosition(Container.gameObject, 3f /* magnitude */, 0.25f /* time */);
			yield return new WaitForSeconds(0.25f);
			
			// After the shaking, an easeOutBack move recenters the view. The final 3s scale to 1
			// is only waited on for 1s, with the theme changed halfway through that wait.
			LeanTween.scale(Container.gameObject, Vector3.one * 1.1f, 1f).setEase(LeanTweenType.easeOutBack);
			LeanTween.moveLocal(Container.gameObject, new Vector3(0, 0, 0f), 1f).setEase(LeanTweenType.easeOutBack);

			yield return new WaitForSeconds(1f);
			LeanTween.scale(Container.gameObject, Vector3.one, 3f).setEase(LeanTweenType.easeOutQuad);
			yield return new WaitForSeconds(0.5f);

			CritterEscape.SetTheme(ResourceManager.GetAudioClip("mightymuck_loop"));
			yield return new WaitForSeconds(0.5f);
			break;
		}

		// Gives one extra frame after the selected script before Start brings in the tap prompt.
		yield return null;
	}
}
