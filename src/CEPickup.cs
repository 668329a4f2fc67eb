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
}
