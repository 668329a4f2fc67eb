/*
 * Drives one guard enemy that roams a waypoint path and, on each AI tick, reacts to the player's
 * special modes, picks or keeps a "Team1" target, and then chases, attacks, salutes or gives up.
 * OnInitialized sets movement and faction, starts the AI and two coroutines. OnAITick is the
 * decision hub: it calls PerformAttack, PerformSalute and DropTarget, which share Target,
 * LastTarget and AlertReady. Every death path sets HasDied and schedules destruction, which also
 * ends the footstep loop. Flavor and deaggro voice clips share one cooldown flag that
 * FlavorClipDelay toggles.
 */
using UnityEngine;
using System.Collections;
using System;

public class NPC_WelkGuard : CEEnemy
{
	[HideInInspector]
	public CECharacter Target;
	[HideInInspector]
	public CECharacter LastTarget;
	//AudioClips
	public AudioClip sSink, sBurned, sSalute, sGassed, sFootstep1, sFootstep2, sFootstep3, sFootstep4, sFlavor1, sFlavor2, sFlavor3, sFlavor4, sFlavor5, sFlavor6, sFlavor7, sDeaggro1, sDeaggro2, sDeaggro3;
	public MeshRenderer Shadow;
	/// <summary>
	/// True while the alert sound may play; cleared once it plays and restored by DropTarget, so
	/// each chase plays it at most once.
	/// </summary>
	private bool AlertReady = true;
	/// <summary>
	/// ResetTargetTimer counts AI ticks spent holding a target; IdleCounter counts consecutive idle
	/// ticks while roaming.
	/// </summary>
	private int ResetTargetTimer = 0, IdleCounter = 0;
	/// <summary>
	/// Makes EnemiesGassed count this guard only once, however often it is gassed.
	/// </summary>
	private bool hasBeenGassed = false;
	private CECharacter me;
	/// <summary>
	/// Counts sightings of a player in costume 9 while no alarm is active; it is reset only when
	/// the guard acts on a sighting.
	/// </summary>
	private int Suspecting = 0;
	/// <summary>
	/// Shared cooldown flag for flavor and deaggro clips.
	/// </summary>
	private bool CanPlayFlavorClip = true;

	// Use this for initialization
	public override void OnInitialized()
	{
		base.OnInitialized();

		ObeysAnimationStates = true;
		PathSeeker.removeFirst = true;
		WalkSpeed = 4.5f;
		SetFaction("Team2");


		ActivateAI(0.25f);
		RoamToCurrentWaypoint();

		GetComponent<Animation>().Play("combat_idle");
		me = GetComponent<CECharacter>();
		AlertReady = true;

		ResetTargetTimer = 0;

		CritterEscape.TotalEnemies++;

		StartCoroutine(FootstepsRoutine());
		// Starting the cooldown here keeps the guard silent for its first 3 to 7 seconds.
		StartCoroutine(FlavorClipDelay());

	}

	// This is called when the enemy has reached any waypoint on its roaming path
	public override void OnWaypointReached()
	{
		base.OnWaypointReached();

	}

	// This is called when the enemy has reached its current destination
	public override void OnDestinationReached()
	{
		base.OnDestinationReached();

		// Only roam on when not chasing; while a target is held, destinations come from the chase.
		if(Target == null)
			RoamToNextWaypoint();
	}

	// This is called by the enemy's AI system every so often and can be used for a number of things
	public override void OnAITick()
	{
		base.OnAITick();

		if(CritterEscape.GameplayActive && !HasDied)
		{
			float distance;
			//Check for Bossman
			distance = (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude;
			if(Player.Object.HulkMode || Player.Object.MightyMuckActive)
			{
				if(distance <= Player.Object.AttackRange && !HasDied)
				{
					CurrentAnimationState = AnimationStates.ACTION;
					CritterEscape.PlaySound(sDeath, 1f);
					CritterEscape.EnemiesDefeated++;
					Player.Object.HulkAttack(CachedTransform);
							
					// The return skips the rest of the tick for the knocked-out guard, which is
					// destroyed after 2 seconds.
					HasDied = true;
					GetComponent<Animation>().Play("knockdown");
					Destroy(gameObject, 2f);
					return;
				}
			}

			//If gassed, get dazed
			if(Player.Object.GaseousMode && distance <= 30 && !Stunned)
			{
				Stun(3f);

				CritterEscape.PlaySound(sGassed);

				GetComponent<Animation>().Play("dazed");
				if(!hasBeenGassed)
				{
					hasBeenGassed = true;
					CritterEscape.EnemiesGassed++;
				}
				return;
			}

			//Determine whether AI should return to roaming mode
			if(Target != null && ResetTargetTimer < 5)
			{
				ResetTargetTimer++;

				if(!Player.Object.StealthMode)
				{
					distance = (CachedTransform.position - Target.CachedTransform.position).sqrMagnitude;
					//Critter far enough away?
					if(distance < (ViewDistance * ViewDistance * 1.4f * CritterEscape.EnemyViewMod) || CritterEscape.AlarmDuration > 0)
					{
						//Salute if player in disguise
						if(Player.Object.DisguiseMode)
						{
							PerformSalute(Target);
							Speed = WalkSpeed;
						}
						else
						{
							//Stop chasing and attack if close
							if(distance <= 20f)
							{
								if(!Target.HasDied)
								{
									// A player in hulk mode is never attacked, only followed.
									if(!(Target.gameObject == Player.Object.gameObject && Player.Object.HulkMode))
										PerformAttack(Target);
								}
								else
								
									DropTarget();
							}
							else
							{
								//Chase Target
								SetDestination(Target.CachedTransform.position);
								Speed = RunSpeed;
							}
						}
					}
					//If not close enough
					else if(ResetTargetTimer >= 3)
					{
						//Do double-take
						ActionDelay(1.5f);
						GetComponent<Animation>().Play("confused");
						DropTarget();
						PlayDeaggroClip();
					}
				}
				else
				{
					//Player has stealth mode active, so do double-take
					GameObject anim = Instantiate (pConfused, CachedTransform.position + Vector3.up * CC.center.y * 2, Quaternion.identity);
					anim.transform.parent = CachedTransform;
					ActionDelay(1.5f);
					GetComponent<Animation>().Play("confused");
					DropTarget();
					PlayDeaggroClip();
				}
			}
			else
			{
				// Resetting here gives the next target a fresh 5-tick window.
				ResetTargetTimer = 0;
				float range = ViewDistance;

				//Increase range if alarm is triggered
				if(CritterEscape.AlarmDuration > 0)
					range += 1000f;

				//Decrease range if player has stealth on
				if(Player.Object.StealthMode)
					range = 0;

				//Search for the nearest unit
				REUnit Unit = GetNearestUnit("Team1", range);
				CECharacter found = null;
				if(Unit != null)
					found = Unit.gameObject.GetComponent<CECharacter>();

				bool unitFound = false;
				if(found != null)
				{
					//Found target, so determine if in line of sight
					if(ObjectInFieldOfView(found.CachedTransform) || CritterEscape.AlarmDuration > 0)
					{
						unitFound = true;
					}
					//If player, check detection radius
					else if(found.gameObject == Player.Object.gameObject)
					{
						// A hulking player outside the field of view is still spotted within
						// ViewDistance when no wall blocks.
						if(Player.Object.HulkMode && !BlockedByWall(found.CachedTransform))
						{
							distance =  (CachedTransform.position - found.CachedTransform.position).sqrMagnitude;
							if (distance < (ViewDistance * ViewDistance))
								unitFound = true;
						}
					}


					if(unitFound)
					{
						//If player, and alarm is not active, and guard hasn't been too curious about a costumed player
						if(CritterEscape.AlarmDuration <= 0 && found.gameObject == Player.Object.gameObject && Player.ActiveCostume == 9 && Suspecting < 3)
						{
							//First time noticed costume, do double-take
							if(Suspecting == 0)
							{
								ActionDelay(0.5f);
								GetComponent<Animation>().Play("confused");
								PlayDeaggroClip();
								GameObject anim = Instantiate (pAlerted, CachedTransform.position + Vector3.up * CC.center.y * 2, Quaternion.identity);
								anim.transform.parent = CachedTransform;
							}
							Suspecting++;
						}
						else
						{
							Suspecting = 0;

							//Override Cloak mode with start-up alert
							if(found != LastTarget && !found.HasDied)
							{
								if(LastTarget != null && LastTarget.Assailants.Contains(me))
									LastTarget.Assailants.Remove(me);

								if(!Player.Object.DisguiseMode)
								{
									if(CritterEscape.AlarmDuration <= 0 && AlertReady)
									{

										CritterEscape.PlaySound(sAlerted);
										AlertReady = false;
									}

									GameObject anim = Instantiate (pAlerted, CachedTransform.position + Vector3.up * CC.center.y * 2, Quaternion.identity);
									anim.transform.parent = CachedTransform;
								}

							}

							// Counts the player being seen at most once per guard, and not while
							// disguised.
							if(found.gameObject == Player.Object.gameObject && !HasSeenPlayer && !Player.Object.DisguiseMode)
							{
								HasSeenPlayer = true;
								CritterEscape.TimesSeenByEnemies++;
							}
							Target = found;
							if(!Target.Assailants.Contains(me))
								Target.Assailants.Add(me);
							LastTarget = Target;

							AlwaysPathfind = false;
						}
					}
					else if(Target != null)
					{
						unitFound = true;
					}
				}

				if(unitFound == false)
				{

					if(IsIdle)
					{
						// After six idle ticks in a row, DestinationInLineOfSight is set.
						IdleCounter++;
						if(IdleCounter > 5)
							DestinationInLineOfSight = true;
					}
					else
						IdleCounter = 0;

					// Integer Range excludes 80, so 1 to 79: a 1-in-79 chance per tick of a flavor
					// line.
					int rand = UnityEngine.Random.Range(1, 80);

					if(rand == 50)
						PlayFlavorClip();
					//Update walk
					AlwaysPathfind = true;
					Speed = WalkSpeed;
					if(!AtDestination)
						RoamToCurrentWaypoint();
					else
						RoamToNextWaypoint();
				}
			}
		}
	}



	public void DropTarget()
	{
		// This local shadows the field and looks up the same component.
		CECharacter me = GetComponent<CECharacter>();
		if (Target != null && Target.Assailants.Contains(me))
			Target.Assailants.Remove(me);
		// Clearing both makes the next sighting count as a new target, so the alert can play
		// again.
		Target = null;
		LastTarget = null; 
		AlertReady = true;
	}

	public void PerformAttack(CECharacter target)
	{
		if(!target.HasDied)
			StartCoroutine(AttackRoutine(target));
	}

	private IEnumerator AttackRoutine(CECharacter target)
	{
		// Stun and death are checked only when the routine starts; the catch or kill is immediate,
		// and the hit effect appears 0.3 seconds later.
		if(!Stunned && !HasDied)
		{
			ActionDelay(3f);
			GetComponent<Animation>().Play("melee_attack1");
			
			if(target != null)
			{
				if(target.gameObject == Player.Object.gameObject)
					Player.Object.SetCaught(this.CachedTransform);
				else
					target.Die();
			}
			yield return new WaitForSeconds(0.3f);
			GameObject anim = Instantiate (pAttack, target.CachedTransform.position + Vector3.up * target.CC.center.y, Quaternion.identity);
			anim.transform.parent = target.CachedTransform;
		}
	}

	public void PerformSalute(CECharacter target)
	{
		if(!HasDied && !target.HasDied && !Encumbered())
			StartCoroutine(SaluteRoutine(target));
	}

	private IEnumerator SaluteRoutine(CECharacter target)
	{
		// Timeline: turn, wait 0.2 s, salute, wait 1.7 s, drop the target, all inside the 2.5 s
		// action delay.
		ActionDelay(2.5f);
		FacePoint(target.CachedTransform.position);
		yield return new WaitForSeconds(0.2f);

		GetComponent<Animation>().Play("salute");
		CritterEscape.PlaySound(sSalute);
		yield return new WaitForSeconds(1.7f);

		DropTarget();
	}

	// This is called when a stat is modified on the enemy
	public override void OnStatModified(string theStat, float byAmount)
	{
		base.OnStatModified(theStat, byAmount);
	}

	// This is called when the enemy is destroyed
	public override void OnDestroyed()
	{
		base.OnDestroyed();
	}

	public override void OnEnterFrame()
	{
		base.OnEnterFrame();
	}

	public override void Die()
	{
		// Unlike Burn and Melt, no defeat counters change here.
		Shadow.enabled = false;
		CurrentAnimationState = AnimationStates.ACTION;
		HasDied = true;
		GetComponent<Animation>().Play("knockdown");
		Destroy(gameObject, 2f);
	}
	
	public override void Burn()
	{
		base.Burn();
		
		// The HasDied guard stops a second burn or melt from counting the guard twice.
		if(!HasDied)
		{
			CurrentAnimationState = AnimationStates.ACTION;
			CritterEscape.EnemiesDefeated++;
			CritterEscape.EnemiesBurned++;
			HasDied = true;
			Speed = 0;
			GetComponent<Animation>().Play("burned");
			CritterEscape.PlaySound(sBurned, CachedTransform.position, 0.7F);
			Destroy(gameObject, 1.5f);
		}
	}
	
	public override void Melt()
	{
		base.Melt();
		
		if(!HasDied)
		{
			CurrentAnimationState = AnimationStates.ACTION;
			CritterEscape.EnemiesDefeated++;
			CritterEscape.EnemiesOozed++;
			HasDied = true;
			Speed = 0;
			GetComponent<Animation>().Play("sink");
			CritterEscape.PlaySound(sSink, CachedTransform.position, 0.7F);
			Destroy(gameObject, 1.5f);
		}
	}

	private IEnumerator FootstepsRoutine()
	{
		while(!HasDied)
		{
			//Play footstep audioclip
			if(Player.Object != null)
			{
				float distance = (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude;
				// 40 squared is 1600, so steps are heard only within 40 units.
				if(distance < (40 * 40))
				{
					// Running gives 1, so steps fall every 0.225 s; if RunSpeed were 9, walking at
					// 4.5 gives 2 and 0.45 s.
					float mod = RunSpeed / Speed;

					if(!IsIdle && CritterEscape.GameplayActive)
					{
						// Squared distance times 0.000625: at 20 units (400) the volume is (1 -
						// 0.25) × 0.35 = 0.2625, and it reaches 0 at 40 units.
						float vol = (1f - distance * 0.025f * 0.025f) * 0.35f;
						if(vol > 0)
							CritterEscape.PlaySound(GetRandomFootStep(), CachedTransform.position, vol);
					}


					yield return new WaitForSeconds(0.15f * 1.5f * mod);
				}
			}
			// Out of range, the loop checks again on the next frame.
			yield return null;
		}
	}

	AudioClip GetRandomFootStep()
	{
		// Integer Range gives 1 to 4, one value per clip.
		switch(UnityEngine.Random.Range(1, 5))
		{
		case 1:
			return sFootstep1;
		case 2:
			return sFootstep2;
		case 3:
			return sFootstep3;
		default:
			return sFootstep4;
		}
	}

	private void PlayFlavorClip()
	{
		if(CanPlayFlavorClip)
		{
			// Gives 1 to 7, one per clip; volume falls from 1 at the guard to 0 at 40 units, as
			// for footsteps.
			int rand = UnityEngine.Random.Range(1, 8);
			switch(rand)
			{
			case 1:
				CritterEscape.PlaySound(sFlavor1, CachedTransform.position, 1 - (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude * 0.025f * 0.025f);
				break;
			case 2:
				CritterEscape.PlaySound(sFlavor2, CachedTransform.position, 1 - (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude * 0.025f * 0.025f);
				break;
			case 3:
				CritterEscape.PlaySound(sFlavor3, CachedTransform.position, 1 - (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude * 0.025f * 0.025f);
				break;
			case 4:
				CritterEscape.PlaySound(sFlavor4, CachedTransform.position, 1 - (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude * 0.025f * 0.025f);
				break;
			case 5:
				CritterEscape.PlaySound(sFlavor5, CachedTransform.position, 1 - (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude * 0.025f * 0.025f);
				break;
			case 6:
				CritterEscape.PlaySound(sFlavor6, CachedTransform.position, 1 - (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude * 0.025f * 0.025f);
				break;
			default:
				CritterEscape.PlaySound(sFlavor7, CachedTransform.position, 1 - (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude * 0.025f * 0.025f);
				break;
			}
			// Playing a clip restarts the shared cooldown.
			StartCoroutine(FlavorClipDelay());
		}

	}

	private void PlayDeaggroClip()
	{
		if(CanPlayFlavorClip)
		{
			// Gives 1 to 3, one per deaggro clip.
			int rand = UnityEngine.Random.Range(1, 4);
			switch(rand)
			{
			case 1:
				CritterEscape.PlaySound(sDeaggro1, CachedTransform.position, 1 - (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude * 0.025f * 0.025f);
				break;
			case 2:
				CritterEscape.PlaySound(sDeaggro2, CachedTransform.position, 1 - (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude * 0.025f * 0.025f);
				break;
			default:
				CritterEscape.PlaySound(sDeaggro3, CachedTransform.position, 1 - (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude * 0.025f * 0.025f);
				break;
			}
			StartCoroutine(FlavorClipDelay());
		}
	}

	private IEnumerator FlavorClipDelay()
	{
		CanPlayFlavorClip = false;
		// The int overload yields a whole-second pause of 3 to 7.
		yield return new WaitForSeconds(UnityEngine.Random.Range(3,8));
		CanPlayFlavorClip = true;
	}
}
