using UnityEngine;

/// <summary>
/// Pickup of this game: the player touching it activates it.
/// </summary>
public class CEPickup : REActor
{
    void OnTriggerEnter(Collider obj) {
        if (obj.gameObject.GetComponent<CEPlayer> () != null) {
            Activate (obj.gameObject);
        }
    }

    // Every pickup of the level counts toward the Greedy and Risky challenges.
    public override void OnInitialized () {
        base.OnInitialized ();
        CritterEscape.TotalPickups++;
    }

    public override void OnActivate (GameObject source) {
        base.OnActivate (source);
        CritterEscape.PickupsCollected++;
    }
}
