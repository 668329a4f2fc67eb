/*
 * A fleeing critter on faction Team1 that runs to the object tagged FinishPoint and is destroyed
 * when it gets there. Its AI runs on a 0.2 second tick rather than every frame. Each tick it
 * tidies its Assailants list and picks a run, scared run or scared idle animation from whether
 * anyone is targeting it. Each way of dying (plain, burned, melted, sliced) checks HasDied first,
 * so only the first to arrive plays its sound and effect. The critter then removes itself two
 * seconds later, leaving time for the animation or remains to show.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPC_EscapingCritter : CECharacter
{
	public GameObject CachedModel;
	public Renderer CachedCritterRenderer;
	public AudioClip sDeath, sBurned, sSliced;
	public GameObject MeltingCritterPrefab, SlicedCritterPrefab;
	
	public override void OnInitialized()
	{
		base.OnInitialized();
		// Animations are chosen directly in OnAITick instead of through the base animation states.
		ObeysAnimationStates = false;
		
		// set faction
		SetFaction("Team1");
		
		// tick AI every 0.2 seconds
		ActivateAI(0.2f);
		
		// play idle, vary the size and travel to the finish point
		CachedModel.GetComponent<Animation>().Play("idle");
		// Shrinks the model by up to 10%, so a roll of 0.05 gives a uniform scale of 0.95.
		float scaleMod = Random.Range(0, 0.1f);
		CachedModel.transform.localScale = new Vector3(1 - scaleMod, 1 - scaleMod, 1 - scaleMod);
	
		// Needs an object tagged FinishPoint in the scene, because FindGameObjectWithTag returns
		// null when none exists and the position access would then throw.
		Vector3 destination = GameObject.FindGameObjectWithTag("FinishPoint").transform.position;
		SetDestination(destination);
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
		// Reaching the finish removes the critter at once; nothing else here marks it as escaped.
		Destroy(gameObject);
		
	}
	
	// run AI every 0.2 seconds (vs every frame)
	public override void OnAITick()
	{
		base.OnAITick();
		
		// While the player is hidden or disguised, nobody counts as chasing the critter, so it
		// switches to the calm run animation.
		if (Player.Object.StealthMode || Player.Object.DisguiseMode)
		{
			Assailants.Clear();
		}
		else
		{
			// if something is wrong about its current targeting list, correct it
			List<CECharacter> deleteTarget = new List<CECharacter>();
			// Destroyed assailants compare equal to null in Unity, so they are collected first and
			// removed afterwards; removing them inside this foreach would change the list while it
			// is being enumerated.
			foreach (CECharacter enemy in Assailants)
			{
				if (enemy == null)
				{
					deleteTarget.Add(enemy);
				}
			}
			
			foreach (CECharacter enemy in deleteTarget)
			{
				Assailants.Remove(enemy);
			}	
		}
		

		
		if (!Encumbered() && CritterEscape.GameplayActive)
		{
			// set his movement animations based on the number of nearby enemies
			if (!AtDestination)
			{
				Speed = RunSpeed;
				// Speed was just set to RunSpeed, so this ratio is 1 and both run clips play at
				// normal speed.
				float speedMod = Speed/RunSpeed;
				CachedModel.GetComponent<Animation>()["run"].speed = speedMod;
				CachedModel.GetComponent<Animation>()["scared_run"].speed = speedMod;
				if (Assailants.Count > 0)
				{
					CachedModel.GetComponent<Animation>().Play("scared_run");
				}
				else
				{
					CachedModel.GetComponent<Animation>().Play("run");
				}
			}
			else
			{
				// Stops in place once at the destination and cowers until OnDestinationReached
				// removes it.
				Speed = 0;
				CachedModel.GetComponent<Animation>().Play("scared_idle");
			}
			
			
		}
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
	
	// run specific death sequence
	public override void Die()
	{
		// Does not call base.Die; the HasDied flag alone stops a second call from replaying the
		// death.
		if (!HasDied)
		{
			CritterEscape.PlaySound(sDeath);
			HasDied = true;
			Speed = 0;
			CachedModel.GetComponent<Animation>().Play("death");
			Destroy(gameObject, 2.0f);
		}
	}
	
	// run specific burned sequence
	public override void Burn()
	{
		base.Burn();
		if (!HasDied)
		{
			HasDied = true;
			Speed = 0;
			// Darkens the material to a charred grey before the burned animation plays.
			CachedCritterRenderer.material.color = new Color(0.2f, 0.2f, 0.2f, 1.0f);
			CachedModel.GetComponent<Animation>().Play("burned");
			CritterEscape.PlaySound(sBurned);
			Destroy(gameObject, 2.0f);
		}
	}
	
	// run specific melted sequence
	public override void Melt()
	{
		base.Melt();
		if (!HasDied)
		{
			HasDied = true;
			Speed = 0;
			// The live mesh is hidden and replaced by the remains prefab, parented so it moves
			// with the critter and is destroyed with it after 2 seconds.
			CachedCritterRenderer.enabled = false;
			GameObject remains = Instantiate(MeltingCritterPrefab);
			remains.transform.position = CachedTransform.position;
			remains.transform.localScale = CachedTransform.localScale;
			remains.transform.parent = CachedTransform;
			Transform[] bits = remains.GetComponentsInChildren<Transform>();
			foreach (Transform bit in bits)
			{
				// Any child named helmet in the remains is hidden.
				if (bit.name == "helmet")
				{
					bit.GetComponent<Renderer>().enabled = false;
				}
			}
			CritterEscape.PlaySound(sDeath);
			Destroy(gameObject, 2.0f);
		}
	}
	
	// run specific slice sequence
	public override void Slice()
	{
		base.Slice();
		if (!HasDied)
		{
			HasDied = true;
			Speed = 0;
			CachedCritterRenderer.enabled = false;
			GameObject remains = Instantiate(SlicedCritterPrefab);
			remains.transform.position = CachedTransform.position;
			remains.transform.localScale = CachedTransform.localScale;
			remains.transform.parent = CachedTransform;
			Transform[] bits = remains.GetComponentsInChildren<Transform>();
			foreach (Transform bit in bits)
			{
				if (bit.name == "helmet")
				{
					bit.GetComponent<Renderer>().enabled = false;
				}
			}
			CritterEscape.PlaySound(sSliced);
			Destroy(gameObject, 2.0f);
		}
	}
}
