/*
 * A secret item. On the first entry by a player, it adds its ID to the player's items, saves,
 * plays its sound and runs the temporary triforce animation. HasActivated blocks repeats, and the
 * object itself is not destroyed.
 */
using UnityEngine;

public class SecretItemScript : MonoBehaviour {
	public int ID;
	public AudioClip sActivate;
	
	private Transform CachedTransform;
	private bool HasActivated;
	
	void Start () {
		CachedTransform = transform;
	}
	
	void OnTriggerEnter(Collider obj) {
		if (!HasActivated) {
			if (obj.gameObject.GetComponent<CEPlayer>() != null) {
				HasActivated = true;
				Player.AddItem(ID, false);
				// The save comes straight after AddItem, so the new item is stored before the
				// sound and animation start.
				Player.Save();

				CritterEscape.PlaySound (sActivate, 1.0f);
				Player.Object.DoTriforceAnimTemp (CachedTransform);
			}
		}
	}
}
