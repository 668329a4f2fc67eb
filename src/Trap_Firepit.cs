/*
 * Fire trap that toggles on each activation. Turning on shows the fire at once but marks the trap
 * active only after 0.5 s. Characters entering the trigger are handled by who they are: players
 * can be burned, shielded by Mighty Muck, or, in the magician costume, put the fire out with
 * smoke. Enemies burn by type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Trap_Firepit : CETrap
{
    public ParticleSystem fire;

    /// <summary>
    /// For the 0.5 s before IsActive becomes true, another activation still sees the trap as
    /// inactive and starts another TurnOn.
    /// </summary>
    IEnumerator TurnOn()
    {
        this.fire.gameObject.SetActive(true);

        // The sound only plays while gameplay is active, for example not during the prologue
        // hold-up.
        if(this.sActivate != null && CritterEscape.GameplayActive)
        {
            CritterEscape.PlaySound(this.sActivate, this.CachedTransform.position, 5.3f);
        }

        yield return new WaitForSeconds(0.5f);

        this.IsActive = true;
    }

    private void TurnOff()
    {
        this.fire.gameObject.SetActive(false);
        this.IsActive = false;
    }

    public override void OnTriggerCharacter(Collider obj)
    {
        base.OnTriggerCharacter(obj);
        if (obj == null)
        {
            return;
        }

        if (obj.gameObject == null)
        {
            return;
        }

        CEPlayer player = obj.gameObject.GetComponent<CEPlayer>();
        if (this.AffectsPlayer && player != null)
        {
            // Hulk mode is stopped before burning. A dead player or one with Mighty Muck falls
            // through both branches untouched.
            if(!player.HasDied && !player.MightyMuckActive && Player.ActiveCostume != (int)CEPlayer.Costume.Magician)
            {
                if (player.HulkMode)
                {
                    player.HulkStop();
                }
                player.SetBurned();
            }
            else if(Player.ActiveCostume == (int)CEPlayer.Costume.Magician)
            {
                // In the magician costume, smoke appears 2 units toward the camera from the trap,
                // stays attached to it, and the fire is hidden.
                GameObject smoke = Object.Instantiate(ResourceManager.GetPrefab("SmokePrefab"));
                Vector3 facingVector = (Camera.main.transform.position - this.CachedTransform.position).normalized;
                smoke.transform.position = this.CachedTransform.position + (facingVector * 2.0f);
                smoke.transform.parent = this.CachedTransform;
                this.fire.gameObject.SetActive(false);
            }
        }

        // Rescued critters burn only when the player is neither protected by Mighty Muck nor in
        // the magician costume. NPC_TCB3 characters never burn, and any other character always
        // burns.
        if(this.AffectsEnemies && player == null)
        {
            CECharacter c = obj.GetComponent<CECharacter>();
            if(c != null)
            {
                if(obj.GetComponent<NPC_RescuedCritter>() != null)
                {
                    if (Player.Object != null && !Player.Object.MightyMuckActive && Player.ActiveCostume != (int)CEPlayer.Costume.Magician)
                    {
                        c.Burn();
                    }
                }
                else if(obj.GetComponent<NPC_TCB3>() == null)
                {
                    c.Burn();
                }
                
            }
        }
    }

    public override void OnActivate(GameObject source)
    {
        base.OnActivate(source);

        if (this.IsActive)
        {
            this.TurnOff();
        }
        else  
        {
            StartCoroutine(TurnOn());
        }
    }

    public override void OnInitialized()
    {
        base.OnInitialized();

        // IsActive as set in the scene decides the starting state.
        if (this.IsActive)
        {
            StartCoroutine(TurnOn());
        }
        else
        {
            this.TurnOff();
        }

        this.StartActivationTimer();
    }
}
