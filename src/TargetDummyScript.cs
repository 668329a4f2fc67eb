/*
 * Training dummy that checks every 0.35 s whether the player in hulk mode is within attack range.
 * On a hit, it plays a whack sound, has the player attack it, plays its animation and waits 1.6 s
 * before it can be hit again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TargetDummyScript : MonoBehaviour
{
    public AudioClip sWhack;

    private Transform CachedTransform;

    /// <summary>
    /// Starts false so no check runs before Start has cached the transform.
    /// </summary>
    private bool IsReady = false;
    
	void Start ()
    {
        this.IsReady = true;
        this.CachedTransform = this.transform;
        this.CheckForImpact();
	}

    private void CheckForImpact()
    {
        if (this.IsReady && Player.Object != null)
        {
            float distToPlayer = (this.CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude;

            // AttackRange is compared directly with the squared distance.
            if (Player.Object.HulkMode && distToPlayer <= Player.Object.AttackRange)
            {
                this.IsReady = false;
                CritterEscape.PlaySound(sWhack, 1.0f);
                Player.Object.HulkAttack(this.CachedTransform);
                this.GetComponent<Animation>().Play("Take 001");
                StartCoroutine("CooldownTimer");
            }
        }
        // This is rescheduled on every call, hit or not, so polling continues throughout; during
        // the cooldown the checks do nothing.
        StartCoroutine("CheckForImpactLoop");
        
    }

    IEnumerator CheckForImpactLoop()
    {
        yield return new WaitForSeconds(0.35f);
        this.CheckForImpact();
    }

    IEnumerator CooldownTimer()
    {
        yield return new WaitForSeconds(1.6f);
        this.IsReady = true;
    }
}
