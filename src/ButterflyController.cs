/*
 * Steers a butterfly with a CharacterController. About once a second it re-picks the nearest
 * object tagged FlowerPatch. Each frame it flies horizontally toward that patch, or flees straight
 * away from the player once the player comes close. Start randomizes the animation rate and starts
 * the retargeting chain. Update reads and writes the shared Speed, Fleeing and FleeDistance state
 * to move and turn the butterfly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ButterflyController : MonoBehaviour
{

    //------------------------------------------------------------------------
    public GameObject AnimatedMesh;

    //------------------------------------------------------------------------
    private Transform CachedTransform;
    /// <summary>
    /// Reset to 3 at the start of every Update and raised only while fleeing; TurnTowardPoint also
    /// uses it as the turn rate.
    /// </summary>
    private float Speed = 3.0f;
    private CharacterController CC;
    private Transform TargetPatch;
    private bool Fleeing = false;
    /// <summary>
    /// Squared distance at which fleeing stops, rolled between 150 and 250, roughly 12.2 to 15.8
    /// units.
    /// </summary>
    private float FleeDistance;


    //------------------------------------------------------------------------
    void Start()
    {
        CachedTransform = transform;
        if(AnimatedMesh != null)
        {
            // Varies the clip rate by up to 10% either way, so butterflies started together flap
            // out of step.
            AnimatedMesh.GetComponent<Animation>()["Take 001"].speed = Random.Range(0.9f, 1.1f);
            AnimatedMesh.GetComponent<Animation>().Play();
        }

        CC = GetComponent<CharacterController>();
        TargetingLoop();
    }

    private void TargetingLoop()
    {
        //Update the nearest Flower Patch
        TargetPatch = GetNearestFlowerPatch();

        //Loop
        StartCoroutine("SetTargetPatch");
    }

    /// <summary>
    /// Waits one second and then calls TargetingLoop again, which starts a new coroutine, so the
    /// nearest patch is recomputed about once per second for the object's lifetime.
    /// </summary>
    private IEnumerator SetTargetPatch()
    {
        yield return new WaitForSeconds(1.0f);

        TargetingLoop();

    }

    //------------------------------------------------------------------------
	void Update ()
    {
        Speed = 3.0f;

        //If player active and nearby, fly away
        if (Player.Object != null)
        {
            float PlayerDist = (CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude;
            // Compares squared distances, where 20 is about 4.5 units. Because of the else-if, a
            // fleeing butterfly that is still within that range re-rolls FleeDistance every frame.
            if(Fleeing && PlayerDist > FleeDistance)
            {
                Fleeing = false;
            }
            else if(PlayerDist < 20.0f)
            {
                Player.Object.SetWantsToGrab();
                Fleeing = true;
                FleeDistance = Random.Range(150.0f, 250.0f);
            }

            if(Fleeing)
            {
                // The closer the player, the faster the flight: squared distance 20 gives 8 - 0.6
                // = 7.4, 100 gives 5, and anything beyond about 166.7 is clamped to 3.
                Speed = 8.0f - PlayerDist*0.03f;
                if(Speed < 3.0f)
                {
                    Speed = 3.0f;
                }
            }
        }
        else
        {
            Fleeing = false;
        }
        
        // Fleeing can be true here only while Player.Object is set, because the else branch above
        // clears it otherwise.
        if(Fleeing)
        {
            Vector3 DirToPlayer = (CachedTransform.position - Player.Object.CachedTransform.position).normalized;
            // The flee direction keeps its vertical part and moves at half of Speed, while the
            // facing snaps at once.
            CC.Move(DirToPlayer * Speed * 0.5f * Time.deltaTime);
            FacePoint(CachedTransform.position + DirToPlayer * Speed);
        }
        else if (TargetPatch != null)
        {
            float DistToFlower = (CachedTransform.position - TargetPatch.position).sqrMagnitude;
            // Points from the patch to the butterfly, hence the -1 factors below; zeroing y keeps
            // the approach horizontal.
            Vector3 DirToFlower = (CachedTransform.position - TargetPatch.position).normalized;
            DirToFlower.y = 0;
            //move towards flower
            if (DistToFlower > 15.0f)
            {
                // Movement stops inside squared distance 15, about 3.9 units, but turning toward
                // the patch continues.
                CC.Move(DirToFlower * -1.0f * Speed * Time.deltaTime);
            }

            //Turn towards flower
            TurnTowardPoint(CachedTransform.position + DirToFlower * Speed * -1.0f);

        }

        // A fixed 0.03 units per frame, not scaled by frame time, keeps the controller pressed
        // downward.
        CC.Move(Vector3.down * 0.03f);
	}

    //------------------------------------------------------------------------
    private Transform GetNearestFlowerPatch()
    {
        float BestDistSquared = 100000000000000.0f;
        Transform BestTransform = null;

        // Scans every tagged object in turn and returns null when none exist, in which case Update
        // skips patch steering; the first patch found replaces the initial large distance.
        foreach(GameObject FlowerPatch in GameObject.FindGameObjectsWithTag("FlowerPatch"))
        {
            Transform patchTransform = FlowerPatch.transform;
            if (BestTransform == null)
            {
                BestTransform = patchTransform;
                BestDistSquared = (CachedTransform.position - patchTransform.position).sqrMagnitude;
            }
            else
            {
                float DistSquared = (CachedTransform.position - patchTransform.position).sqrMagnitude;
                if (DistSquared < BestDistSquared)
                {
                    BestDistSquared = DistSquared;
                    BestTransform = patchTransform;
                }
            }
        }

        return BestTransform;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Snap to face this point
    /// </summary>
    public void FacePoint(Vector3 thePosition)
    {
        Vector3 Delta = (thePosition - CachedTransform.position);
        Delta.y = 0;

        // A point straight above or below gives a zero delta and leaves the rotation unchanged.
        if (Delta != Vector3.zero)
        {
            CachedTransform.rotation = Quaternion.LookRotation(Delta);
            CachedTransform.eulerAngles = new Vector3(0, CachedTransform.eulerAngles.y, 0);
        }
    }

    /// <summary>
    /// Turn towards point based on TurnSpeed
    /// </summary>
    public void TurnTowardPoint(Vector3 thePosition)
    {
        Vector3 Delta = (thePosition - CachedTransform.position);
        Delta.y = 0;

        if (Delta != Vector3.zero)
        {
            // The slerp fraction is Speed times frame time, e.g. 3 * 0.016 ≈ 0.05 per frame; the
            // euler reset below keeps only the yaw.
            CachedTransform.rotation = Quaternion.Slerp(CachedTransform.rotation, Quaternion.LookRotation(Delta), Speed * Time.deltaTime);
            CachedTransform.eulerAngles = new Vector3(0, CachedTransform.eulerAngles.y, 0);
        }
    }
}
