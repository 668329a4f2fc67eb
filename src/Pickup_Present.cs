/*
 * A breakable present that adds one to PresentsCounter on init. On the first player activation,
 * two coroutines start. Spin turns the present 540 degrees per second and shrinks each axis of its
 * scale by one unit per second. Explode spawns a poof, launches up to five crystals 0.2 s apart,
 * and destroys the present 0.1 s after the last launch.
 */
using UnityEngine;
using System.Collections;

public class Pickup_Present : CEPickup {
	public GameObject poof;
	public GameObject CrystalPrefab;

	private bool isHit;

	public override void OnInitialized () {
		base.OnInitialized ();

		CritterEscape.PresentsCounter++;
	}

	public override void OnActivate (GameObject source) {
		// isHit is set inside Explode before its first yield, and StartCoroutine runs up to that
		// yield at once. So the flag is set before this call returns.
		if (isHit) {
			return;
		}

		base.OnActivate(source);
		
		CEPlayer player = source.gameObject.GetComponent<CEPlayer> ();
		if (player != null) {
			StartCoroutine(Explode());
			StartCoroutine(Spin());
		}
	}

	IEnumerator Spin () {
		while (gameObject != null) {
			CachedTransform.localEulerAngles += new Vector3(0.0f, Time.deltaTime * 540.0f, 0.0f);
			CachedTransform.localScale = new Vector3(CachedTransform.localScale.x - Time.deltaTime, CachedTransform.localScale.y - Time.deltaTime, CachedTransform.localScale.z - Time.deltaTime);

			yield return new WaitForEndOfFrame();
		}

		yield break;
	}

	IEnumerator Explode () {
		AddPoofEffect ();
		isHit = true;

		if (CrystalPrefab != null) {
			// With CrystalPrefab assigned, the present lives about 5 × 0.2 + 0.1 = 1.1 s after the
			// hit; without it, about 0.1 s.
			for(int i = 0; i < 5; i++) {
				GameObject crystal = GameObject.Instantiate(CrystalPrefab, CachedTransform.position, Random.rotation);
				Rigidbody rigidbody = crystal.GetComponent<Rigidbody>();
				if(rigidbody != null) {
					// The upward force is always positive (100.1 to 200.3), so every crystal is
					// thrown upward. The sideways ranges scatter the crystals around the present.
					float x = Random.Range(-300.1f, 300.1f);
					float y = Random.Range(100.1f, 200.3f);
					float z = Random.Range(-200.9f, 200.9f);
					rigidbody.AddForce(new Vector3(x, y, z));
				}

				Pickup_TacoR taco = crystal.GetComponentInChildren<Pickup_TacoR>();
				if(taco != null) {
					// Crystals that carry a Pickup_TacoR have StartDelay called on them as they
					// are spawned.
					taco.StartDelay();
				}

				yield return new WaitForSeconds(0.2f);
			}
		}

		yield return new WaitForSeconds (0.1f);
		Destroy (gameObject);
	}

	void AddPoofEffect() {
		GameObject effect = GameObject.Instantiate (poof);
		Vector3 offset = (Camera.main.transform.position - CachedTransform.position).normalized;
		effect.transform.position = CachedTransform.position + (offset * 2.0f);
	}
}
