/*
 * A door toggled by its trigger. Each entry opens a closed door or closes an open one. When
 * OneTimeUse is set, only the first entry does anything. If IsOpen is set at start, Open runs,
 * sliding Target 6 units along negative local x.
 */
using UnityEngine;

public class PRO_DoorScript_Remote : MonoBehaviour {
	//ADDED CONTEXT
	public Transform Target;
	public bool IsOpen;
	public bool OneTimeUse = true;

	//ADDED VARIABLES
	private bool IsActive;
	private bool Activated;

	//MAIN
	void Start () {
		if (IsOpen) {
			Open ();
		}
	}

	void OnTriggerEnter (Collider obj) {
		// This condition reduces to !OneTimeUse || !Activated.
		if (!OneTimeUse || (OneTimeUse && !Activated)) {
			Activated = true;

			if (IsOpen) {
				Close ();
			} else {
				Open ();
			}
		}
	}

	void Open() {
		// A call made while the 0.25 s tween is running does nothing, and IsOpen keeps its value.
		if (!IsActive) {
			IsOpen = true;
			IsActive = true;
			
			LeanTween.moveLocal (Target.gameObject, Target.localPosition + (Vector3.right * -6.0f), 0.25f).setOnComplete (() => {
				IsActive = false;
			});
		}
		
	}
	
	void Close() {
		if (!IsActive) {
			IsOpen = false;
			IsActive = true;
			
			LeanTween.moveLocal (Target.gameObject, Target.localPosition + (Vector3.right * 6.0f), 0.25f).setOnComplete (() => {
				IsActive = false;
			});
		}
		
		
	}
}
