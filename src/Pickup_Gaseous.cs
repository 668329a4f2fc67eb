/*
 * A power-up pickup. Activated by an object with a CEPlayer, it grants the gaseous power and
 * destroys itself; any other source only reaches the base activation.
 */
using UnityEngine;

public class Pickup_Gaseous : CEPickup {

	//CE PICKUP OVERRIDES
	public override void OnActivate (GameObject source) {
		base.OnActivate (source);

		CEPlayer player = source.gameObject.GetComponent<CEPlayer> ();
		if (player != null) {
			player.ActivateGaseous();
			Destroy(gameObject);
		}
	}

	public override void OnInitialized () {
		base.OnInitialized ();
	}
}
