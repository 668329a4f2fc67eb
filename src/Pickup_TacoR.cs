/*
 * Collectible that a player picks up either by touching its trigger or by coming within 4 units,
 * checked every frame. Both paths share the disabled flag, play the activation sound and start the
 * pop animation, which ends by destroying the parent object. StartDelay blocks collection for a
 * short time after it is called.
 */
using UnityEngine;
using System.Collections;

public class Pickup_TacoR : REActor
{
    /// <summary>
    /// Blocks every collection path. It is set on collection, and set for 0.25 s by StartDelay.
    /// </summary>
    public bool disabled = false;
    
    void OnTriggerEnter(Collider obj)
    {
        CEPlayer player = obj.gameObject.GetComponent<CEPlayer>();
        if (player != null)
        {
            this.Activate(obj.gameObject);
        }
    }

    #region react stuff

    // Events:

    public override void OnInitialized()
    {
        //Your object has been initialized and is ready to use.
        base.OnInitialized();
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

    /// <summary>
    /// Makes the pickup uncollectable for 0.25 s, after which both the proximity check and
    /// OnActivate accept it again.
    /// </summary>
    public void StartDelay()
    {
        this.disabled = true;
        StartCoroutine(HandleDelay());
    }

    IEnumerator HandleDelay()
    {
        yield return new WaitForSeconds(0.25f);
        this.disabled = false;
    }

    public override void OnEnterFrame()
    {
        if (this.disabled == false)
        {
            // A squared distance under 16 means the player is within 4 units, which collects the
            // pickup without contact.
            float distToPlayer = (Player.Object.CachedTransform.position - this.CachedTransform.position).sqrMagnitude;
            if (distToPlayer < 16f)
            {
                this.disabled = true;
                CritterEscape.PlaySound(this.sActivate, this.CachedTransform.position, 0.5f);
                StartCoroutine(Pop());
            }
            
        }
    }

    private void MoveToObject(Transform t)
    {
        // The direction points away from t, so subtracting it moves this object toward t at 15
        // units per second.
        Vector3 direction = (this.CachedTransform.position - t.position).normalized;
        this.CachedTransform.position = this.CachedTransform.position - (direction * Time.deltaTime * 15f);
    }

    IEnumerator Pop()
    {
        // Scale grows by 2 per second with three turns per second until x reaches 1.5.
        while (this.CachedTransform.localScale.x < 1.5f)
        {
            this.CachedTransform.localScale = new Vector3(this.CachedTransform.localScale.x + Time.deltaTime * 2, this.CachedTransform.localScale.y + Time.deltaTime * 2, this.CachedTransform.localScale.z + Time.deltaTime * 2);
            this.CachedTransform.localEulerAngles = this.CachedTransform.localEulerAngles + new Vector3(0, Time.deltaTime * 1080f, 0);
            yield return new WaitForEndOfFrame();
        }
        // Destroying the parent removes this pickup along with it, so the pickup must sit under a
        // parent object.
        Destroy(transform.parent.gameObject);
    }
    #endregion
}
