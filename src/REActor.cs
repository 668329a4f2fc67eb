/*
 * A triggerable scene object: Activate passes straight to the virtual OnActivate, whose base
 * version only plays sActivate when one is assigned, so overrides call base to keep the sound.
 */
using UnityEngine;

public class REActor : REObject
{
    public bool IsActive;
    public AudioClip sActivate;

    public void Activate(GameObject source) {
        OnActivate (source);
    }

    public virtual void OnActivate(GameObject source) {
        if (sActivate != null) {
            CritterEscape.PlaySound(sActivate, 1.0f);
        }
    }

    // Use this for initialization
    public override void OnInitialized () {
        base.OnInitialized ();
    }

    public override void OnDestroyed () {
        base.OnDestroyed ();
    }

    // Update is called once per frame
    public override void OnEnterFrame () {
        base.OnEnterFrame ();
    }
}
