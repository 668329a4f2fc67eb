/*
 * Hidden crystal pickups that start invisible and untouchable, and only become visible and
 * collectable while crystal goggles are active. Each crystal adds itself to a shared static list
 * when it is set up. The static goggle methods walk that list to reveal or hide every crystal at
 * once. When a player touches a revealed crystal, it plays a sound, spawns a poof, grows and
 * spins, then leaves the list and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Pickup_TacoG : REActor
{
    /// <summary>
    /// Shared by every instance. A crystal joins in OnInitialized and is removed when it pops or is
    /// destroyed, so the goggle methods only reach crystals still in the level.
    /// </summary>
    public static List<Pickup_TacoG> HiddenCrystals = new List<Pickup_TacoG>();

    /// <summary>
    /// Prefab cloned by AddPoofEffect when the crystal is collected.
    /// </summary>
    public GameObject poof;

    /// <summary>
    /// Set once the crystal is collected, so further touches during the pop animation do nothing.
    /// </summary>
    public bool disabled = false;
    
    void OnTriggerEnter(Collider obj)
    {
        // OnActivate repeats this CEPlayer check against its own source argument.
        CEPlayer player = obj.gameObject.GetComponent<CEPlayer>();
        if (player != null)
        {
            this.Activate(obj.gameObject);
        }
    }

    public override void OnInitialized()
    {
        base.OnInitialized();
        // Each crystal adds one to the game-wide hidden crystal count as it is set up.
        CritterEscape.HiddenCrystalsCounter++;

        // The crystal starts hidden, with all child renderers and the collider switched off, so it
        // can neither be seen nor fire OnTriggerEnter until the goggles reveal it.
        foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>())
        {
            r.enabled = false;
        }
        CachedCollider.enabled = false;

        Pickup_TacoG.HiddenCrystals.Add(this);
    }

    public override void OnDestroyed()
    {
        base.OnDestroyed();

        if(Pickup_TacoG.HiddenCrystals != null && Pickup_TacoG.HiddenCrystals.Contains(this))
        {
            Pickup_TacoG.HiddenCrystals.Remove(this);
        }
    }

    public override void OnActivate(GameObject source)
    {
        if (!this.disabled)
        {
            CEPlayer player = source.gameObject.GetComponent<CEPlayer>();
            if (player != null)
            {
                this.disabled = true;
                CritterEscape.PlaySound(this.sActivate, this.CachedTransform.position, 0.5f);
                StartCoroutine(Pop());
            }
        }
    }

    public static void CrystalGogglesActivated()
    {
        // Null entries are skipped, which uses Unity's null check for objects that have already
        // been destroyed.
        foreach(Pickup_TacoG taco in Pickup_TacoG.HiddenCrystals)
        {
            if(taco != null)
            {
                taco.OnCrystalGogglesActivated();
            }
        }
    }

    public static void CrystalGogglesDeactivated()
    {
        foreach(Pickup_TacoG taco in Pickup_TacoG.HiddenCrystals)
        {
            if(taco != null)
            {
                taco.OnCrystalGogglesDeactivated();
            }
        }
    }

    public void OnCrystalGogglesActivated()
    {
        foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>())
        {
            r.enabled = true;
        }

        if(CachedCollider != null)
        {
            CachedCollider.enabled = true;
        }

        // The grow-in animation restarts from scale zero every time the goggles come on.
        StartCoroutine(CrystalIntro());
    }

    public void OnCrystalGogglesDeactivated()
    {
        foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>())
        {
            r.enabled = false;
        }
        CachedCollider.enabled = false;
    }
    
    IEnumerator Pop()
    {
        this.AddPoofEffect();
        // Scale grows by 2 per second and the crystal spins 1080 degrees (three turns) per second.
        // Starting from scale 1, x passes 1.5 after about 0.25 s.
        while(this.CachedTransform.localScale.x < 1.5f)
        {
            this.CachedTransform.localScale = new Vector3(this.CachedTransform.localScale.x + Time.deltaTime * 2, this.CachedTransform.localScale.y + Time.deltaTime * 2, this.CachedTransform.localScale.z + Time.deltaTime * 2);
            this.CachedTransform.localEulerAngles = this.CachedTransform.localEulerAngles + new Vector3(0, Time.deltaTime * 1080f, 0);
            yield return new WaitForEndOfFrame();
        }
        if(Pickup_TacoG.HiddenCrystals.Contains(this))
        {
            Pickup_TacoG.HiddenCrystals.Remove(this);
        }
        Destroy(this.gameObject);
    }

    IEnumerator CrystalIntro()
    {
        this.CachedTransform.localScale = Vector3.zero;
        // Starting from zero, scale reaches 1 after about 0.5 s while spinning three turns per
        // second.
        while (this.CachedTransform.localScale.x < 1f)
        {
            this.CachedTransform.localScale = new Vector3(this.CachedTransform.localScale.x + Time.deltaTime * 2, this.CachedTransform.localScale.y + Time.deltaTime * 2, this.CachedTransform.localScale.z + Time.deltaTime * 2);
            this.CachedTransform.localEulerAngles = this.CachedTransform.localEulerAngles + new Vector3(0, Time.deltaTime * 1080f, 0);
            yield return new WaitForEndOfFrame();
        }
    }

    void AddPoofEffect()
    {
        GameObject effect = Object.Instantiate(this.poof);
        // The effect is placed 2 units from the crystal toward the main camera, so it appears in
        // front of it.
        Vector3 facingVector = (Camera.main.transform.position - this.CachedTransform.position).normalized;
        effect.transform.position = this.CachedTransform.position + (facingVector * 2.0f);
    }
}
