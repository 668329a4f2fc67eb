using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Contact is only acted on while the trap is active; objects that enter while it is off are queued
/// and handled on the first active frame.
/// </summary>
public class CETrap : REActor
{
	public bool AffectsPlayer 	= false;				// can the player trigger this trap?
	public bool AffectsEnemies	= false;				// can the enemies trigger this trap?
	public Collider CurrentObject;						// colliders are stored here and processed in OnTriggerCharacter()
	public float ActivationDelay = 0;					// wait time before processing trap activation
	public List<Collider> ResidingColliders;			// list of objects colliding with the trap that are not yet dealt with (ie trap not on)
	
	public virtual void OnTriggerCharacter(Collider obj) {}
	
	// activate with the delay time
	public void StartActivationTimer()
	{
		LoopActivationTimer();
	}

	// activate after timer is set to given delay
	public void StartActivationTimer(float delay)
	{
		ActivationDelay = delay;
		LoopActivationTimer();
	}

	// timer loop
	void LoopActivationTimer()
	{
		StartCoroutine(ActivationTimer());
	}
	
	// loops to activate toggle
	IEnumerator ActivationTimer()
	{
		// Waits ActivationDelay seconds, toggles via Activate(null), then starts a new coroutine,
		// so the timer runs until the object is disabled or destroyed.
		yield return new WaitForSeconds(ActivationDelay);
		Activate(null);
		// Each pass starts a fresh coroutine instead of looping in place; calling
		// StartActivationTimer twice runs two independent timers.
		LoopActivationTimer();
	}
	
	// store the colliders if off, otherwise process them (colliders are processed every tick once added so they're not added twice)
	private void OnTriggerEnter(Collider obj)
	{
		if (IsActive)
		{
			OnTriggerCharacter(obj);
		}
		else 
		{
			// The containment check keeps a collider that re-enters while the trap is off from
			// being processed twice.
			if (!ResidingColliders.Contains(obj))
			{
				ResidingColliders.Add(obj);
			}	
		}
	}
	
	// remove from the colliders if needed
	void OnTriggerExit(Collider obj)
	{
		if (ResidingColliders.Contains(obj))
		{
			ResidingColliders.Remove(obj);
		}
	}

	/// <summary>
	/// Left empty on purpose so activation only toggles state; trap effects come from
	/// OnTriggerCharacter.
	/// </summary>
	public override void OnActivate(GameObject source) 
	{
	}
	
	public override void OnInitialized()
	{
		base.OnInitialized();
		// Must exist before any trigger event, otherwise OnTriggerEnter and OnTriggerExit throw on
		// a null list.
		ResidingColliders = new List<Collider>();
	}
	
	public override void OnDestroyed()
	{
		base.OnDestroyed();
	}
	
	public override void OnEnterFrame()
	{
		base.OnEnterFrame();
		
		// process stored colliders
		if (IsActive)
		{
			if (ResidingColliders.Count > 0)
			{
				Debug.Log("Clearing colliders");
				foreach (Collider col in ResidingColliders)
				{
					OnTriggerCharacter(col);
				}
				// Cleared after processing so each queued collider is handled once; later contacts
				// go straight through OnTriggerEnter.
				ResidingColliders.Clear();
			}	
		}
	}
}
