/*
 * A crystal pickup built on REActor. Its own trigger passes only player colliders to Activate. On
 * init it adds one to CrystalsCounter and, if the current level's crystal was already collected,
 * hides the flare and particles and gives every other renderer a different material. On the first
 * player activation it plays its sound, spawns a poof, sets FoundCrystal and destroys itself.
 */
using UnityEngine;

public class Pickup_Taco : REActor {
	//ADDED CONTEXT
	public GameObject poof;

	//ADDED VARIABLES
	private bool disabled;

	//MAIN
	void OnTriggerEnter(Collider obj) {
		CEPlayer player = obj.gameObject.GetComponent<CEPlayer> ();
		if (player != null) {
			Activate(obj.gameObject);
		}
	}

	//RE ACTOR OVERRIDES
	public override void OnInitialized () {
		base.OnInitialized ();

		CritterEscape.CrystalsCounter++;

		// This is the same name-based rule BonusTaco uses, but it depends on the level's crystal
		// being collected, not on the level being completed.
		if (Player.LevelCrystalCollected (Player.CurrentLevel)) {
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
			base.OnActivate (source);

			CEPlayer player = source.gameObject.GetComponent<CEPlayer> ();
			if (player != null) {
				Debug.LogFormat ("Picked up crystal");
				// Set before the object is destroyed, so any further activation in the same frame
				// is ignored.
				disabled = true;

				CritterEscape.PlaySound(sActivate, CachedTransform.position, 0.5f);
				AddPoofEffect ();

				CritterEscape.FoundCrystal = true;

				Destroy(gameObject);
			}
		}
	}

	void AddPoofEffect() {
		GameObject effect = GameObject.Instantiate (poof);
		Vector3 offset = (Camera.main.transform.position - CachedTransform.position).normalized;
		effect.transform.position = CachedTransform.position + (offset * 2.0f);
	}
}
