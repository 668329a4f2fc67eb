/*
 * A proximity door. Trigger events count the colliders inside. Start polls every 0.15 s while
 * Target exists, opening the door when the count is above zero and closing it at zero. Open and
 * Close tween Target 6 units along local x over 0.25 s. While a tween runs, IsActive makes both
 * calls do nothing, so a blocked request is retried on the next poll. Clearing IsEnabled also
 * makes both calls do nothing.
 */
using UnityEngine;
using System.Collections;

public class PRO_DoorScript : MonoBehaviour {
	//ADDED CONTEXT
	public Transform Target;
	public bool IsEnabled;

	//ADDED VARIABLES
	private int ResidingColliders;
	private bool IsOpen;
	private bool IsActive;

	//UNITY
	IEnumerator Start () {
		ResidingColliders = 0;

		// The loop, and with it all polling, ends once Target becomes null.
		while (Target != null) {
			if (ResidingColliders > 0) {
				if (!IsOpen) {
					Open ();
				}
			} else {
				if (IsOpen) {
					Close();
				}
			}

			yield return new WaitForSeconds (0.15f);
		}
	}

	void OnTriggerEnter (Collider obj) {
		// Any collider counts here, not only the player.
		ResidingColliders++;
	}

	void OnTriggerExit (Collider obj) {
		ResidingColliders--;
	}

	void Open() {
		if (IsEnabled && !IsActive) {
			IsOpen = true;
			IsActive = true;

			LeanTween.moveLocal (Target.gameObject, Target.localPosition + (Vector3.right * -6.0f), 0.25f).setOnComplete (() => {
				IsActive = false;
			});
		}

	}

	void Close() {
		if (IsEnabled && !IsActive) {
			IsOpen = false;
			IsActive = true;

			LeanTween.moveLocal (Target.gameObject, Target.localPosition + (Vector3.right * 6.0f), 0.25f).setOnComplete (() => {
				IsActive = false;
			});
		}


	}
}
