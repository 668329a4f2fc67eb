/*
 * A crystal pickup that grants the crystal power to a player. Prologue crystals add one to
 * PrologueCrystalsCounter on init and take one off when collected. The crystal that brings the
 * counter to zero completes the level. Every collecting path destroys the object.
 */
using UnityEngine;

public class Pickup_RedCrystal : CEPickup {
	//ADDED CONTEXT
	public bool isPrologueCrystal;

	//CE PICKUP OVERRIDES
	public override void OnActivate (GameObject source) {
		base.OnActivate (source);

		CEPlayer player = source.gameObject.GetComponent<CEPlayer> ();
		if (player != null) {
			player.ActivateCrystalPower();
			if(isPrologueCrystal) {
				CritterEscape.PrologueCrystalsCounter--;
				// The counter is shared with ProTaco, which also adds to it, so zero means every
				// prologue pickup of either type has been taken.
				if(CritterEscape.PrologueCrystalsCounter == 0) {
					CritterEscape.LevelCompleted();

					Destroy(gameObject);
				} else {
					Destroy(gameObject);
				}
			} else {
				Destroy(gameObject);
			}
		}
	}

	public override void OnInitialized () {
		base.OnInitialized ();

		if (isPrologueCrystal) {
			CritterEscape.PrologueCrystalsCounter++;
		}
	}
}
