/*
 * A gate with sliding pylons. UpdateOpenedStatus runs on init and on each activation: it picks a
 * direction from IsActive and turns the blocking collider off while active. OnEnterFrame then
 * moves the pylons at 12 units per second between y = -4.5 (active) and y = 0 (inactive). It snaps
 * them to the end point and clears Moving.
 */
using UnityEngine;

public class Gate_LabDoor : CEGate {
	//ADDED CONTEXT
	public Transform Pylons;
	public GameObject bCollider;

	//ADDED VARIABLES
	private bool Closing;
	private bool Moving;

	//CE GATE OVERRIDES
	public override void OnActivate (GameObject source) {
		base.OnActivate (source);

		UpdateOpenedStatus ();
	}

	public override void OnInitialized () {
		base.OnInitialized ();

		UpdateOpenedStatus ();
	}

	void UpdateOpenedStatus() {
		if(IsActive) {
			bCollider.SetActive(false);
			Moving = true;
			Closing = false;
		} else {
			bCollider.SetActive(true);
			Moving = true;
			Closing = true;
		}
	}

	public override void OnEnterFrame() {
		base.OnEnterFrame ();

		if (Moving) {
			if (Closing) {
				Vector3 position = Pylons.localPosition;
				if(position.y < 0.0f) {
					// The step can overshoot for one frame. With deltaTime 0.1, a pylon at y -0.5
					// moves to 0.7, and the next frame snaps it to zero.
					Pylons.Translate(Vector3.up * Time.deltaTime * 12.0f, Space.Self);
				} else {
					Pylons.localPosition = Vector3.zero;
					Moving = false;
				}

			} else {
				if(Pylons.localPosition.y > -4.5f) {
					Pylons.Translate(Vector3.down * Time.deltaTime * 12.0f, Space.Self);
				} else {
					Pylons.localPosition = new Vector3(0.0f, -4.5f, 0.0f);
					Moving = false;
				}
			}
		}
	}
}
