/*
 * Relays an activation to every actor in Actors; with RequiresConductor set, the ready flag flips
 * on each activation, so starting from true the first call forwards nothing, the second forwards,
 * and so on alternately.
 */
using UnityEngine;
using System.Collections.Generic;

public class REDirector : REActor
{
    public List<REActor> Actors;
    public bool RequiresConductor;
    private bool ConductionReady;

    public override void OnActivate(GameObject source) {
        base.OnActivate (source);
        if (RequiresConductor) {
            ConductionReady = !ConductionReady;
        }

        if (ConductionReady) {
            foreach (REActor A in Actors) {
                A.Activate (source);
            }
        }
    }

    // Use this for initialization
    public override void OnInitialized () {
        base.OnInitialized ();
        ConductionReady = true;
    }

    public override void OnDestroyed () {
        base.OnDestroyed ();
    }

    // Update is called once per frame
    public override void OnEnterFrame () {
        base.OnEnterFrame ();
    }
}
