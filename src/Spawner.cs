/*
 * Spawner that activates itself repeatedly, every ActivationDelay seconds, from set-up onward.
 * Each activation spawns SpawnPrefab at the spawner's position and rotation, but only when the
 * player is near and fewer than two spawned characters are tracked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Spawner : REActor
{
    public GameObject SpawnPrefab;
    public float ActivationDelay;

    /// <summary>
    /// Entries are only ever added here, so once two characters are tracked this spawner stops
    /// spawning.
    /// </summary>
    List<CECharacter> ActiveNPCs;

    public void StartActivationTimer()
    {
       
        this.LoopActivationTimer();
    }

    public void StartActivationTimer(float delay)
    {
        this.ActivationDelay = delay;
        this.LoopActivationTimer();
    }

    private void LoopActivationTimer()
    {
        StartCoroutine(this.ActivationTimer());
    }

    /// <summary>
    /// Each run waits, activates, then starts a fresh coroutine, so the cycle repeats. Calling
    /// StartActivationTimer again starts a second cycle running in parallel.
    /// </summary>
    IEnumerator ActivationTimer()
    {
        yield return new WaitForSeconds(this.ActivationDelay);
        this.Activate(null);
        this.LoopActivationTimer();
    }

    public override void OnActivate(GameObject source)
    {
        base.OnActivate(source);
        
        float distToPlayer = (this.CachedTransform.position - Player.Object.CachedTransform.position).sqrMagnitude;

        // 4400 is a squared distance, which is roughly 66 units.
        if(distToPlayer < 4400f && this.ActiveNPCs.Count < 2)
        {
            GameObject spawnedNPC = Object.Instantiate(this.SpawnPrefab, this.CachedTransform.position, this.CachedTransform.rotation);
            CECharacter npc = spawnedNPC.GetComponent<CECharacter>();
            if(npc != null)
            {
                this.ActiveNPCs.Add(npc);
                // The spawn position becomes the character's roaming waypoint.
                npc.RoamingWaypoints.Add(npc.CachedTransform.position);
            }
        }
    }

    public override void OnInitialized()
    {
        base.OnInitialized();
        this.ActiveNPCs = new List<CECharacter>();
        this.StartActivationTimer();
    }
}
