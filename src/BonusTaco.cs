/*
 * A collectible bonus crystal. On initialization it adds itself to a shared total. When a player
 * touches it, it counts itself as collected, plays one of five clips and spawns a poof. If that
 * count now equals the total, a coroutine stops gameplay, plays the triforce sound and animation,
 * and completes the level three seconds later. Otherwise the pickup destroys itself at once. On a
 * level that is already completed, its flare and particle renderers are hidden and every other
 * renderer gets a different material.
 */
using UnityEngine;
using System.Collections;

public class BonusTaco : CEPickup {
	//ADDED CONTEXT
	public GameObject poof;
	public AudioClip s1;
	public AudioClip s2;
	public AudioClip s3;
	public AudioClip s4;
	public AudioClip s5;

	//ADDED VARIABLES
	private static AudioClip _triforce;
	private bool disabled;

	private static AudioClip Triforce {
		get {
			if(_triforce == null) {
				_triforce = (AudioClip)Resources.Load("Sounds/ce_triforce_get");
			}

			return _triforce;
		}
	}

	//CE PICKUP OVERRIDES
	public override void OnInitialized () {
		base.OnInitialized ();

		CritterEscape.BonusCrystalsTotal++;

		if (Player.LevelCompleted (Player.CurrentLevel)) {
			Renderer[] rends = gameObject.GetComponentsInChildren<Renderer> ();
			foreach (Renderer rend in rends) {
				if(rend.gameObject.name == "Pickup_Flare_Plane") {
					rend.enabled = false;
				} else if(rend.gameObject.name == "Particle System") {
					rend.enabled = false;
				} else {
					rend.material = ResourceManager.GetMaterial ("Unlit_Atlas_Crystal");
				}
			}
		}
	}

	public override void OnActivate (GameObject source) {
		if (!disabled) {
			CEPlayer player = source.gameObject.GetComponent<CEPlayer> ();
			if (player != null) {
				// Set before any other work so that later triggers are ignored, including any that
				// arrive while the last-crystal coroutine is waiting.
				disabled = true;

				CritterEscape.BonusCrystalsCollected++;

				PlayRandomSound ();
				AddPoofEffect ();

				// Every instance adds one to the total in OnInitialized, so this equality holds
				// only for the crystal collected last.
				if(CritterEscape.BonusCrystalsCollected == CritterEscape.BonusCrystalsTotal) {
					StartCoroutine(LastCrystalCollected());
				} else {
					// The last-crystal branch does not destroy the object, because the coroutine
					// runs on this component and would stop with it.
					Destroy(gameObject);
				}
			}
		}
	}

	void AddPoofEffect() {
		GameObject effect = GameObject.Instantiate (poof);
		// The poof is placed 2 units from the pickup along the direction to the main camera, so it
		// renders in front of the pickup.
		Vector3 offset = (Camera.main.transform.position - CachedTransform.position).normalized;
		effect.transform.position = CachedTransform.position + (offset * 2.0f);
	}

	IEnumerator LastCrystalCollected () {
		Debug.Log ("Last Crystal Was Collected");
		CritterEscape.GameplayActive = false;

		Player.Object.DoBonusTriforceAnim (transform);
		CritterEscape.PlaySound (Triforce, 1.0f);

		yield return new WaitForSeconds (3.0f);

		CritterEscape.LevelCompleted ();

		yield break;
	}

	void PlayRandomSound() {
		// The integer overload of Random.Range excludes its maximum, so the result is 1 to 5 and
		// each case is reachable.
		switch(Random.Range (1, 6)) {
		case 1:
			CritterEscape.PlaySound(s1, CachedTransform.position, 0.35f);
			break;
		case 2:
			CritterEscape.PlaySound(s2, CachedTransform.position, 0.35f);
			break;
		case 3:
			CritterEscape.PlaySound(s3, CachedTransform.position, 0.35f);
			break;
		case 4:
			CritterEscape.PlaySound(s4, CachedTransform.position, 0.35f);
			break;
		case 5:
			CritterEscape.PlaySound(s5, CachedTransform.position, 0.35f);
			break;
		}
	}
}
