/*
 * Pickup that turns on the welk uniform for the activating player and then destroys itself.
 */
using UnityEngine;

public class Pickup_WelkUniform : CEPickup
{
    public override void OnActivate(GameObject source)
    {
        base.OnActivate(source);

        CEPlayer player = source.gameObject.GetComponent<CEPlayer>();
        if(player != null)
        {
            player.ActivateWelkUniform();
            Destroy(this.gameObject);
        }
    }

    public override void OnInitialized()
    {
        base.OnInitialized();
    }
}
