/*
 * Makes a rescued critter follow the player. On initialization it joins Team1, activates its AI,
 * and increments the shared CritterEscape.RescuedCritters count, which also sets how loose its
 * waypoint tolerances are. Each AI tick removes destroyed assailants, copies the player's critter
 * material and speed, and steers toward the player while choosing a run or idle animation. A
 * static finish-pad event is subscribed at initialization and removed on destruction. The four
 * death paths share one guard on HasDied and the player's MightyMuckActive flag, count the loss
 * once, and destroy the object two seconds later.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPC_RescuedCritter : CECharacter
{
    public GameObject CachedModel;
    public Renderer  CachedCritterRenderer;
    public AudioClip sSink;
    public AudioClip sDeath;
    public AudioClip sBurned;
    public AudioClip sSliced;
    public GameObject MeltingCritterPrefab;
    public GameObject SlicedCritterPrefab;
    public GameObject pZap;
    public Transform  ZapBone;

    public override void OnInitialized()
    {
        base.OnInitialized();

        // The event is static, so the handler is removed again in OnDestroyed to stop it being
        // called for a destroyed critter.
        FinishPadTrigger.OnFinishPadReached += FinishPadTrigger_OnFinishPadReached;

        this.ObeysAnimationStates = false;
        
        SetFaction("Team1");
        ActivateAI(.2f);

        CachedModel.GetComponent<Animation>().Play("idle");

        // The scale factor falls between 0.9 and 1.0 and is applied evenly on all three axes, so
        // critters differ slightly in size without being distorted.
        var randScale = Random.Range(0f, 0.1f);
        CachedModel.transform.localScale = new Vector3(1f - randScale, 1f - randScale, 1f - randScale);

        // The counter is incremented before the leeways are computed. For example, the third
        // rescued critter makes it 3, giving (3 + 1) * 1.2 = 4.8 for both leeways, so later
        // critters accept arrival farther from the point.
        CritterEscape.RescuedCritters++;
        WaypointLeeway   = (CritterEscape.RescuedCritters + 1) * 1.2f;
        CompletionLeeway = (CritterEscape.RescuedCritters + 1) * 1.2f;
    }

    void FinishPadTrigger_OnFinishPadReached()
    {
        if (Player.Object == null) { return; }

        // A new MoveToTarget is added each time the event fires and heads for the player's
        // transform at speed 15. The handler returns early if there is no player.
        var moveTo = gameObject.AddComponent<MoveToTarget>();
        moveTo.Target = Player.Object.CachedTransform;
        moveTo.Speed  = 15;
    }

    public override void OnWaypointReached()
    {
        base.OnWaypointReached();
    }

    public override void OnDestinationReached()
    {
        base.OnDestinationReached();
    }
    
    public override void OnAITick()
    {
        base.OnAITick();

        // While the player is hidden, the critter forgets every assailant. Otherwise only entries
        // that have become null are dropped. They are gathered first because removing from the
        // list while iterating it would fail.
        if (Player.Object.StealthMode || Player.Object.DisguiseMode)
        {
            this.Assailants.Clear();
        }
        else
        {
            var cleanList = new List<CECharacter>();
            foreach (var assailant in this.Assailants)
            {
                if (assailant == null)
                { 
                    cleanList.Add(assailant);
                }
            }
            
            // clean up the assailant list!
            foreach (var clean in cleanList)
            {
                this.Assailants.Remove(clean);
            }
        }
        
        if (!this.HasDied)
        {
            // The material is copied only while alive, so the dark colour set by Burn is not
            // overwritten during the two seconds before destruction.
            this.CachedCritterRenderer.material = Player.Object.CachedCritterRenderers[0].material;
        }
        
        this.RunSpeed = Player.Object.Speed + Player.Object.BonusSpeed;

        if (!this.Encumbered() && CritterEscape.GameplayActive)
        {
            this.SetDestination(Player.Object.CachedTransform.position);
            if (!this.AtDestination)
            {
                this.Speed = RunSpeed;

                // Speed was just set to RunSpeed, so the multiplier is normally 1 and both run
                // clips play at normal rate.
                var multiplier = this.Speed / this.RunSpeed;
                CachedModel.GetComponent<Animation>()["run"].speed       = multiplier;
                CachedModel.GetComponent<Animation>()["scared_run"].speed = multiplier;
                // Any remaining assailant switches the critter to the scared run animation.
                if (Assailants.Count > 0)
                {
                    this.CachedModel.GetComponent<Animation>().Play("scared_run");
                }
                else
                {
                    this.CachedModel.GetComponent<Animation>().Play("run");
                }
            }
            else
            {
                this.Speed = 0f;
                this.CachedModel.GetComponent<Animation>().Play("scared_idle");
            }
        }
    }

    public override void OnStatModified(string theStat, float byAmount)
    {
        base.OnStatModified(theStat, byAmount);
    }

    public override void OnDestroyed()
    {
        base.OnDestroyed();

        FinishPadTrigger.OnFinishPadReached -= FinishPadTrigger_OnFinishPadReached;
    }

    public override void OnEnterFrame()
    {
        base.OnEnterFrame();
    }

    public override void Die()
    {
        // HasDied makes each death count once in LostCritters, and MightyMuckActive prevents the
        // death entirely. The two-second Destroy delay leaves time for the death animation.
        if (!HasDied && !Player.Object.MightyMuckActive)
        {
            CritterEscape.PlaySound(sDeath, 1f);
            HasDied      = true;
            CritterEscape.LostCritters++;
            this.Speed   = 0f;
            CachedModel.GetComponent<Animation>().Play("death");
            Destroy(gameObject, 2f);
        }
    }

    public override void Burn()
    {
        base.Burn();

        if (!HasDied && !Player.Object.MightyMuckActive)
        {
            CritterEscape.LostCritters++;
            HasDied = true;
            this.Speed = 0f;
            // A dark grey tint marks the critter as burned while the burned animation plays.
            this.CachedCritterRenderer.material.color = new Color(0.2f, 0.2f, 0.2f, 1f);
            CachedModel.GetComponent<Animation>().Play("burned");
            CritterEscape.PlaySound(sBurned, 1f);
            Destroy(gameObject, 2f);
        }
    }

    public override void Melt()
    {
        base.Melt();

        if (!HasDied && !Player.Object.MightyMuckActive)
        {
            CritterEscape.LostCritters++;
            HasDied = true;
            this.Speed = 0f;
            CachedModel.GetComponent<Animation>().Play("sink");
            // Unlike the other deaths, this sound is played at the critter's position, at volume
            // 0.7.
            CritterEscape.PlaySound(sSink, CachedTransform.position, 0.7f);
            Destroy(gameObject, 2f);
        }
    }

    public override void Slice()
    {
        base.Slice();

        if (!HasDied && !Player.Object.MightyMuckActive)
        {
            CritterEscape.LostCritters++;
            HasDied = true;
            this.Speed = 0f;

            // The zap effect is parented to ZapBone, so it follows that bone while the zapped
            // animation plays.
            var chargeUp          = Instantiate(pZap);
            chargeUp.transform.position = ZapBone.position;
            chargeUp.transform.rotation = ZapBone.rotation;

            chargeUp.transform.parent = ZapBone;

            CachedModel.GetComponent<Animation>().Play("zapped");
            CritterEscape.PlaySound(sSliced, 1f);

            Destroy(gameObject, 2f);
        }
    }
}
