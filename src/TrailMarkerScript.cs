/*
 * Trail marker pickup. On the first player activation it destroys its listed child objects. An
 * ordinary marker then destroys itself. A prologue completion marker instead pauses gameplay,
 * plays the player's hold-up animation with a particle effect, and completes the level after 3
 * seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrailMarkerScript : CEPickup
{
    public List<GameObject> Children;

    public bool IsPrologueCompletionMarker;

    public Transform HoldUpTarget;
    public GameObject GrabParticle;
    private bool HasActivated = false;
    
    public override void OnActivate(GameObject source)
    {
        base.OnActivate(source);

        // Only the player's first activation counts; later touches still run the base handler but
        // do nothing else.
        if(!HasActivated)
        {
            // The sound plays before the player check, so a non-player source also plays it
            // without using up the marker.
            if (this.sActivate != null)
                CritterEscape.PlaySound(this.sActivate, this.CachedTransform.position, 0.5f);
            
            CEPlayer player = source.gameObject.GetComponent<CEPlayer>();
            if (player != null)
            {
                HasActivated = true;
                // The listed children are destroyed before either ending is chosen.
                foreach (GameObject child in this.Children)
                {
                    Destroy(child);
                }
                if (this.IsPrologueCompletionMarker)
                {
                    StartCoroutine("HoldItUp");
                }
                else
                {
                    Destroy(this.gameObject);
                }

            }
        }
    }

    IEnumerator HoldItUp()
    {
        // Gameplay is switched off for the whole 3-second hold-up that precedes level completion.
        CritterEscape.GameplayActive = false;
        GameObject particle = GameObject.Instantiate(this.GrabParticle);
        Vector3 facingVector = (Camera.main.transform.position - this.HoldUpTarget.position).normalized;
        // The particle is placed 2 units toward the camera from the hold-up point and parented to
        // it, so it follows that point.
        particle.transform.position = this.HoldUpTarget.position + (facingVector * 2.0f);
        particle.transform.parent = this.HoldUpTarget;
        Player.Object.DoTriforceAnim(this.HoldUpTarget);

        // Only the first MeshRenderer found in the children is hidden.
        MeshRenderer rend = this.gameObject.GetComponentInChildren<MeshRenderer>();
        if(rend != null)
        {
            rend.enabled = false;
        }

        yield return new WaitForSeconds(3.0f);
        CritterEscape.LevelCompleted();
    }
}
