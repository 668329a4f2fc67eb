/*
 * Keeps up to MaxButterflies butterflies alive by spawning one per activation, with a repeating
 * timer activating every ActivationDelay seconds. OnInitialized must run first, since it creates
 * the tracking list and starts the timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

using UnityEngine;

public class ButterflySpawnerScript : REActor
{

    //-------------------------------------------
    //External Dependencies
    public GameObject SpawnPrefab;
    public int MaxButterflies;
    public float ActivationDelay;

    //Private Dependencies
    private List<Transform> ActiveButterflies;

    #region Methods

    public void StartActivationTimer()
    {
        LoopActivationTimer();
    }

    /// <summary>
    /// Overwrites ActivationDelay for all later waits; each StartActivationTimer call starts its
    /// own repeating coroutine alongside any already running.
    /// </summary>
    public void StartActivationTimer(float delay)
    {
        ActivationDelay = delay;
        LoopActivationTimer();
    }

    void LoopActivationTimer()
    {
        StartCoroutine(ActivationTimer());
    }

    IEnumerator ActivationTimer()
    {
        yield return new WaitForSeconds(ActivationDelay);

        // Activation goes through the REActor base with no source object.
        Activate(null);
        LoopActivationTimer();
    }

    public override void OnActivate(GameObject source)
    {
        base.OnActivate(source);


        // Destroyed butterflies compare equal to null. They are gathered first and removed
        // afterwards because removing from the list inside its own foreach would throw.
        List<Transform> DeadButterflies = new List<Transform>();

        foreach (Transform Butterfly in ActiveButterflies)
        {
            if (Butterfly == null)
            {
                DeadButterflies.Add(Butterfly);
            }
        }

        foreach (Transform Butterfly in DeadButterflies)
        {
            ActiveButterflies.Remove(Butterfly);
        }

        CreateButterfly();
    }

    public void CreateButterfly()
    {
        // With MaxButterflies at zero or less nothing ever spawns.
        if (ActiveButterflies.Count < MaxButterflies)
        {
            // A world-space box independent of the spawner's position: x from -25.35 to 43.35,
            // fixed height 7, z from -15.35 to 33.35.
            Vector3 NewPos = new Vector3(Random.Range(-25.35f, 43.35f), 7, Random.Range(-15.35f, 33.35f));
            // The integer overload gives a whole-degree yaw from 0 to 359, which replaces the
            // spawner rotation passed to Instantiate.
            Vector3 NewRot = new Vector3(0, Random.Range(0, 360), 0);

            GameObject Butterfly = Instantiate(SpawnPrefab, NewPos, CachedTransform.rotation);
            Butterfly.transform.localEulerAngles = NewRot;
            ActiveButterflies.Add(Butterfly.transform);
        }


    }

    #region REActor Implementations

    public override void OnInitialized()
    {
        base.OnInitialized();
        ActiveButterflies = new List<Transform>();
        StartActivationTimer();
    }

    #endregion

    #endregion
}
