using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Character of this game: it knows who is chasing it and where it roams, and can be killed by the
/// traps. Burn, Melt and Slice do nothing here; each character plays its own death after calling
/// them, and only while HasDied is still false, so they must not set it.
/// </summary>
public class CECharacter : RECharacter
{
    [HideInInspector]
    public List<CECharacter> Assailants = new List<CECharacter>();

    public List<Vector3> RoamingWaypoints = new List<Vector3>();

    // Fire pit
    public virtual void Burn() {
    }

    // Trap door
    public virtual void Melt() {
    }

    // Laser grid
    public virtual void Slice() {
    }
}
