/*
 * A breakable wall. At start it shows the wall, ceiling and crack, and hides the barrier's
 * renderer, the rubble and every piece of the broken wall. When a player enters the trigger while
 * Player.Object is in Hulk mode or has Mighty Muck active, Shatter runs once, guarded by
 * HasShattered. Shatter reverses that visibility, destroys the barrier, spawns a particle effect
 * and plays the burst sound.
 */
using UnityEngine;

public class CrackInTheWallScript : MonoBehaviour {
	//ADDED CONTEXT
	public GameObject Barrier;
	public GameObject Ceiling;
	public GameObject CrackInTheWall;
	public GameObject Wall;
	public GameObject Rubble;
	public GameObject BrokenWall;
	public GameObject ShatterParticle;

	//ADDED VARIABLES
	private bool HasShattered;
	public AudioClip WallBurst;

	private Transform CachedTransform;

	void Start () {
		CachedTransform = transform;

		// Only the barrier's renderer is hidden; the object stays in the scene until Shatter
		// destroys it.
		Barrier.GetComponent<Renderer>().enabled = false;
		Ceiling.GetComponent<Renderer>().enabled = true;
		CrackInTheWall.GetComponent<Renderer>().enabled = true;
		Wall.GetComponent<Renderer>().enabled = true;
		Rubble.GetComponent<Renderer>().enabled = false;

		MeshRenderer[] renderers = BrokenWall.GetComponentsInChildren<MeshRenderer> ();
		foreach (MeshRenderer mr in renderers) {
			mr.enabled = false;
		}
	}

	void OnTriggerEnter(Collider obj) {
		if (!HasShattered && obj.gameObject.GetComponent<CEPlayer>() != null) {
			// The power state is read from Player.Object, not from the collider that entered.
			if ( Player.Object.HulkMode || Player.Object.MightyMuckActive) {
				Shatter ();
			}
		}
	}

	void Shatter() {
		HasShattered = true;

		Destroy (Barrier);
		Ceiling.GetComponent<Renderer> ().enabled = false;
		CrackInTheWall.GetComponent<Renderer> ().enabled = false;
		Wall.GetComponent<Renderer> ().enabled = false;
		Rubble.GetComponent<Renderer> ().enabled = true;

		MeshRenderer[] renderers = BrokenWall.GetComponentsInChildren<MeshRenderer> ();
		foreach (MeshRenderer mr in renderers) {
			mr.enabled = true;
		}

		AddPoofEffect ();

		// WallBurst is optional; without it the wall breaks silently.
		if (WallBurst != null) {
			CritterEscape.PlaySound (WallBurst, 1.0f);
		}
	}

	void AddPoofEffect() {
		GameObject effect = GameObject.Instantiate (ShatterParticle);
		Vector3 offset = (Camera.main.transform.position - CachedTransform.position).normalized;
		effect.transform.position = CachedTransform.position + (offset * 2.0f);
		// Parented to the wall, so the effect follows the wall's transform.
		effect.transform.parent = CachedTransform;
	}
}
