using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CEPlayer : CECharacter 
{
	// Animation Constants
	public enum AnimationStates {IDLE, RUN, WALK, ATTACK, DEATH}
	// Costume ids (Player.ActiveCostume); the Magician is not burned by fire pits
	public enum Costume {Magician = 3}
	
	#region Public Properties
	
	/// <summary>
	/// Default reach is 24. Timed lightning raises it to 48 and puts it back to 24 when it ends,
	/// infinite lightning sets 48 with nothing to undo it, and MightyMuck sets 55.
	/// </summary>
	public float AttackRange = 24f;

	/// <summary>
	/// True while the Hulk form is active, whether timed or infinite. HatOn, HatOff, HulkOff,
	/// SetAnimation and ActivateCostume all check it to decide which model or hat is visible.
	/// </summary>
	[HideInInspector]
	public bool HulkMode;
	[HideInInspector]
	public bool StealthMode;
	[HideInInspector]
	public bool DisguiseMode;
	[HideInInspector]
	public bool GaseousMode;

	public float BoostSpeed;
	/// <summary>
	/// Added to Speed wherever move distance, animation speed and footstep timing are computed. It
	/// is 13 under lightning, 17 under MightyMuck and 0 once timed lightning ends.
	/// </summary>
	[HideInInspector]
	public float BonusSpeed;
	
	/// Misc
	Color DefaultColor;
	/// <summary>
	/// The colour the blink loops return to between flashes. Gaseous mode sets it to GaseousColor,
	/// so a ghost blink during gaseous mode flashes green instead of white.
	/// </summary>
	Color BaseColor;
	Color GaseousColor;
	Color GhostColor;

	/// <summary>
	/// Starts at 5, and crystal pickups set it to 7 or 2. HulkTimer, GhostTimer and DisguiseTimer
	/// all read it, so a crystal pickup also changes how long a later ghost power lasts before it
	/// blinks.
	/// </summary>
	float GhostTime;
	float GhostTimeCurrent;
	
	GameObject CachedCritterModel;
	GameObject CachedHulkModel;
	GameObject CachedMightyMuckModel;
	/// <summary>
	/// Holds the critter model's renderers minus any object named "Helmet". The helmet is kept in
	/// HelmetRenderers so it can be hidden under the hat or during Hulk form on its own.
	/// </summary>
	public Renderer[] CachedCritterRenderers;
	Renderer[] CachedHulkRenderers;
	Renderer[] CachedMightyMuckRenderers;

	GameObject GaseousParticle;
	GameObject StealthPrints;
	/// <summary>
	/// Added to the "Trailbone" child on demand by lightning and MightyMuck. Timed lightning
	/// destroys it, so the next activation finds it null and adds a new one.
	/// </summary>
	TrailRenderer DashTrail;

	public Transform TriforceBone;
	
	// Vfx Prefabs
	public GameObject pHulkHit;
	public GameObject pGaseous;
	public GameObject pZap;
	public Transform ZapBone;

	// SFX
	public AudioClip sFootstep1;
	public AudioClip sFootstep2;
	public AudioClip sFootstep3;
	public AudioClip sFootstep4;
	public AudioClip sFootstep5;
	public AudioClip sHulkStep1;
	public AudioClip sHulkStep2;
	public AudioClip sDeath;
	public AudioClip sBurned;
	public AudioClip sSliced;
	public AudioClip sSmashed;
	public AudioClip sSink;

	/// <summary>
	/// Lets ActivateCostume tell the call from OnInitialized apart from later costume swaps.
	/// </summary>
	private bool FirstHatLoad = true;

	/// <summary>
	/// Flips on each Hulk footstep so the two Hulk step sounds alternate.
	/// </summary>
	bool isHulkStep1 = false;

    /// <summary>
    /// Each death sequence sets one of these three before calling SetAnimation(DEATH), which reads
    /// them in the order melted, burned, sliced.
    /// </summary>
    bool WasBurned;
	bool WasMelted;
	bool WasSliced;
    
	/// <summary>
	/// Set by the Infini* activators and by MightyMuck. Once set, the matching timed pickup is
	/// ignored, and nothing in this class clears them.
	/// </summary>
	bool InfiniLightningActive;
	bool InfiniWelkUniformActive;
	bool InfiniGhostActive;
	bool InfiniHulkActive;

	public bool MightyMuckActive;

	public GameObject MeltingCritterPrefab;
	public GameObject SlicedCritterPrefab;
	public GameObject CritterSplatPrefab;

	public Renderer WelkHat;
	public GameObject Helmet;
	public Renderer[] HelmetRenderers;

	/// <summary>
	/// Used up by the next RUN animation in chapter 6, which then plays a grab clip.
	/// </summary>
	[HideInInspector]
	public bool WantsToGrab;
	/// <summary>
	/// True for 0.6 s while GrabTimer runs. During that time SetAnimation leaves the critter
	/// model's clip alone.
	/// </summary>
	private bool IsGrabbing;
	/// <summary>
	/// Set by the triforce animations. While it is true, SetAnimation returns at once so the
	/// "triforce" clip keeps playing.
	/// </summary>
	private bool IsFrozen;

	/// <summary>
	/// Until the first drag, key press or path step, OnEnterFrame keeps resetting the level start
	/// time.
	/// </summary>
	bool hasMoved;
	float DistanceTraveled;

	bool ControlsDisabled = false;
	
	/// <summary>
	/// True while lightning speed is active. The timed activator checks it to decide whether to
	/// stop a running Lightning coroutine first.
	/// </summary>
	bool Speeding;

	/// <summary>
	/// Counts consecutive AI ticks spent idle while pathing is on.
	/// </summary>
	int IdleCounter;

	Shader UnlitShader;
	Shader UnlitAlphaShader;

	public Renderer PrimaryCritterRenderer;
	public Material BaseCritterMaterial;

	public int CurrentLinePathIndex;
	/// <summary>
	/// Set once the line drawer is down to one node and that node has been made the destination.
	/// </summary>
	public bool OnLastNode;
	
	#endregion

	#region Core Methods

	/// <summary>
	/// The order matters here. The models and renderer arrays must be cached before
	/// DisableRenderers, HatOff, SetAnimation and ActivateCostume use them, and the shaders must be
	/// found before any SetMaterialColor call.
	/// </summary>
	public override void OnInitialized ()
	{
		base.OnInitialized ();
		
		ObeysAnimationStates = false;
		
		// Store in Critter Class
		Player.Object = this;

		// SetMaterialColor switches between these two shaders depending on whether the colour's
		// alpha is 1.
		UnlitShader = Shader.Find("Kiz/UnlitColoredTexture");
		UnlitAlphaShader = Shader.Find("Kiz/Simple_UnlitColoredTexture_Trans");

		DistanceTraveled = 0;
		
		// Set Faction
		SetFaction("Team1");
		
		// Activate AI
		ActivateAI(0.03f);
		
		// Get Some References
		CachedCritterModel = CachedTransform.Find("Critter").gameObject;
		// The prefab needs children named exactly "Critter", "Hulk" and "MightyMuck"; Find returns
		// null otherwise and reading .gameObject throws.
		CachedHulkModel = CachedTransform.Find("Hulk").gameObject;
		CachedMightyMuckModel = CachedTransform.Find("MightyMuck").gameObject;

		// Collect critter renderers (excluding the helmet)
		List<Renderer> critterRenderers = new List<Renderer>();
		// Passing true also collects renderers on inactive children, so models switched on later
		// are still covered.
		foreach(Renderer r in CachedCritterModel.GetComponentsInChildren<Renderer>(true))
		{
			if(r.gameObject.name != "Helmet") critterRenderers.Add(r);
		}
		CachedCritterRenderers = critterRenderers.ToArray();

		CachedHulkRenderers = CachedHulkModel.GetComponentsInChildren<Renderer>(true);
		CachedMightyMuckRenderers = CachedMightyMuckModel.GetComponentsInChildren<Renderer>(true);

		if(Helmet != null) HelmetRenderers = Helmet.GetComponentsInChildren<Renderer>(true);

		// Hide alternate models
		DisableRenderers(CachedHulkRenderers);
		// Only the normal critter model stays visible at start.
		DisableRenderers(CachedMightyMuckRenderers);

		SetAnimation(AnimationStates.IDLE);

		IgnoreSleepTimer = true;

		// Deactivate Welk Effect
		HatOff();

		// Set Default Color
		DefaultColor = Color.white;
		BaseColor = Color.white;
		GaseousColor = new Color(0.455F, 0.673F, 0.098F, 1F);
		// An alpha of 0.15 is below 1, so SetMaterialColor draws the ghost colour with the alpha
		// shader through "_MyColor".
		GhostColor = new Color(5, 5, 5, 0.15F);
		
		// Set Various Timers
		GhostTime = 5f;

		// In path-drawing mode the camera is not given the critter as its follow target here.
		if (Player.ControlScheme != CritterEscape.ControlSchemes.PathDrawing)
		{
			Camera.main.GetComponent<CameraController>().SetTarget(CachedTransform, false);
		}

		// In chapter 6 the helmet starts hidden. ActivateCostume's case 0 hides it again in that
		// chapter.
		if(Player.CurrentChapter == 6 && Helmet != null) DisableRenderers(HelmetRenderers);

		// Started by name, so StopCoroutine("FootstepsRoutine") could end it. The loop also exits
		// on death or MightyMuck.
		StartCoroutine("FootstepsRoutine");

		// Activate relevant costume (if chosen)
        ActivateCostume (Player.ActiveCostume);
	}
	
	public override void OnWaypointReached ()
	{
		base.OnWaypointReached ();
	}
	
	public override void OnDestinationReached ()
	{
		base.OnDestinationReached ();
	}

	/// <summary>
	/// Runs on each AI tick. It keeps the assailant list and stealth alarm in step with the active
	/// modes and, in path-drawing mode, feeds the next line-drawer node to SetDestination.
	/// </summary>
	public override void OnAITick()
	{
		base.OnAITick ();
	
		// Check for proper stealth mode
		if(StealthMode || DisguiseMode) {
			
			// Stealth or disguise drops every pursuer, so the idle and run animations choose the
			// non-scared clips.
			Assailants.Clear();
				
		} else {
			// Destroyed assailants compare equal to null through Unity's overloaded equality. They
			// are collected first because removing from Assailants inside its own foreach would
			// throw.
			List<CECharacter> nulls = new List<CECharacter>();
			foreach(CECharacter c in Assailants)
			{
				if(c == null) nulls.Add(c);
			}
			foreach(CECharacter c in nulls)
			{
				Assailants.Remove(c);
			}
		}

		if(StealthMode) {
			// Resetting the alarm on every tick keeps it silenced for as long as ghost mode lasts.
			CritterEscape.AlarmDuration = 0;
		}

		// After more than five consecutive idle ticks with pathing on (the sixth tick), the
		// critter is treated as arrived, which makes the path branch below take the next node.
		if(IsIdle && PathingEnabled)
		{
			IdleCounter++;

			if(IdleCounter > 5)
			{
				AtDestination = true;
			}

		} else {
			IdleCounter = 0;
		}

		if(CritterEscape.GameplayActive && !Encumbered() && Player.ControlScheme == CritterEscape.ControlSchemes.PathDrawing) {
			// Stays true, and so stops the critter below, unless a destination remains after the
			// path nodes are consumed.
			bool failed = true;
			// Grab Destiniations from the Line Drawer
			if(!CritterEscape.ActiveLineDrawer.isDrawing) {
			
				if(AtDestination) {
				
					// When only one node remains, it becomes the destination exactly once and
					// OnLastNode marks it as taken.
					if(CritterEscape.ActiveLineDrawer.Path.Count == 1 && !OnLastNode) {
						OnLastNode = true;
						SetDestination(CritterEscape.ActiveLineDrawer.Path[0]);
					} else
						
					// Grab the next path node
					while(AtDestination && CritterEscape.ActiveLineDrawer.Path.Count > 1) {
						// This loop is the else body. Each pass targets Path[1] and drops Path[0],
						// so [A,B,C] becomes [B,C] with B as the destination. It keeps going while
						// AtDestination stays true after SetDestination and more than one node is
						// left.
						SetDestination(CritterEscape.ActiveLineDrawer.Path[1]);
						CritterEscape.ActiveLineDrawer.Path.RemoveAt(0);
					}
					
				} 
				
				// Update Line path
				CritterEscape.ActiveLineDrawer.UpdateCritterPath();
				// A live destination means the critter should run at full SpeedMod. It also marks
				// the level as started for the timer reset in OnEnterFrame.
				if(!AtDestination) {
					failed = false;
					SpeedMod = 1;
					hasMoved = true;
					
					SetAnimation(CEPlayer.AnimationStates.RUN);
				} else if(OnLastNode) {
					if (CritterEscape.ActiveLineDrawer.Path.Count > 0)
						CritterEscape.ActiveLineDrawer.Path.RemoveAt(0);
					CritterEscape.ActiveLineDrawer.CamTarget.GetComponent<Renderer>().enabled = false;
				}
				
			} 
			
			// Reached while drawing, when no destination remains, or with the last node used up.
			// The critter stops where it stands and idles.
			if(failed) {
				SpeedMod = 0;
				
				SetDestination(CachedTransform.position);
				
				SetAnimation(CEPlayer.AnimationStates.IDLE);
			}
		}
		 
	}
	
	public override void OnStatModified (string theStat, float byAmount)
	{
		base.OnStatModified (theStat, byAmount);
	}
	
	public override void OnDestroyed ()
	{
		base.OnDestroyed ();

		// StealthPrints is instantiated without a parent, so it does not go away with the critter
		// and must be destroyed here.
		if(StealthPrints != null) Destroy(StealthPrints);
	}

	#endregion
	
	#region Death Logic
	
	/// <summary>
	/// Every generic death is handled as being caught.
	/// </summary>
	public override void Die ()
	{
		SetCaught();
	}
	
	public void SetCaught()
	{
		// The HasDied guard makes repeated hits start only one death sequence. The same guard sits
		// in every Set* death entry point.
		if(HasDied) return;
		
		StartCoroutine(CaptureSequence());
	}
	
	public void SetCaught(Transform caughtBy)
	{
		if (HasDied) return;
		
		// The critter turns toward whatever caught it before the capture animation plays.
		FacePoint(caughtBy.position);
		
		StartCoroutine(CaptureSequence());
	}
	
	/// <summary>
	/// Shared death pattern: stop gameplay, mark the critter dead, reset the time scale, end Hulk
	/// form, play the animation and sound, then fail the level after a delay.
	/// </summary>
	IEnumerator CaptureSequence()
	{
		CritterEscape.GameplayActive = false;
		HasDied = true;
		
		// WaitForSeconds uses scaled time, so a slowed or zero time scale would stretch or block
		// the wait before LevelFailed.
		Time.timeScale = 1;
		
		// SetAnimation(DEATH) only animates the critter model, so Hulk form is ended first to show
		// that model.
		HulkStop();
		
		Speed = 0;
		
		// No Was* flag is set on this path, so the plain "death" clip plays.
		SetAnimation(AnimationStates.DEATH);
		CritterEscape.PlaySound(sDeath, 1);
		yield return new WaitForSeconds(1);
		
		CritterEscape.LevelFailed();
	}
	
	public void SetBurned()
	{
		if(HasDied) return;

		StartCoroutine(BurnSequence());
	}
	
	IEnumerator BurnSequence()
	{
		CritterEscape.GameplayActive = false;
		
		HulkStop();
		
		HasDied = true;
		
		Time.timeScale = 1;
		
		Speed = 0;

		// This must be set before SetAnimation(DEATH) so the "burned" clip is chosen.
		WasBurned = true;
		
		// The grey has alpha 1, so the critter renderers get the opaque unlit shader with
		// "_Color".
		SetMaterialColor(new Color(0.2F, 0.2F, 0.2F, 1F));
		
		SetAnimation(AnimationStates.DEATH);
		CritterEscape.PlaySound(sBurned, 1);
		yield return new WaitForSeconds(1.5f);
		
		CritterEscape.LevelFailed();
	}
	
	public void SetMelted()
	{
		if(HasDied) return;
		
		StartCoroutine(MeltSequence());
	}
	
	IEnumerator MeltSequence()
	{
		CritterEscape.GameplayActive = false;
		
		HulkStop();
		HasDied = true;
		
		Time.timeScale = 1;
		
		Speed = 0;
		
		// Selects the "sink" clip in SetAnimation.
		WasMelted = true;
		
		
		SetAnimation(AnimationStates.DEATH);
		CritterEscape.PlaySound(sSink, 1);
		yield return new WaitForSeconds(1.5f);
		
		CritterEscape.LevelFailed();
	}
	
	public void SetSliced()
	{
		if(HasDied) return;
		
		StartCoroutine(SliceSequence());
	}
	
	IEnumerator SliceSequence()
	{
		CritterEscape.GameplayActive = false;
		
		HulkStop();
		HasDied = true;
		
		Time.timeScale = 1;
		
		Speed = 0;
		
		WasSliced = true;
		
		// The zap effect is parented to ZapBone so it follows that bone during the "zapped" clip.
		GameObject zap = Instantiate(pZap);
		zap.transform.position = ZapBone.position;
		zap.transform.rotation = ZapBone.rotation;
		zap.transform.parent = ZapBone;
		
		SetMaterialColor(new Color(0.2F, 0.2F, 0.2F, 1F));
		
		SetAnimation(AnimationStates.DEATH);
		CritterEscape.PlaySound(sSliced, 1);
		yield return new WaitForSeconds(1.5f);
		
		CritterEscape.LevelFailed();
	}
	
	public void SetSplattered()
	{
		if(HasDied) return;
		
		StartCoroutine(SplatterSequence());
	}
	
	/// <summary>
	/// Unlike the other deaths, no death animation plays. All models are hidden and a splat prefab
	/// replaces them.
	/// </summary>
	IEnumerator SplatterSequence()
	{
		CritterEscape.GameplayActive = false;
		
		HulkStop();
		
		HasDied = true;
		
		Time.timeScale = 1;
		
		Speed = 0;
		
		DisableRenderers(CachedCritterRenderers);
		DisableRenderers(HelmetRenderers);
		DisableRenderers(CachedHulkRenderers);
		
		GameObject splat = Instantiate(CritterSplatPrefab);
		// The splat is placed 0.3 units above the critter's origin and parented to it.
		splat.transform.position = CachedTransform.position + new Vector3(0,0.3f,0);
		splat.transform.parent = CachedTransform;
		
		CritterEscape.PlaySound(sSmashed, 1);
		yield return new WaitForSeconds(1.5f);
		
		CritterEscape.LevelFailed();
	}

	#endregion

	#region Power Up Methods

	// --Flame--
	public void ActivateGaseous()
	{
		// A repeat pickup restarts the Gaseous coroutine, and Gaseous itself stops any blinking
		// GaseousTimer.
		if(GaseousMode)
			StopCoroutine("Gaseous");
		
		StartCoroutine("Gaseous");
	}
	
	/// <summary>
	/// Gives permanent gaseous mode. No coroutine runs, so nothing later returns BaseColor to
	/// default or removes the particle.
	/// </summary>
	public void ActivateInfiniGaseous()
	{
		if(GaseousMode) {
			
			StopCoroutine("Gaseous");
			StopCoroutine("GaseousTimer");
			
		}

		AddPoofEffect();
		
		if(GaseousParticle == null)
		{
			GaseousParticle = Instantiate(pGaseous);
			// The infinite variant places the particle at the critter's origin, while the timed
			// one places it 4 units up.
			GaseousParticle.transform.position = CachedTransform.position;
            GaseousParticle.transform.parent = CachedTransform;
		}
		
		// BaseColor is set even in stealth so the blink loops use the green once stealth ends, but
		// it is only applied now when stealth is off.
		BaseColor = GaseousColor;
		
		if(!StealthMode)
		{
			SetMaterialColor(BaseColor);
		}
		
		GaseousMode = true;
	}
	
	/// <summary>
	/// Timed gaseous lasts 7.5 s: 5.5 s solid, then GaseousTimer blinks for 1.4 s alongside the
	/// final 2 s wait, and then the colour and particle are cleared.
	/// </summary>
	IEnumerator Gaseous()
	{
		AddPoofEffect();
		
		if(GaseousParticle == null)
		{
			GaseousParticle = Instantiate(pGaseous);
			GaseousParticle.transform.position = CachedTransform.position + new Vector3(0,4,0);
			GaseousParticle.transform.parent = CachedTransform;
		}
		
		// Stops any blink left from an earlier pickup so it cannot toggle the particle during the
		// new solid phase.
		StopCoroutine("GaseousTimer");
		
		// The pGaseous prefab needs a Renderer on its root for this call and for every toggle in
		// GaseousTimer.
		GaseousParticle.GetComponent<Renderer>().enabled = true;
		
		GaseousMode = true;
		
		if(!StealthMode)
		{
			BaseColor = GaseousColor;
			SetMaterialColor(BaseColor);
		}
		
		yield return new WaitForSeconds(5.5f);
		
		ActivateGaseousTimer();
		
		yield return new WaitForSeconds(2f);
		
		BaseColor = DefaultColor;
		if(!StealthMode)
		{
			SetMaterialColor(BaseColor);
		}
		
		GaseousMode = false;
		
		// The blink loop started 2 s earlier has already finished its 1.4 s, so it never touches
		// the destroyed particle.
		Destroy(GaseousParticle);
	}
	
	void ActivateGaseousTimer()
	{
		StartCoroutine("GaseousTimer");
	}
	
	/// <summary>
	/// Alternates the particle and the colour between BaseColor and DefaultColor: eleven 0.1 s
	/// waits, then six 0.05 s waits (1.1 + 0.3 = 1.4 s). It ends with the particle hidden and the
	/// default colour shown. Every colour step is skipped in stealth so the ghost colour stays.
	/// </summary>
	IEnumerator GaseousTimer()
	{
		GaseousParticle.GetComponent<Renderer>().enabled = true;
		
		if(!StealthMode)
		{
			SetMaterialColor(BaseColor);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = false;
		
		if(!StealthMode)
		{
			SetMaterialColor(DefaultColor);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = true;
		
		if(!StealthMode)
		{
			SetMaterialColor(BaseColor);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = false;
		
		if(!StealthMode)
		{
			SetMaterialColor(DefaultColor);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = true;
		
		if(!StealthMode)
		{
			SetMaterialColor(BaseColor);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = false;
		
		if(!StealthMode)
		{
			SetMaterialColor(DefaultColor);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = true;
		
		if(!StealthMode)
		{
			SetMaterialColor(BaseColor);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = false;
		
		if(!StealthMode)
		{
			SetMaterialColor(DefaultColor);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = true;
		
		if(!StealthMode)
		{
			SetMaterialColor(BaseColor);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = false;
		
		if(!StealthMode)
		{
			SetMaterialColor(DefaultColor);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = true;
		
		if(!StealthMode)
		{
			SetMaterialColor(BaseColor);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = false;
		
		if(!StealthMode)
		{
			SetMaterialColor(DefaultColor);
		}
		
		yield return new WaitForSeconds(0.05f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = true;
		
		if(!StealthMode)
		{
			SetMaterialColor(BaseColor);
		}
		
		yield return new WaitForSeconds(0.05f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = false;
		
		if(!StealthMode)
		{
			SetMaterialColor(DefaultColor);
		}
		
		yield return new WaitForSeconds(0.05f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = true;
		
		if(!StealthMode)
		{
			SetMaterialColor(BaseColor);
		}
		
		yield return new WaitForSeconds(0.05f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = false;
		
		if(!StealthMode)
		{
			SetMaterialColor(DefaultColor);
		}
		
		yield return new WaitForSeconds(0.05f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = true;
		
		if(!StealthMode)
		{
			SetMaterialColor(BaseColor);
		}
		
		yield return new WaitForSeconds(0.05f);
		
		GaseousParticle.GetComponent<Renderer>().enabled = false;
		
		if(!StealthMode)
		{
			SetMaterialColor(DefaultColor);
		}
	}

	// --Lightning--
	public void ActivateLightning()
	{
		// Ignored while infinite lightning or MightyMuck is active, since both already set higher
		// values. A repeat pickup restarts the 7.5 s timer.
		if(!InfiniLightningActive && !MightyMuckActive) {
			if(Speeding)
			StopCoroutine("Lightning");
	
			StartCoroutine("Lightning");
		}
	}
	
	/// <summary>
	/// Permanent speed boost with no timer, so BonusSpeed 13 and AttackRange 48 stay until
	/// something else changes them.
	/// </summary>
	public void ActivateInfiniLightning()
	{
		if(Speeding) {
			StopCoroutine("Lightning");
		}
		
		InfiniLightningActive = true;

		AddPoofEffect();
		
		if(DashTrail == null)
		{
			DashTrail = CachedTransform.Find("Trailbone").gameObject.AddComponent<TrailRenderer>();
			DashTrail.startWidth = 4;
			DashTrail.endWidth = 0;
			DashTrail.time = 1;
			DashTrail.material = ResourceManager.GetMaterial("DashMat");
		}
		
		Speeding = true;
		
		BonusSpeed = 13;
		
		AttackRange = 48;
	}                                                           
	
	/// <summary>
	/// Timed boost: +13 speed and range 48 for 7.5 s. The trail is reused if one already exists.
	/// </summary>
	IEnumerator Lightning()
	{
		Speeding = true;

		AddPoofEffect();
		
		if(DashTrail == null)
		{
			DashTrail = CachedTransform.Find("Trailbone").gameObject.AddComponent<TrailRenderer>();
			DashTrail.startWidth = 4;
			DashTrail.endWidth = 0;
			DashTrail.time = 1;
			DashTrail.material = ResourceManager.GetMaterial("DashMat");
		}
		
		// If MightyMuck became active, its 17/55 values are left untouched both here and at the
		// end.
		if(!MightyMuckActive)
		{
			BonusSpeed = 13;
			AttackRange = 48;
		}
		
		yield return new WaitForSeconds(7.5f);
		
		DashTrail.startWidth -= 1;
		// Only the TrailRenderer component is removed, not the Trailbone object.
		Destroy(DashTrail);
		
		Speeding = false;
		
		if(!MightyMuckActive)
		{
			BonusSpeed = 0;
			AttackRange = 24;
		}
	}

	// --Welkin Uniform--
	public void ActivateWelkUniform()
	{
		// Blocked by infinite disguise or MightyMuck. A repeat pickup restarts the 7.5 s disguise.
		if(!InfiniWelkUniformActive && !MightyMuckActive) {
			if(DisguiseMode) {
				StopCoroutine("WelkUniform");
			}
			
			StartCoroutine("WelkUniform");
		}
	}
	
	/// <summary>
	/// Permanent disguise: the hat is shown directly without DisguiseTimer, so it never blinks off.
	/// </summary>
	public void ActivateInfiniWelkUniform()
	{
		if(DisguiseMode) {
			StopCoroutine("WelkUniform");
			StopCoroutine("DisguiseTimer");
		}
		
		InfiniWelkUniformActive = true;

		AddPoofEffect();
		
		DisguiseMode = true;
		HatOn();
		
		CritterEscape.AlarmDuration = 0;
	}
	
	/// <summary>
	/// Disguise lasts 7.5 s. DisguiseTimer handles the hat and finishes at 7.0 s, and then this
	/// coroutine clears the mode and makes sure the hat is off.
	/// </summary>
	IEnumerator WelkUniform()
	{
		AddPoofEffect();
		
		DisguiseMode = true;
		
		// DisguiseMode was just set true, so ActivateDisguiseTimer always stops any earlier timer
		// before starting a new one.
		ActivateDisguiseTimer();
		
		CritterEscape.AlarmDuration = 0;
		
		yield return new WaitForSeconds(7.5f);
		
		DisguiseMode = false;
		
		HatOff();
	}
	
	/// <summary>
	/// The hat only shows on the normal critter model. While it is on, the helmet is hidden so the
	/// two do not overlap.
	/// </summary>
	void HatOn()
	{
		if(!HulkMode && !MightyMuckActive){
			WelkHat.enabled = true;
			if(Helmet != null) DisableRenderers(HelmetRenderers);
		}
	}
	
	void HatOff()
	{
		// Hides the hat in every case, but brings the helmet back only in normal form and only if
		// a Helmet exists.
		WelkHat.enabled = false;
		if(!HulkMode && !MightyMuckActive && Helmet != null) {
			EnableRenderers(HelmetRenderers);
		}
	}
	
	void ActivateDisguiseTimer()
	{
		if(DisguiseMode)
		{
			StopCoroutine("DisguiseTimer");
		}
		
		StartCoroutine("DisguiseTimer");
	}
	
	/// <summary>
	/// Blinking Effect
	/// </summary>
	IEnumerator DisguiseTimer()
	{
		HatOn();

		if(GhostTime > 1.5f) {
			yield return new WaitForSeconds(5.5f);
		}
			
		yield return new WaitForSeconds(0.1f);
		
		HatOff();
		
		yield return new WaitForSeconds(0.1f);
		
		HatOn();
		
		yield return new WaitForSeconds(0.1f);
		
		HatOff();
		
		yield return new WaitForSeconds(0.1f);
		
		HatOn();
		
		yield return new WaitForSeconds(0.1f);
		
		HatOff();
		
		yield return new WaitForSeconds(0.1f);
		
		HatOn();
		
		yield return new WaitForSeconds(0.1f);
		
		HatOff();
		
		yield return new WaitForSeconds(0.1f);
		
		HatOn();
		
		yield return new WaitForSeconds(0.1f);
		
		HatOff();
		
		yield return new WaitForSeconds(0.1f);
		
		HatOn();
		
		yield return new WaitForSeconds(0.1f);
		
		HatOff();
		
		yield return new WaitForSeconds(0.05f);
		
		HatOn();
		
		yield return new WaitForSeconds(0.05f);
		
		HatOff();
		
		yield return new WaitForSeconds(0.05f);
		
		HatOn();
		
		yield return new WaitForSeconds(0.05f);
		
		HatOff();
		
		yield return new WaitForSeconds(0.05f);
		
		HatOn();
		
		yield return new WaitForSeconds(0.05f);
		
		HatOff();
		
		yield return new WaitForSeconds(0.05f);
		
		HatOn();
		
		yield return new WaitForSeconds(0.05f);
		
		HatOff();
	}

	// --Ghost Power--
	public void ActivateGhost()
	{
		// Ignored while infinite ghost is active. A repeat pickup stops both ghost coroutines and
		// starts over.
		if(!InfiniGhostActive) {
			if(StealthMode) {
				StopCoroutine("Ghost");
				StopCoroutine("GhostTimer");
			}
			
			StartCoroutine("Ghost");
		}
	}
	
	/// <summary>
	/// Permanent stealth with no blink timer. Footprints are spawned only when the screen is at
	/// least 960 pixels wide.
	/// </summary>
	public void ActivateInfiniGhost()
	{
		if(StealthMode) {
			StopCoroutine("Ghost");
			StopCoroutine("GhostTimer");
		}

		InfiniGhostActive = true;
		
		AddPoofEffect();
		
		SetMaterialColor(GhostColor);
		
		// Spawn footprints on larger screens
		if(Screen.width >= 960 && StealthPrints == null) {
			StealthPrints = Instantiate(ResourceManager.GetPrefab("StealthFootprints"));
			StealthPrints.GetComponent<StealthFootprints>().Owner = this.gameObject;
		}
		
		StealthMode = true;
		
		CritterEscape.AlarmDuration = 0;
	}
	
	/// <summary>
	/// Stealth lasts 7 s in total. The footprints are removed after 5.5 s, and the mode clears 1.5
	/// s later, while GhostTimer handles the colour.
	/// </summary>
	IEnumerator Ghost()
	{
		AddPoofEffect();
		// StealthMode is not yet true on a first pickup, so no running timer is stopped. On a
		// repeat, ActivateGhost has already stopped it.
		ActivateGhostTimer();
		if(StealthPrints == null) {
			StealthPrints = Instantiate(ResourceManager.GetPrefab("StealthFootprints"));
			StealthPrints.GetComponent<StealthFootprints>().Owner = this.gameObject;
		}
		
		StealthMode = true;
		
		CritterEscape.AlarmDuration = 0;
		
		yield return new WaitForSeconds(5.5f);
		
		if(StealthPrints != null) {
			Destroy(StealthPrints);
		}
		
		yield return new WaitForSeconds(1.5f);
		
		StealthMode = false;
	}
	
	void ActivateGhostTimer()
	{
		if(StealthMode)
		{
			StopCoroutine("GhostTimer");
		}
		
		StartCoroutine("GhostTimer");
	}
	
	/// <summary>
	/// Blinking Effect
	/// </summary>
	IEnumerator GhostTimer()
	{
		SetMaterialColor(GhostColor);
		
		if(GhostTime > 1.5f) {
			yield return new WaitForSeconds(GhostTime - 1.5f);
		}
			
		yield return new WaitForSeconds(0.1f);
		
		SetMaterialColor(BaseColor);
		
		yield return new WaitForSeconds(0.1f);
		
		SetMaterialColor(GhostColor);
		
		yield return new WaitForSeconds(0.1f);
		
		SetMaterialColor(BaseColor);
		
		yield return new WaitForSeconds(0.1f);
		
		SetMaterialColor(GhostColor);
		
		yield return new WaitForSeconds(0.1f);
		
		SetMaterialColor(BaseColor);
		
		yield return new WaitForSeconds(0.1f);
		
		SetMaterialColor(GhostColor);
		
		yield return new WaitForSeconds(0.1f);
		
		SetMaterialColor(BaseColor);
		
		yield return new WaitForSeconds(0.1f);
		
		SetMaterialColor(GhostColor);
		
		yield return new WaitForSeconds(0.1f);
		
		SetMaterialColor(BaseColor);
		
		yield return new WaitForSeconds(0.1f);
		
		SetMaterialColor(GhostColor);
		
		yield return new WaitForSeconds(0.1f);
		
		SetMaterialColor(BaseColor);
		
		yield return new WaitForSeconds(0.05f);
		
		SetMaterialColor(GhostColor);
		
		yield return new WaitForSeconds(0.05f);
		
		SetMaterialColor(BaseColor);
		
		yield return new WaitForSeconds(0.05f);
		
		SetMaterialColor(GhostColor);
		
		yield return new WaitForSeconds(0.05f);
		
		SetMaterialColor(BaseColor);
		
		yield return new WaitForSeconds(0.05f);
		
		SetMaterialColor(GhostColor);
		
		yield return new WaitForSeconds(0.05f);
		
		SetMaterialColor(BaseColor);
		
		yield return new WaitForSeconds(0.05f);
		
		SetMaterialColor(GhostColor);
		
		yield return new WaitForSeconds(0.05f);
		
		SetMaterialColor(BaseColor);
	}

	/// Battery Powered Crystals (Hulk Mode)
	public void ActivateCrystalPower()
	{
		// Major crystal: GhostTime 7 gives 5.5 s at full Hulk size plus the 1.5 s revert, 7 s in
		// all. It is blocked by infinite Hulk and MightyMuck.
		if (HasDied) return;
		
		if(!InfiniHulkActive && !MightyMuckActive) {
			if(HulkMode) {
				StopCoroutine("HulkTimer");
				
				StopCoroutine("HulkRevertRoutine");
			}

			AddPoofEffect();

		    GhostTime = 7f;
			
			HulkMode = true;
			
			StartCoroutine("HulkTimer");
		}
	}
	
	/// <summary>
	/// Minor crystal: GhostTime 2 gives 0.5 s plus the 1.5 s revert, 2 s in all. It has no poof
	/// effect, and only infinite Hulk blocks it.
	/// </summary>
	public void ActivateMinorCrystalPower()
	{
		if(HasDied) return;
		
		if(!InfiniHulkActive) {
			if(HulkMode) {
				StopCoroutine("HulkTimer");
				
				StopCoroutine("HulkRevertRoutine");
			}

		    GhostTime = 2f;
			
			HulkMode = true;
			
			StartCoroutine("HulkTimer");
		}
	}
	
	/// <summary>
	/// Permanent Hulk form: any running timer or revert is stopped and the Hulk model is shown with
	/// no timer.
	/// </summary>
	public void ActivateInfiniHulk()
	{
		if(HulkMode) {
			StopCoroutine("HulkTimer");
			
			StopCoroutine("HulkRevertRoutine");
		}
		
		InfiniHulkActive = true;
		
		AddPoofEffect();
		
		HulkMode = true;
		
		HulkOn();
	}

	/// <summary>
	/// Turns off any Hulk form and sets the infinite flags so timed Hulk and lightning pickups are
	/// ignored. It then shows only the MightyMuck model, swaps in its music loop and applies a
	/// boost of 17 speed and range 55.
	/// </summary>
	public void ActivateMightyMuck()
	{
		if(HulkMode) {
			StopCoroutine("HulkTimer");
			
			StopCoroutine("HulkRevertRoutine");
			
			HulkOff();
		}
		
		MightyMuckActive = true;
		
		InfiniHulkActive = true;

		InfiniLightningActive = true;
		
		DisableRenderers(CachedCritterRenderers);
		DisableRenderers(HelmetRenderers);
		DisableRenderers(CachedHulkRenderers);
		
		EnableRenderers(CachedMightyMuckRenderers);
		
		if(CritterEscape.ActiveTheme != null)
		{
			// The previous clip is saved in CritterEscape before the loop replaces it.
			CritterEscape.LastActiveThemeClip = CritterEscape.ActiveTheme.clip;
			CritterEscape.ActiveTheme.clip = ResourceManager.GetAudioClip("mightymuck_loop");
			// The new clip plays either way; the music setting only decides whether its volume is
			// 1 or 0.
			if(Player.MusicEnabled)
				CritterEscape.ActiveTheme.volume = 1;
			else
				CritterEscape.ActiveTheme.volume = 0;
			CritterEscape.ActiveTheme.Play();
		}
		
		AddPoofEffect();

		if(DashTrail == null)
		{
			DashTrail = CachedTransform.Find("Trailbone").gameObject.AddComponent<TrailRenderer>();
			DashTrail.startWidth = 4;
			DashTrail.endWidth = 0;
			DashTrail.time = 1;
			DashTrail.material = ResourceManager.GetMaterial("DashMat");
		}
		
		BonusSpeed = 17;
		AttackRange = 55;
	}
	
	void HulkOn()
	{
		// Does nothing after death or under MightyMuck, so the flicker in HulkRevertRoutine cannot
		// bring the Hulk back in those cases.
		if(!HasDied && !MightyMuckActive) {
			DisableRenderers(CachedCritterRenderers);
			DisableRenderers(HelmetRenderers);
			EnableRenderers(CachedHulkRenderers);
		}
	}
	
	/// <summary>
	/// Enabling HelmetRenderers would uncover the helmet even under a hat, so the hat state is
	/// applied again afterwards. Under MightyMuck only the Hulk model is hidden.
	/// </summary>
	void HulkOff()
	{
		DisableRenderers(CachedHulkRenderers);
		
		if(!MightyMuckActive)
		{
			EnableRenderers(CachedCritterRenderers);
			EnableRenderers(HelmetRenderers);
			if(DisguiseMode)
			{
				HatOn();
			} else {
				HatOff();
			}
		}
	}
	
	IEnumerator HulkTimer()
	{
		HulkOn();
		
		// Resets the size left at 0.7 by an earlier revert.
		HulkScale(1);

		if(GhostTime > 1.5f) {
			yield return new WaitForSeconds(GhostTime - 1.5f);
		}
			
		HulkRevert();
	}
	
	/// <summary>
	/// Restarts the shrink from 0.98 even if a revert was already running.
	/// </summary>
	public void HulkRevert()
	{
		StopCoroutine("HulkTimer");
		
		StopCoroutine("HulkRevertRoutine");
		
		StartCoroutine("HulkRevertRoutine");
	}
	
	/// <summary>
	/// Ends Hulk form at once, with no shrink or flicker. Deaths and the triforce animations use
	/// it.
	/// </summary>
	public void HulkStop()
	{
		StopCoroutine("HulkTimer");
		
		StopCoroutine("HulkRevertRoutine");
		
		HulkOff();
		
		HulkMode = false;
	}
	
	/// <summary>
	/// Shrinks the Hulk from 0.98 to 0.7 over eight 0.1 s steps, then flickers between Hulk and
	/// critter, ending in critter form. The waits add up to eleven 0.1 s and eight 0.05 s steps
	/// (1.5 s), which HulkTimer's GhostTime - 1.5 wait allows for.
	/// </summary>
	IEnumerator HulkRevertRoutine()
	{
		yield return new WaitForSeconds(0.1f);
		
		HulkScale(0.98f);
		
		yield return new WaitForSeconds(0.1f);
		
		HulkScale(0.95f);
		
		yield return new WaitForSeconds(0.1f);
		
		HulkScale(0.92f);
		
		yield return new WaitForSeconds(0.1f);
		
		HulkScale(0.9f);
		
		yield return new WaitForSeconds(0.1f);
		
		HulkScale(0.85f);
		
		yield return new WaitForSeconds(0.1f);
		
		HulkScale(0.8f);
		
		yield return new WaitForSeconds(0.1f);
		
		HulkScale(0.75f);
		
		yield return new WaitForSeconds(0.1f);
		
		HulkScale(0.7f);
		
		yield return new WaitForSeconds(0.1f);
		
		HulkOff();
		
		yield return new WaitForSeconds(0.1f);
		
		HulkOn();
		
		yield return new WaitForSeconds(0.1f);
		
		HulkOff();
		
		yield return new WaitForSeconds(0.05f);
		
		HulkOn();
		
		yield return new WaitForSeconds(0.05f);
		
		HulkOff();
		
		yield return new WaitForSeconds(0.05f);
		
		HulkOn();
		
		yield return new WaitForSeconds(0.05f);
		
		HulkOff();
		
		yield return new WaitForSeconds(0.05f);
		
		HulkOn();
		
		yield return new WaitForSeconds(0.05f);
		
		HulkOff();
		
		yield return new WaitForSeconds(0.05f);
		
		HulkOn();
		
		yield return new WaitForSeconds(0.05f);
		
		HulkOff();
		
		// HulkMode stays true through the flicker so HulkOn/HulkOff and SetAnimation still treat
		// the critter as Hulk until the end.
		HulkMode = false;
		
		if(DisguiseMode)
		{
			HatOn();
		} else {
			HatOff();
		}
	}
	
	void HulkScale(float scale)
	{
		CachedHulkModel.transform.localScale = new Vector3(scale, scale, scale);
	}

	/// <summary>
	/// An alpha other than 1 uses the alpha shader with "_MyColor", and alpha 1 uses the opaque one
	/// with "_Color". For example, GhostColor's 0.15 takes the first branch and the grey burn
	/// colour takes the second. Reading Renderer.material gives each renderer its own material
	/// instance.
	/// </summary>
	public void SetMaterialColor(Color theColor) {
		foreach(Renderer r in CachedCritterRenderers) {
			if(r != null) {
				if(theColor.a != 1)
				{
					r.material.shader = UnlitAlphaShader;
					r.material.SetColor("_MyColor", theColor);
				} else {
					r.material.shader = UnlitShader;
					r.material.SetColor("_Color", theColor);
				}
			}
		}

		foreach(Renderer h in HelmetRenderers) {
			if(h != null) {
				// A helmet is recoloured only if it already uses one of the two unlit shaders, so
				// costume helmets with other shaders keep their own look.
				if(h.material.shader == UnlitAlphaShader || h.material.shader == UnlitShader)
				{
					if(theColor.a != 1)
					{
						h.material.shader = UnlitAlphaShader;
						h.material.SetColor("_MyColor", theColor);
					} else {
						h.material.shader = UnlitShader;
						h.material.SetColor("_Color", theColor);
					}
				}
			}
		}

		foreach(Renderer r in CachedHulkRenderers) {
			if(r != null) {
				if(theColor.a != 1)
				{
					r.material.shader = UnlitAlphaShader;
					r.material.SetColor("_MyColor", theColor);
				} else {
					r.material.shader = UnlitShader;
					r.material.SetColor("_Color", theColor);
				}
			}
		}
	}
	
	/// <summary>
	/// Display hit effect on target
	/// </summary>
	public void HulkAttack(Transform target)
	{
		
		// The effect appears above the target at the height of its collider's bounds, so the
		// target must have a Collider. It is parented to the target so it moves with it.
		GameObject hitEffect = Instantiate(pHulkHit, target.position + (Vector3.up * target.GetComponent<Collider>().bounds.size.y), Quaternion.identity);
		
		hitEffect.transform.parent = target.transform;
	}
	
	/// <summary>
	/// Freezes the critter in place for 0.3 s while the attack clip plays, then returns it to idle.
	/// </summary>
	IEnumerator DoHulkAttack()
	{
		Stunned = true;
		
		SetDestination(CachedTransform.position);
		
		SetAnimation(AnimationStates.ATTACK);
		
		yield return new WaitForSeconds(0.3f);
		
		SetAnimation(AnimationStates.IDLE);
		
		Stunned = false;
	}
	
	/// <summary>
	/// Animates each model whose mode flag is set, so the Hulk or MightyMuck model keeps moving
	/// while the critter model also gets a clip. Those two models only respond to IDLE and RUN.
	/// Their run speed ignores SpeedMod: for example, Speed 10, BonusSpeed 13 and RunSpeed 20 give
	/// 1.15.
	/// </summary>
	public void SetAnimation(AnimationStates anim)
	{
		if (IsFrozen) return;

		if (MightyMuckActive)
		{
			switch(anim)
			{
			case AnimationStates.IDLE:
			{
				CachedMightyMuckModel.GetComponent<Animation>().CrossFade("idle", 0.15F);
				break;
			}
			case AnimationStates.RUN: {
				CachedMightyMuckModel.GetComponent<Animation>()["run"].speed = (Speed + BonusSpeed) / RunSpeed;
				CachedMightyMuckModel.GetComponent<Animation>().Play("run");
				break;
			}
			}
		}
		
		if(HulkMode)
		{
			switch(anim)
			{
			case AnimationStates.IDLE:
			{
				CachedHulkModel.GetComponent<Animation>().CrossFade("combat_idle", 0.15F);
				break;
			}
			case AnimationStates.RUN: {
				CachedHulkModel.GetComponent<Animation>()["run"].speed = (Speed + BonusSpeed) / RunSpeed;
				CachedHulkModel.GetComponent<Animation>().Play("run");
				break;
			}
			}
		}

		// A grab clip blocks only the critter model. The Hulk and MightyMuck clips above still
		// update.
		if (IsGrabbing) return;
		
		switch(anim)
		{
		case AnimationStates.IDLE: {
			// Assailants is emptied during stealth or disguise in OnAITick, so the scared clips
			// only appear when the critter is visible to pursuers.
			if(!DisguiseMode && !GaseousMode && Assailants.Count > 0)
			{
				CachedCritterModel.GetComponent<Animation>().Play("scared_idle");
			} else {
				CachedCritterModel.GetComponent<Animation>().CrossFade("idle", 0.15F);
			}
			break;
		}
		case AnimationStates.RUN: {

			// For example, Speed 10, BonusSpeed 0, SpeedMod 0.5 and RunSpeed 10 give 0.5. That is
			// not above 0.5, so "walk" plays at speed 1.3.
			float animSpeed = (Speed + BonusSpeed) * SpeedMod / RunSpeed;

			// The extra 0.8 keeps the walk clip visibly moving at very slow drag speeds.
			CachedCritterModel.GetComponent<Animation>()["walk"].speed = animSpeed + 0.8f;
			CachedCritterModel.GetComponent<Animation>()["run"].speed = animSpeed;
			CachedCritterModel.GetComponent<Animation>()["scared_run"].speed = animSpeed;

			if(!DisguiseMode && !GaseousMode && Assailants.Count > 0)
			{
				CachedCritterModel.GetComponent<Animation>().Play("scared_run");
			} else if (Player.CurrentChapter == 6) {

				CachedCritterModel.GetComponent<Animation>()["frolick"].speed = animSpeed * 1.3f;
				if (WantsToGrab) {
					WantsToGrab = false;
					// Random.Range with integers excludes the upper bound, so this picks one of
					// grab_1, grab_2 and grab_3.
					CachedCritterModel.GetComponent<Animation>().CrossFade("grab_" + Random.Range(1,4), 0.1f);
					StartCoroutine("GrabTimer");			
				} else if (animSpeed > 0.5f) {
					CachedCritterModel.GetComponent<Animation>().CrossFade("frolick", 0.1F);
				} else {
					CachedCritterModel.GetComponent<Animation>().CrossFade("walk", 0.1F);
				}

			} else if (animSpeed > 0.5f) {
				CachedCritterModel.GetComponent<Animation>().CrossFade("run", 0.15F);
			} else {
				CachedCritterModel.GetComponent<Animation>().CrossFade("walk", 0.15F);
			}
			break;
		}
		case AnimationStates.DEATH: {
			// Only one death clip plays, checked in the order melted, burned, sliced.
			if(WasMelted)
			{
				CachedCritterModel.GetComponent<Animation>().Play("sink");
			} else if(WasBurned) {
				CachedCritterModel.GetComponent<Animation>().Play("burned");
			} else if(WasSliced) {
				CachedCritterModel.GetComponent<Animation>().Play("zapped");
			} else {
				CachedCritterModel.GetComponent<Animation>().Play("death");
			}
			break;
		}
		}
	}

	/// <summary>
	/// Ignored while a grab is already playing, so requests do not stack.
	/// </summary>
	public void SetWantsToGrab() {
		if (IsGrabbing) return;
		WantsToGrab = true;
	}

	IEnumerator GrabTimer() {
		IsGrabbing = true;
		yield return new WaitForSeconds(0.6f);
		IsGrabbing = false;
	}

	/// <summary>
	/// Spins a triforce temporarily above critter, zooms in on it, and disables motion
	/// </summary>
	public void DoTriforceAnim(Transform t) {
		IsFrozen = true;
		Speed = 0f;

		HulkStop();

		if (MightyMuckActive)
		{
			DisableRenderers(CachedMightyMuckRenderers);
			DisableRenderers(CachedHulkRenderers);
			EnableRenderers(CachedCritterRenderers);
			EnableRenderers(HelmetRenderers);
			WelkHat.enabled = false;
		}

		CachedCritterModel.GetComponent<Animation>().Play ("triforce");
		t.parent = TriforceBone;
		// These fixed offsets seat the triforce on TriforceBone for the "triforce" clip.
		t.localPosition = new Vector3(-0.88f, -0.97f, -0.16f);
		t.localEulerAngles = new Vector3(50.2f, 6.76f, 56.4f);

		FacePoint(Camera.main.transform.position);

		if (CritterEscape.CameraController != null)
			CritterEscape.CameraController.AnimateTriforceZoom();

		// Clearing the drawn path leaves OnAITick with no nodes, so the critter will not walk off
		// after the animation.
		if(Player.ControlScheme == CritterEscape.ControlSchemes.PathDrawing) {
			CritterEscape.ActiveLineDrawer.Path.Clear();
			CritterEscape.ActiveLineDrawer.CamTarget.GetComponent<Renderer>().enabled = false;
			CritterEscape.ActiveLineDrawer.UpdateCritterPath();
		}
	}
	/// <summary>
	/// Same as DoTriforceAnim but without the camera zoom.
	/// </summary>
	public void DoBonusTriforceAnim(Transform t) {
		IsFrozen = true;
		Speed = 0f;
		
		HulkStop();
		
		if (MightyMuckActive)
		{
			DisableRenderers(CachedMightyMuckRenderers);
			DisableRenderers(CachedHulkRenderers);
			EnableRenderers(CachedCritterRenderers);
			EnableRenderers(HelmetRenderers);
			WelkHat.enabled = false;
		}
		
		CachedCritterModel.GetComponent<Animation>().Play ("triforce");
		t.parent = TriforceBone;
		t.localPosition = new Vector3(-0.88f, -0.97f, -0.16f);
		t.localEulerAngles = new Vector3(50.2f, 6.76f, 56.4f);
		
		FacePoint(Camera.main.transform.position);
		
		
		if(Player.ControlScheme == CritterEscape.ControlSchemes.PathDrawing) { 
			CritterEscape.ActiveLineDrawer.Path.Clear();
			CritterEscape.ActiveLineDrawer.CamTarget.GetComponent<Renderer>().enabled = false;
			CritterEscape.ActiveLineDrawer.UpdateCritterPath();
		}
	}
	public void DoTriforceAnimTemp(Transform t) {
		// Starting by name is how the transform is passed as the coroutine's single argument.
		StartCoroutine ("ActivateDoTriforceAnimTemp", t);
	}
	
	// Spins a triforce above the critter for a few seconds, zooms in on it, then restores the previous form
	IEnumerator ActivateDoTriforceAnimTemp(Transform t) {
		// Saved so the speed is restored after 3 s, including any costume speed bonus.
		float savedSpeed = Speed;
		IsFrozen = true;
		Speed = 0f;
		HulkStop();
		
		if (MightyMuckActive)
		{
			DisableRenderers(CachedMightyMuckRenderers);
			DisableRenderers(CachedHulkRenderers);
			EnableRenderers(CachedCritterRenderers);
			EnableRenderers(HelmetRenderers);
			WelkHat.enabled = false;
		}
		
		CachedCritterModel.GetComponent<Animation>().Play ("triforce");
		t.parent = TriforceBone;
		t.localPosition = new Vector3(-0.88f, -0.97f, -0.16f);
		t.localEulerAngles = new Vector3(50.2f, 6.76f, 56.4f);

		FacePoint(Camera.main.transform.position);

		if (CritterEscape.CameraController != null)
			CritterEscape.CameraController.AnimateZoomToCritter(3f);

		if(Player.ControlScheme == CritterEscape.ControlSchemes.PathDrawing) {
			CritterEscape.ActiveLineDrawer.Path.Clear();
			CritterEscape.ActiveLineDrawer.CamTarget.GetComponent<Renderer>().enabled = false;
			CritterEscape.ActiveLineDrawer.UpdateCritterPath();
		}
		
		yield return new WaitForSeconds (3f);
		
		// Destroys the triforce's GameObject, which was parented to TriforceBone above.
		Destroy (t.gameObject);
		IsFrozen = false;
		Speed = savedSpeed;
		
		// MightyMuck or infinite Hulk form is restored here. A timed Hulk ended by HulkStop is
		// not.
		if (MightyMuckActive)
		{
			DisableRenderers(CachedCritterRenderers);
			DisableRenderers(HelmetRenderers);
			DisableRenderers(CachedHulkRenderers);		
			EnableRenderers(CachedMightyMuckRenderers);
		}
		else if (InfiniHulkActive)
			ActivateInfiniHulk();
	}
	
	
	/// <summary>
	/// Placed 2 units toward the camera so the poof draws in front of the critter. It is parented
	/// so it moves with it.
	/// </summary>
	void AddPoofEffect()
	{
		GameObject poof = Instantiate(ResourceManager.GetPrefab("Poof"));

		Vector3 toCamera = (Camera.main.transform.position - CachedTransform.position).normalized;
		poof.transform.position = CachedTransform.position + toCamera * 2;
		
		poof.transform.parent = CachedTransform;
	}
	
	void AddTransformEffect()
	{
		GameObject poof = Instantiate(ResourceManager.GetPrefab("Poof"));
		poof.transform.position = CachedTransform.position;
		poof.transform.parent = CachedTransform;
	}
	
	#endregion
	
	#region Footsteps
	
	/// <summary>
	/// Footsteps sound
	/// </summary>
	IEnumerator FootstepsRoutine()
	{
		while(!HasDied && !MightyMuckActive)
		{
			float footstepTimeMod = 1f;
			
			if((Speed + BonusSpeed) * SpeedMod > 0.7f)
			{
				footstepTimeMod = RunSpeed / (Speed + BonusSpeed);
				
				// Footsteps
				if(!IsIdle && !StealthMode && CritterEscape.GameplayActive && Player.ActiveCostume != 9)
				{
					if(HulkMode)
					{
						isHulkStep1 = !isHulkStep1;
						
						if(isHulkStep1)
						{
							CritterEscape.PlaySound(sHulkStep1, 1);
						} else {
							CritterEscape.PlaySound(sHulkStep2, 1);
						}
						
						yield return new WaitForSeconds(0.2f * footstepTimeMod);
					} else {
						CritterEscape.PlaySound(GetRandomFootStep(), CachedTransform.position, 0.45F);
					}
				}
				
				yield return new WaitForSeconds(0.3f * footstepTimeMod);
				
			} else {
				
				// Waits one frame so the loop cannot spin forever inside a single frame while the
				// critter is still.
				yield return null;
				
			}
		}
	}
	
	AudioClip GetRandomFootStep()
	{
		// The integer Random.Range gives 1 to 5 with equal chance, and the default case covers 5.
		switch(Random.Range(1, 6))
		{
		case 1: {
			return sFootstep1;
		}
		case 2: {
			return sFootstep2;
		}
		case 3: {
			return sFootstep3;
		}
		case 4: {
			return sFootstep4;
		}
		default: {
			return sFootstep5;
		}
		}
	}
	
	#endregion

	#region Dpad Controls

    private bool dPadActive;
    private Vector3 dPadPosition;

	/// <summary>
	/// Runs every frame. It tilts the critter to the ground in chapter 6, keeps the level timer at
	/// zero until the first move, and in DPad mode turns drag or key input into a destination and
	/// animation.
	/// </summary>
	public override void OnEnterFrame ()
	{
		base.OnEnterFrame ();

		if (Player.CurrentChapter == 6) {
			// The raycast only hits the collision and static-object layers.
			int mask = 1 << REGame.CollisionLayer;
            mask |= 1 << REGame.StaticObjectsLayer;

            RaycastHit hit;
            if (Physics.Raycast(CachedTransform.position, -CachedTransform.up, out hit, 10f, mask)) {
		        // Aligns the critter's up with the ground normal while keeping its current heading
		        // about the vertical axis.
		        Quaternion groundTilt = Quaternion.FromToRotation(Vector3.up, hit.normal);
		        CachedTransform.rotation = groundTilt 
		                                 * Quaternion.AngleAxis(CachedTransform.rotation.eulerAngles.y, Vector3.up);
			}
		}

		if (!hasMoved) {
			// Until the critter first moves, the level clock keeps starting over, so time spent
			// before moving is not counted.
			CritterEscape.TimeLevelStarted = Time.time;
			CritterEscape.TimeLevelPaused = 0;
		}

        if (CritterEscape.GameplayActive && Player.ControlScheme == CritterEscape.ControlSchemes.DPad && !Encumbered()) {
            // The press position becomes the drag anchor, and every later frame measures the
            // offset from it until release.
            if (Input.GetMouseButtonDown(0) && !dPadActive) {
                dPadActive = true;
                dPadPosition = Input.mousePosition;
            }
            if (Input.GetMouseButtonUp(0) && dPadActive) {
                dPadActive = false;
            }

            if (dPadActive) {

				hasMoved = true;
				PathingEnabled = false;
                Vector3 mousePos = Input.mousePosition - dPadPosition;
                // Screen up is mapped to world +Z and the height is dropped, so the drag gives a
                // direction along the ground.
                mousePos.z = mousePos.y;
                mousePos.y = 0;
                // The squared pixel offset times 0.00013333 gives full speed at about 86.6 pixels
                // (7500 × 0.00013333 ≈ 1). Offsets under about 19.4 pixels stay at or below 0.05
                // and count as standing still.
                SpeedMod = Mathf.Clamp01(mousePos.sqrMagnitude * 0.00013333f);
                if (SpeedMod <= 0.05f) {
                    SpeedMod = 0;
                    SetDestination(CachedTransform.position);
	                SetAnimation(CEPlayer.AnimationStates.IDLE);
                } else {
                    // The pixel offset is used directly as a world offset. AdvanceTowardPoint
                    // normalises it, so only its direction affects movement.
                    SetDestination(CachedTransform.position + mousePos);
	                SetAnimation(CEPlayer.AnimationStates.RUN);
                }
            } else if(Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.D) ||
                      Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow))
            {
				// Keys always give full speed, regardless of how many are held.
				SpeedMod = 1;

				hasMoved = true;
				PathingEnabled = false;
                Vector3 keyDirection = new Vector3();
                // With else-if, W wins over S and A wins over D. The arrow keys add to the same
                // vector, so W plus Up gives z = 2, which normalising reduces to the same
                // direction.
                if(Input.GetKey(KeyCode.W))
                {
                    keyDirection.z++;
                } else if(Input.GetKey(KeyCode.S))
                {
                    keyDirection.z--;
                }
                
                if(Input.GetKey(KeyCode.A))
                {
                    keyDirection.x--;
                } else if(Input.GetKey(KeyCode.D))
                {
                    keyDirection.x++;
                }
                
                if(Input.GetKey(KeyCode.UpArrow))
                {
                    keyDirection.z++;
                } else if(Input.GetKey(KeyCode.DownArrow))
                {
                    keyDirection.z--;
                }
                
                if(Input.GetKey(KeyCode.LeftArrow))
                {
                    keyDirection.x--;
                } else if(Input.GetKey(KeyCode.RightArrow))
                {
                    keyDirection.x++;
                }
                
                SetDestination(CachedTransform.position + keyDirection * 100);
	            SetAnimation(CEPlayer.AnimationStates.RUN);
            } else {
				// With no drag and no keys, the critter is pinned where it stands.
				SpeedMod = 0;
				
                SetDestination(CachedTransform.position);

                SetAnimation(CEPlayer.AnimationStates.IDLE);
            }
        }
	}

	/// <summary>
	/// Moves horizontally toward the point at (Speed + BonusSpeed) × SpeedMod per second.
	/// Normalising a zero offset gives a zero vector, so standing on the point moves nothing.
	/// </summary>
	public override void AdvanceTowardPoint(Vector3 thePosition)
	{
		Vector3 moveDirection = (thePosition - CachedTransform.position);
		moveDirection.y = 0;
		moveDirection.Normalize();
		
		if (RotatesTowardDestination) {
			TurnTowardPoint(thePosition);
		}
		
		// No movement happens without CC.
		if(CC)
		{

			// Path drawing and chapter 6 use a plain move without the distance tally or the
			// sliding push.
			if (Player.ControlScheme == CritterEscape.ControlSchemes.PathDrawing || Player.CurrentChapter == 6)
			{
				CC.Move(moveDirection * (Speed + BonusSpeed) * SpeedMod * Time.deltaTime);
			} 
			else
			{ 

				// Grid Control changes (snap movement)
				var oldPos = CachedTransform.position;

				// The requested step is added to both distance totals even when a wall shortens
				// the actual move.
				float stepLength = (Speed + BonusSpeed) * SpeedMod * Time.deltaTime;
				CC.Move(moveDirection * stepLength);

				Player.Data.TotalDistanceTraveled += stepLength;
				DistanceTraveled += stepLength;

				float movedSqr;
				var moved = CachedTransform.position - oldPos;
				movedSqr = Mathf.Abs(moved.sqrMagnitude);
				// Ratio of squared distance actually moved to squared distance requested; 1.0
				// means the move was unobstructed. Example: asked 2 units, moved 1 gives 1/4 =
				// 0.25, so below 0.9 a second push of 0.7 * 2 * 0.75 = 1.05 units is made along
				// the direction actually taken. If stepLength is zero this divides by zero and the
				// comparison with 0.9 is false, so no second move happens.
				float movedRatio = movedSqr / (stepLength * stepLength);
				if (movedRatio < 0.9f)
				{
					// If the critter did not move at all, this direction is zero, so the extra
					// push does nothing.
					Vector3 dir = (CachedTransform.position - oldPos).normalized;
					CC.Move(dir * 0.7f * stepLength * (1f - movedRatio));
				}	
			}
		}
	}
	#endregion

    // Costume control

    /// <summary>
    /// Activates/deactivates costumes from controlled character, applying certain logic for unique ones
    /// </summary>
    public void ActivateCostume(int id) {
        // The first call, from OnInitialized, has only the static view modifier to undo, which
        // costume 9 may have left from the last level; every later call reverts the current
        // costume before applying the new one.
        if(!FirstHatLoad)
            DeactivateCostume(Player.ActiveCostume);
        else
            CritterEscape.EnemyViewMod = 1f;

        // Cleared after the first call so every later call reverts the current costume first.
        FirstHatLoad = false;

        // Stored before the lookup so the next call knows which costume to revert.
        Player.ActiveCostume = id;

        // CritterEscape.Costumes is indexed directly by the costume id.
        CostumeMetadata costume = CritterEscape.Costumes[id];

        // Theme overrides
        if(costume.BonusType == (int)CostumeBonusTypes.Music){
            // Id 0 returns to the base theme. Any other music costume loads "costume_theme_" plus
            // its id.
            if(id == 0) {
                CritterEscape.SetThemeToBase();
            } else {
                CritterEscape.SetTheme(ResourceManager.GetAudioClip("costume_theme_" + id));
            }
        }

        // Unique hat logic
        switch(id){
            // Costume 0 also resets the theme even when it is not a music costume, and in chapter
            // 6 it keeps the helmet hidden.
            case 0: {
                CritterEscape.SetThemeToBase();
				if(Player.CurrentChapter == 6) DisableRenderers(HelmetRenderers);
                break;
            }
            case 5: {
                if(PrimaryCritterRenderer != null) PrimaryCritterRenderer.material = Resources.Load("Costumes/Materials/active_5_critter") as Material;
                break;
            }
            case 9: {
                // Costume 9 sets the enemy view modifier to 0.8 and, in FootstepsRoutine, silences
                // footsteps. DeactivateCostume puts the modifier back to 1.
                CritterEscape.EnemyViewMod = 0.8f;
                if(PrimaryCritterRenderer != null) PrimaryCritterRenderer.material = Resources.Load("Costumes/Materials/active_9") as Material;
                break;
            }
            case 12: {
                // This +4 is undone by DeactivateCostume's -4, so the two must stay paired.
                Speed += 4f;
                break;
            }
        }

        // Common Hat Logic

        // Just try to find a costume prefab (from /Critter_Escape/Assets/Resources/Costumes/Prefabs)
        if(Helmet != null) {
        // If no prefab exists for the id, the current helmet stays as it is.
        Object helmetPrefab = Resources.Load("Costumes/Prefabs/active_" + id);
        GameObject helmetInstance = helmetPrefab != null ? (GameObject)Instantiate(helmetPrefab) : null;
                if(helmetInstance != null) {
                helmetInstance.transform.position = Helmet.transform.position;
                helmetInstance.transform.rotation = Helmet.transform.rotation;
                helmetInstance.transform.parent = Helmet.transform.parent;
                // The new helmet takes the old one's place, parent and name.
                helmetInstance.name = Helmet.name;
                    Destroy(Helmet.gameObject);
                    Helmet = helmetInstance;
                WingedHatParticleScript hatParticles = Helmet.GetComponent<WingedHatParticleScript>();
                if(hatParticles != null) hatParticles.Owner = CachedTransform;
    
                // The array is refreshed so later hide, show and recolour calls reach the new
                // helmet.
                HelmetRenderers = Helmet.GetComponentsInChildren<Renderer>(true);
                
                if (StealthMode) {
                    // A new helmet takes the ghost tint if stealth is active. SetMaterialColor
                    // changes it only if the helmet uses one of the two unlit shaders.
                    SetMaterialColor(GhostColor);
                }
                if(HulkMode || MightyMuckActive || DisguiseMode) {
                    // The new helmet starts hidden if a form or hat currently covers it.
                    DisableRenderers(HelmetRenderers);
                    }
                }
            }
    }

    /// <summary>
    /// Reverts the changes a costume applied
    /// </summary>
    private void DeactivateCostume(int id) {
        // Undoes only the theme and the cases 5, 9 and 12. Other costumes change nothing here
        // apart from the helmet, which the next ActivateCostume replaces.
        Debug.Log("Deactivating Hat: " + id);

        CostumeMetadata costume = CritterEscape.Costumes[id];

        // Theme overrides
        if(costume.BonusType == (int)CostumeBonusTypes.Music){
            // Any music costume returns the theme to base.
            CritterEscape.SetThemeToBase();
        }

        // Unique hat logic
        switch(id){
            case 5: {
                // Costumes 5 and 9 hand the primary renderer back its base material.
                if(PrimaryCritterRenderer != null) PrimaryCritterRenderer.material = BaseCritterMaterial;
                break;
            }
            case 9: {
                CritterEscape.EnemyViewMod = 1f;
                if(PrimaryCritterRenderer != null) PrimaryCritterRenderer.material = BaseCritterMaterial;
                break;
            }
            case 12: {
                Speed -= 4f;
                break;
            }
        }
    }
}
