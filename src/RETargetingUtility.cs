using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Unit searches by distance.
/// </summary>
public static class RETargetingUtility
{
    /// <summary>
    /// The units whose distance to the point is at most the range, in the list's order.
    /// </summary>
    public static List<REUnit> UnitsWithinRange(List<REUnit> units, Vector3 position, float range) {
        List<REUnit> found = new List<REUnit> ();
        foreach (REUnit unit in units) {
            if ((unit.CachedTransform.position - position).sqrMagnitude <= range * range) {
                found.Add (unit);
            }
        }
        return found;
    }
}
