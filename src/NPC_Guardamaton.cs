/*
 * A patrolling guard on faction Team2 that checks for Team1 units every 0.25 seconds and chases
 * and melee-attacks the nearest one it can see. It gets confused and drops the target when the
 * player turns stealthy, and salutes instead of attacking when the player is disguised. The
 * current target is held in Target, and the guard registers itself in that target's Assailants
 * list; DropTarget is the one place that undoes both. Kills, sightings and enemy counts go to the
 * static counters on CritterEscape, and a footstep coroutine loops for as long as the guard
 * exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NPC_Guardamaton : CEEnemy
{
	/// <summary>
	/// LastTarget lets the alert sound and icon fire only when the spotted unit differs from the
	/// previous one.
	/// </summary>
	[HideInInspector]
	public CECharacter Target, LastTarget;
	/// <summary>
	/// Lets sAlerted play once per acquired target; DropTarget re-arms it.
	/// </summary>
	private bool AlertReady;
	public AudioClip sSalute;
	public GameObject pDeath;
	public AudioClip sFootstep1, sFootstep2, sFootstep3, sFootstep4;
	/// <summary>
	/// Counts consecutive AI ticks spent on the current target; at 5 (1.25 seconds) the next tick
	/// falls through to a fresh search, which resets it.
	/// </summary>
	private int ResetTargetTimer;
	private int IdleCounter;
	/// <summary>
	/// Number of ticks the player in costume 9 has been seen while no alarm is on; the guard reacts
	/// fully once it reaches 3.
	/// </summary>
	private int Suspecting;
	/// <summary>
	/// This guard's own CECharacter, used as its entry in targets' Assailants lists.
	/// </summary>
	private CECharacter me;
	
	public override void OnInitialized()
	{
		base.OnInitialized();
		ObeysAnimationStates = true;
		
		// assign this unit to a faction
		SetFaction("Team2");
		
		// tick AI every 0.25 seconds
		ActivateAI(0.25f);
		RoamToCurrentWaypoint();
		
		me = GetComponent<CECharacter>();
		AlertReady = true;
		GetComponent<Animation>().Play("combat_idle");
		ResetTargetTimer = 0;
		
		// Each guard adds itself once to the level's enemy total at start-up.
		CritterEscape.TotalEnemies++;
		StartCoroutine(FootstepsRoutine());
	}
	
	// waypoint reached
	public override void OnWaypointReached()
	{
		base.OnWaypointReached();
	}
	
	// destination reached
	public override void OnDestinationReached()
	{
		base.OnDestinationReached();
		
		if (Target == null)
		{
			RoamToNextWaypoint();
		}
	}
	
	// run AI every 0.25 seconds (vs every frame)
	public override void OnAITick()
	{
		base.OnAITick();
		
		
		if (CritterEscape.GameplayActive)
		{
			if (!HasDied)
			{
				float distance;
				if (Player.Object.HulkMode || Player.Object.MightyMuckActive)
				{
					// see if he's in range of attack on the player
					distance = (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude;
					// The squared distance is compared with AttackRange as it stands, so
					// AttackRange works here as a squared distance.
					if (distance <= Player.Object.AttackRange && !HasDied)
					{
						CurrentAnimationState = AnimationStates.ACTION;
						// Effects spawn at twice the collider centre height and are parented so
						// they follow the guard and vanish with it.
						GameObject tempObj = Instantiate(pDeath, CachedTransform.position + Vector3.up * CC.center.y * 2, Quaternion.identity);
						tempObj.transform.parent = CachedTransform;
								
						CritterEscape.PlaySound(sDeath);
						CritterEscape.EnemiesDefeated++;
								
						Player.Object.HulkAttack(CachedTransform);
								
						HasDied = true;
								
						GetComponent<Animation>().Play("death");
						Destroy(gameObject, 2.0f);
						// Ends the tick so a defeated guard runs no further targeting.
						return;
					}
				}
				
				// see if the current target is still in range
				if (Target != null && ResetTargetTimer < 5)
				{
					ResetTargetTimer++;
					if (!Player.Object.StealthMode) 
					{
						distance = (CachedTransform.position - Target.CachedTransform.position).sqrMagnitude;
						// Chase range is the squared view distance times 1.4 and EnemyViewMod;
						// with ViewDistance 10 and a mod of 1 the limit is 140, about 11.8 units.
						// An active alarm keeps the chase going at any range.
						if (distance < (ViewDistance * ViewDistance * 1.4f * CritterEscape.EnemyViewMod) || CritterEscape.AlarmDuration > 0)
						{
							if (Player.Object.DisguiseMode)
							{
								PerformSalute(Target);
								Speed = WalkSpeed;
							}
							else
							{
								// if the distance is pretty close, attack! But only if the enemy hasn't died from an earlier hit
								if (distance <= 25f)
								{
									if (!Target.HasDied)
									{
										// Never swings at the player while hulked; the guard just
										// waits in range.
										if (!((Target.gameObject == Player.Object.gameObject) && Player.Object.HulkMode))
										{
											PerformAttack(Target);
										}
									}
									else
									{
										DropTarget();
									}
								}
								else
								{
									SetDestination(Target.CachedTransform.position);
									Speed = RunSpeed;
								}
							}
						}
						else if (ResetTargetTimer >= 3)
						{
							// final check to drop the target
							DropTarget();
						}
					}
					else
					{
						// confused look
						GameObject tempObj = Instantiate(pConfused, CachedTransform.position + Vector3.up * CC.center.y * 2, Quaternion.identity);
						tempObj.transform.parent = CachedTransform;
						ActionDelay(1.5f);
						GetComponent<Animation>().Play("confused");
						// Stealth breaks the chase at once: the guard shows the confused effect,
						// pauses 1.5 seconds and forgets the target.
						DropTarget();
					}
				}
				else
				{
					// first, reset target if needed
					ResetTargetTimer = 0;
					
					float searchRange = ViewDistance;
			
					if (CritterEscape.AlarmDuration > 0)
					{
						// An alarm widens the search by 1000 units, in practice the whole level.
						searchRange += 1000;
					}
			
					if (Player.Object.StealthMode)
					{
						// Set after the alarm bonus, so stealth wins even during an alarm.
						searchRange = 0;
					}
					
					REUnit closestUnit = GetNearestUnit("Team1", searchRange);
					CECharacter otherCharacter = null;
					if (closestUnit != null)
					{
						otherCharacter = closestUnit.gameObject.GetComponent<CECharacter>();
					}
				
				
					bool unitFound = false;
					
					if (otherCharacter != null)
					{
						// check LoS
						if (ObjectInFieldOfView(otherCharacter.CachedTransform) || CritterEscape.AlarmDuration > 0)
						{
							unitFound = true;
						}
						
						// if not in view - but it's hulked player and near, forced confirmation
						else if ((otherCharacter.gameObject == Player.Object.gameObject) && Player.Object.HulkMode && !BlockedByWall(otherCharacter.CachedTransform))
						{
							distance = (CachedTransform.position - otherCharacter.CachedTransform.position).sqrMagnitude;
							if (distance < (ViewDistance * ViewDistance))
							{
								unitFound = true;
							}
						}
						
						if (unitFound)
						{
							// if the enemy sees the player for the first time
							if (CritterEscape.AlarmDuration <= 0 && otherCharacter.gameObject == Player.Object.gameObject && Player.ActiveCostume == 9 && Suspecting < 3)
							{
								if (Suspecting == 0)
								{
									ActionDelay(0.5f);
									GetComponent<Animation>().Play("confused");
									GameObject spottedIcon = Instantiate(pAlerted, CachedTransform.position + Vector3.up * CC.center.y * 2, Quaternion.identity);
									spottedIcon.transform.parent = CachedTransform;
								}
								Suspecting++;
							}
							else
							{
								Suspecting = 0;
								if (otherCharacter != LastTarget && !otherCharacter.HasDied)
								{
									
									// but if they had been attacking someone before, remove them from that target first
									if (LastTarget != null && LastTarget.Assailants.Contains(me))
									{
										// Stops the previous target counting this guard among its
										// chasers before the guard switches.
										LastTarget.Assailants.Remove(me);
									}
									if (!Player.Object.DisguiseMode) 
									{
										if (CritterEscape.AlarmDuration <= 0 && AlertReady)
										{
											CritterEscape.PlaySound(sAlerted);
											AlertReady = false;
										}
										
										// telegraph
										GameObject spottedIcon = Instantiate(pAlerted, CachedTransform.position + Vector3.up * CC.center.y * 2, Quaternion.identity);
										spottedIcon.transform.parent = CachedTransform;
									}
								}
				
								
								// Each guard counts toward TimesSeenByEnemies at most once.
								if (otherCharacter.gameObject == Player.Object.gameObject && !HasSeenPlayer && !Player.Object.DisguiseMode)
								{
									HasSeenPlayer = true;
									CritterEscape.TimesSeenByEnemies++;
								}
								
								Target = otherCharacter;
								
								if (!Target.Assailants.Contains(me))
								{
									Target.Assailants.Add(me);
								}
								
								LastTarget = otherCharacter;
								AlwaysPathfind = false;
							}
						}
						else if (Target != null)
						{
							// lost track of the unit system wide
							unitFound = true;
						}
					}
					
					if (!unitFound)
					{
						// roam to waypoints
						if (IsIdle)
						{
							IdleCounter++;
							if (IdleCounter > 5)
							{
								// Only after more than five idle ticks, about 1.5 seconds, is this
								// flag set.
								DestinationInLineOfSight = true;
							}
						}
						else
						{
							IdleCounter = 0;
						}
						
						// Roaming always uses full pathfinding at walking speed, moving on to the
						// next waypoint once the current one is reached.
						AlwaysPathfind = true;
						Speed = WalkSpeed;
						if (!AtDestination)
						{
							RoamToCurrentWaypoint();
						}
						else
						{
							RoamToNextWaypoint();
						}
					}
				}
			}
		}
		
		
	}
	
	public void DropTarget()
	{
		// Looks up its own CECharacter again rather than using me, so it does not depend on
		// OnInitialized having run.
		CECharacter me = GetComponent<CECharacter>();
		if (Target != null && Target.Assailants.Contains(me))
		{
			Target.Assailants.Remove(me);
		}
		Target = null;
		LastTarget = null;
		AlertReady = true;
	}
	
	/////////////////melee attack system/////////////
	public void PerformAttack(CECharacter target)
	{
		if (!target.HasDied)
		{
			StartCoroutine(AttackRoutine(target));
		}
	}
	
	IEnumerator AttackRoutine(CECharacter target)
	{
		if (!Stunned && !HasDied)
		{
			// The 3 second action delay covers the swing; the hit lands 0.3 seconds in.
			ActionDelay(3.0f);
			GetComponent<Animation>().Play("melee_attack1");
		
			yield return new WaitForSeconds(0.3f); // time delay for attack
	
			// Rechecked after the wait because the guard may have been stunned or killed
			// mid-swing, or the target destroyed, which makes it compare equal to null.
			if (!Stunned && !HasDied)
			{
				if (target != null)
				{
					if (target.gameObject == Player.Object.gameObject)
					{
						// The player is splattered by its own routine; every other target simply
						// dies.
						Player.Object.SetSplattered();
					}
					else
					{
						target.Die();
					}
					GameObject tempObj = Instantiate(pAttack, target.CachedTransform.position + Vector3.up * target.CC.center.y, Quaternion.identity);
					tempObj.transform.parent = target.CachedTransform;
				}
			}
		}
	}
	
	public void PerformSalute(CECharacter target)
	{
		if (!HasDied && !target.HasDied)
		{
			if (!Encumbered())
			{
				StartCoroutine(SaluteRoutine(target));
			}
		}
	}
	
	IEnumerator SaluteRoutine(CECharacter target)
	{
		// Turning, 0.2 seconds, salute and 1.7 seconds more total 1.9 seconds, inside the 2.5
		// second action delay, before the target is released.
		ActionDelay(2.5f);
		FacePoint(target.CachedTransform.position);
		yield return new WaitForSeconds(0.2f);
		GetComponent<Animation>().Play("salute");
		CritterEscape.PlaySound(sSalute);
		yield return new WaitForSeconds(1.7f);
		DropTarget();
	}
	
	public override void OnStatModified(string theStat, float byAmount)
	{
		base.OnStatModified(theStat, byAmount);
	}
	
	public override void OnDestroyed()
	{
		base.OnDestroyed();
	}
	
	public override void OnEnterFrame()
	{
		base.OnEnterFrame();
	}
	
	// run specific melted sequence
	public override void Melt()
	{
		// Melt and Slice differ only in which kill counter, EnemiesOozed or EnemiesZapped, they
		// raise besides EnemiesDefeated.
		base.Melt();
		if (!HasDied)
		{
			CurrentAnimationState = AnimationStates.ACTION;
			
			CritterEscape.EnemiesDefeated++;
			CritterEscape.EnemiesOozed++;
						
			HasDied = true;
			Speed = 0;
			GetComponent<Animation>().Play("death");
			GameObject tempObj = Instantiate(pDeath, CachedTransform.position + Vector3.up * CC.center.y * 2, Quaternion.identity);
			tempObj.transform.parent = CachedTransform;
					
			CritterEscape.PlaySound(sDeath);
			
			Destroy(gameObject, 1.5f);
		}
	}
	
	// run specific slice sequence
	public override void Slice()
	{
		base.Slice();
		if (!HasDied)
		{
			CurrentAnimationState = AnimationStates.ACTION;
			
			CritterEscape.EnemiesDefeated++;
			CritterEscape.EnemiesZapped++;
						
			HasDied = true;
			Speed = 0;
			GetComponent<Animation>().Play("death");
			GameObject tempObj = Instantiate(pDeath, CachedTransform.position + Vector3.up * CC.center.y * 2, Quaternion.identity);
			tempObj.transform.parent = CachedTransform;
					
			CritterEscape.PlaySound(sDeath);
			
			Destroy(gameObject, 1.5f);
		}
	}
	
	IEnumerator FootstepsRoutine()
	{
		while(true)
		{
			if (Player.Object != null)
			{
				float DistanceFromPlayerSQR = (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude;
				// Compared as squares: 1600 is 40 units, and beyond that steps are not played.
				if (DistanceFromPlayerSQR < (40 * 40)) // generous hearing distance
				{
					// The step interval is 0.4 seconds scaled by RunSpeed/Speed, so a guard
					// walking at half run speed steps every 0.8 seconds.
					float speedMod = RunSpeed/Speed;
					
					if (!IsIdle && CritterEscape.GameplayActive)
					{
						// Volume falls off with squared distance: at 20 units it is 1 - 400/1600 -
						// 0.5 = 0.25, and from about 28.3 units (800 squared) it clamps to 0.
						float vol = 1 - DistanceFromPlayerSQR * (1f/1600) - 0.5f;
						if (vol < 0)
						{
							vol = 0;
						}
						CritterEscape.PlaySound(GetRandomFootStep(), CachedTransform.position, vol);
					}
					yield return new WaitForSeconds(0.4f * speedMod);
				}
				else
				{
					yield return new WaitForSeconds(0.4f);
				}
			}
			else
			{
				yield return new WaitForSeconds(0.4f);
			}
		}
	}
	
	AudioClip GetRandomFootStep()
	{
		// The integer Random.Range excludes its upper bound, so it returns 1 to 4 and each clip is
		// equally likely, with default covering 4.
		switch(Random.Range(1, 5))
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
}
