using UnityEngine;

/// <summary>
/// Door of this game; activation opens or closes it.
/// </summary>
public class CEGate : REActor
{
    public override void OnActivate(GameObject source) {
        IsActive = !IsActive;
        base.OnActivate (source);
    }
}
