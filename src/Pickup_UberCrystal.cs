/*
 * A pickup that, when a player activates it, grants the infini-hulk power, passes float.MaxValue
 * to ActivateAlarm and destroys itself.
 */
using UnityEngine;

public class Pickup_UberCrystal : CEPickup {

	//CE PICKUP OVERRIDES
	public override void OnActivate (GameObject source) {
		base.OnActivate (source);

		CEPlayer player = source.gameObject.GetComponent<CEPlayer> ();
		if (player != null) {
			player.ActivateInfiniHulk();
			CritterEscape.ActivateAlarm(float.MaxValue);

			Destroy(gameObject);
		}
	}
}
