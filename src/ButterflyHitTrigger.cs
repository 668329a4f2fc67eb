/*
 * Kills the owning butterfly when a collider enters this trigger. Normally only a collider tagged
 * PlayerHand counts. While the player has Mighty Muck or Hulk Mode, any collider counts if the
 * owner is near the player. A kill spawns effects, adds to the collected count, plays one of five
 * clips and destroys Owner.
 */
using UnityEngine;

public class ButterflyHitTrigger : MonoBehaviour
{
    //----------------------------------------------
    public GameObject Owner;
    public GameObject DeathParticle;

    //----------------------------------------------
    public AudioClip s1;
    public AudioClip s2;
    public AudioClip s3;
    public AudioClip s4;
    public AudioClip s5;

    //----------------------------------------------
    void OnTriggerEnter(Collider obj)
    {
        //if Mighty Muck or Hulk Mode, butterflies die if within 7.5 meters
        if(Player.Object.MightyMuckActive || Player.Object.HulkMode)
        {
            // Squared distance; 55 is about 7.4 units.
            if ((Owner.transform.position - Player.Object.CachedTransform.position).sqrMagnitude < 55.0f)
            {
                WasHit(obj.transform);
            }
        }
        else if (obj.gameObject.tag == "PlayerHand")
        {
            WasHit(obj.transform);
        }

    }

    private void WasHit(Transform t)
    {
        // With a null Owner nothing happens: no effect, no stat change, no sound.
        if(Owner != null)
        {
            GameObject NewDeathParticle = Instantiate(DeathParticle);
            // With Mighty Muck the particle appears at the butterfly and a Poof is added;
            // otherwise, including Hulk Mode alone, it appears at the collider that made contact.
            if(Player.Object.MightyMuckActive)
            {
                NewDeathParticle.transform.position = Owner.transform.position;

                //Release poof if Mighty Muck
                GameObject poof = Instantiate(ResourceManager.GetPrefab("Poof"));
                poof.transform.position = Owner.transform.position;
            }
            else
            {
                NewDeathParticle.transform.position = t.position;
            }

            //Increment Stats
            Player.Data.TotalButterfliesCollected += 1;

            PlayRandomSound();

            Destroy(Owner);
        }
    }

    private void PlayRandomSound()
    {
        // The int overload excludes the upper bound, so 1 to 5 each pick one clip with equal odds,
        // played at half volume.
        switch(Random.Range(1, 6))
        {
            case 1:
                CritterEscape.PlaySound(s1, Owner.transform.position, 0.5f);
                break;
            case 2:
                CritterEscape.PlaySound(s2, Owner.transform.position, 0.5f);
                break;
            case 3:
                CritterEscape.PlaySound(s3, Owner.transform.position, 0.5f);
                break;
            case 4:
                CritterEscape.PlaySound(s4, Owner.transform.position, 0.5f);
                break;
            case 5:
                CritterEscape.PlaySound(s5, Owner.transform.position, 0.5f);
                break;
        }
    }
}
