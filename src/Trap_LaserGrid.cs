/*
 * A laser trap that switches on for Duration seconds and slices the player or qualifying
 * characters it touches. Afterwards it switches off and activates each grid in Conductors, so
 * grids can fire in a chain. OnActivate toggles the grid: an active grid turns off, and an
 * inactive one starts the TurnOn coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Trap_LaserGrid : CETrap
{
    public GameObject lasers;
    public bool ActivateOnStart;
    public float Duration;
    public List<Trap_LaserGrid> Conductors;

    /// <summary>
    /// Lets a grid activated at start show its lasers even before gameplay is active; TurnOn clears
    /// it on first use.
    /// </summary>
    private bool forceRender = false;

    private IEnumerator TurnOn()
    {
        IsActive = true;

        if (CritterEscape.GameplayActive || forceRender) 
        {
            forceRender = false;
            lasers.GetComponent<Renderer>().enabled = true;
        }
        
        if (sActivate != null && CritterEscape.GameplayActive)
        {
            CritterEscape.PlaySound(sActivate, CachedTransform.position, 4);
        }

        yield return new WaitForSeconds(Duration);

        // If the grid was turned off during the wait, the conductors are not triggered.
        if (IsActive)
        {
            foreach (Trap_LaserGrid conductor in Conductors)
            {
                conductor.Activate(gameObject);
            }

            TurnOff();
        }
    }

    private void TurnOff()
    {
        IsActive = false;
        lasers.GetComponent<Renderer>().enabled = false;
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

        if (CritterEscape.GameplayActive)
        {
            CEPlayer character = obj.gameObject.GetComponent<CEPlayer>();

            // A player with MightyMuckActive or costume 7 passes through unharmed; HulkMode is
            // ended before slicing.
            if (AffectsPlayer && character != null && !character.HasDied && !character.MightyMuckActive && Player.ActiveCostume != 7)
            {
                if (character.HulkMode)
                {
                    character.HulkStop();
                }

                character.SetSliced();
                return;
            }
            else if (AffectsEnemies && character == null)
            {
                CECharacter enemy = obj.GetComponent<CECharacter>();

                if (enemy != null)
                {
                    // Rescued critters are sliced only while the player could be, and NPC_TCB3
                    // characters are never sliced here.
                    if (obj.GetComponent<NPC_RescuedCritter>() != null)
                    {
                        if (Player.Object != null && !Player.Object.MightyMuckActive && Player.ActiveCostume != 7)
                        {
                            enemy.Slice();
                        }
                    }
                    else if (obj.GetComponent<NPC_TCB3>() == null)
                    {
                        enemy.Slice();
                    }
                }
            }
        }
    }

    public override void OnActivate(GameObject source)
    {
        base.OnActivate(source);
        // Stopping by name cancels a pending TurnOn, so an older run cannot later switch off or
        // chain a newer one.
        StopCoroutine("TurnOn");

        if (IsActive)
        {
            TurnOff();
        }
        else
        {
            StartCoroutine("TurnOn");
        }
    }

    /// <summary>
    /// Hides the lasers unless already active, and starts grids marked ActivateOnStart with forced
    /// rendering.
    /// </summary>
    public override void OnInitialized()
    {
        base.OnInitialized();

        if (!IsActive)
        {
            lasers.GetComponent<Renderer>().enabled = false;
        }

        if (ActivateOnStart)
        {
            forceRender = true;
            Activate(gameObject);
        }
    }
}
