/*
 * A cage holding a critter. On init it adds one to TrappedCritters and caches the trapped
 * critter's transform. Each frame, that critter turns toward the player on the horizontal plane.
 * On the first player activation, a free critter is spawned at the cage's x and z, at the player's
 * height plus 0.5. The particles, trapped critter and sealed cage are destroyed, and the broken
 * cage's renderer is shown.
 */
using UnityEngine;

public class Pickup_CagedCritter : CEPickup {
	//ADDED CONTEXT
	public GameObject critterPrefab;
	public GameObject SealedCage;
	public GameObject BrokenCage;
	public GameObject TrappedCritter;
	public ParticleSystem ParticleSys;

	protected Transform CachedCritter;

	//ADDED VARIABLES
	private bool HasActivated;

	//CE PICKUP OVERRIDES
	public override void OnInitialized () {
		base.OnInitialized ();

		CritterEscape.TrappedCritters++;

		if(TrappedCritter != null) {
			CachedCritter = TrappedCritter.transform;
		}
	}
	
	public override void OnActivate (GameObject source) {
		if (!HasActivated) {
			// The base activation runs for any source, but HasActivated is set only when the
			// source has a CEPlayer.
			base.OnActivate (source);

			CEPlayer player = source.gameObject.GetComponent<CEPlayer> ();
			if (player != null) {
				GameObject critter = GameObject.Instantiate (critterPrefab);
				critter.transform.position = new Vector3 (CachedTransform.position.x, player.CachedTransform.position.y + 0.5f, CachedTransform.position.z);

				HasActivated = true;

				Destroy (ParticleSys);
				Destroy (TrappedCritter);
				Destroy (SealedCage);
				BrokenCage.GetComponent<Renderer> ().enabled = true;
			}
		}
	}

	public override void OnEnterFrame () {
		base.OnEnterFrame ();

		// Once TrappedCritter is destroyed, Unity's overloaded equality makes CachedCritter
		// compare equal to null, so the turning stops.
		if (CachedCritter != null && Player.Object.CachedTransform != null) {
			TurnTowardPoint (Player.Object.CachedTransform.position);
		}
	}

	public void TurnTowardPoint(Vector3 thePosition) {
		Vector3 toPoint = thePosition - CachedCritter.position;
		// Flattening y keeps the turn to yaw only. The zero check avoids calling LookRotation with
		// a zero vector when the player is directly above or below.
		toPoint.y = 0.0f;
		if(toPoint != Vector3.zero) {
			// At a deltaTime of 0.016, t is about 0.29, so each frame covers roughly 29% of the
			// remaining angle. Slerp clamps t at 1 for frames longer than 1/18 s.
			CachedCritter.rotation = Quaternion.Slerp(CachedCritter.rotation, Quaternion.LookRotation(toPoint), 18.0f *  Time.deltaTime);
			// Pitch and roll are cleared after the slerp so the critter stays upright.
			CachedCritter.eulerAngles = new Vector3(0.0f, CachedCritter.eulerAngles.y, 0.0f);
		}
	}
}
