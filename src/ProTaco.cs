/*
 * A prologue crystal. On init it adds one to PrologueCrystalsCounter, which it shares with
 * prologue Pickup_RedCrystal instances, and takes one off on its first player pickup. If that was
 * the last one, HoldItUp plays sTriforce when it is set, starts the triforce animation on this
 * transform, and completes the level after 3 s. Otherwise the crystal poofs and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class ProTaco : CEPickup {
	//ADDED CONTEXT
	public AudioClip sTriforce;

	//ADDED VARIABLES
	private bool disabled;

	//CE PICKUP OVERRIDES
	public override void OnInitialized () {
		base.OnInitialized ();

		CritterEscape.PrologueCrystalsCounter++;
	}

	public override void OnActivate (GameObject source) {
		if (!disabled) {
			base.OnActivate(source);

			CEPlayer player = source.gameObject.GetComponent<CEPlayer>();
			if(player != null) {
				disabled = true;

				CritterEscape.PrologueCrystalsCounter--;
				if(CritterEscape.PrologueCrystalsCounter == 0) {
					// This branch does not destroy the object, so the coroutine and the animated
					// transform stay alive until the level completes.
					StartCoroutine(HoldItUp());
				} else {
					AddPoofEffect();

					Destroy(gameObject);
				}
			}
		}
	}

	IEnumerator HoldItUp () {
		if(sTriforce != null) {
			CritterEscape.PlaySound(sTriforce, 1.0f);
		}

		Player.Object.DoTriforceAnim (transform);

		yield return new WaitForSeconds (3.0f);

		CritterEscape.LevelCompleted ();
		yield break;
	}

	void AddPoofEffect() {
		// The poof is parented to this pickup's parent, so it outlives the pickup.
		GameObject poof = GameObject.Instantiate(ResourceManager.GetPrefab("Poof"));
		Vector3 offset = (Camera.main.transform.position - CachedTransform.position).normalized;
		poof.transform.position = CachedTransform.position + (offset * 2.0f);
		poof.transform.parent = CachedTransform.parent;
	}
}
