/*
 * Caches Unity yield instructions so coroutines can reuse one instance per wait duration instead
 * of allocating one per yield.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Norvelia.Core.Client.Utilities {
  public static class Yielders {
    /// <summary>
    /// Matches keys by exact float equality, so 0.5f and 0.5001f get separate cached entries.
    /// </summary>
    class FloatComparer : IEqualityComparer<float> {
      bool IEqualityComparer<float>.Equals(float x, float y) {
        return x == y;
      }

      int IEqualityComparer<float>.GetHashCode(float obj) {
        return obj.GetHashCode();
      }
    }
    static Dictionary<float, WaitForSeconds> _timeInterval = new Dictionary<float, WaitForSeconds>(100, new FloatComparer());
    static WaitForEndOfFrame _endOfFrame = new WaitForEndOfFrame();
    static WaitForFixedUpdate _fixedUpdate = new WaitForFixedUpdate();

    public static WaitForEndOfFrame EndOfFrame {
      get {
        return _endOfFrame;
      }
    }
    public static WaitForFixedUpdate FixedUpdate {
      get {
        return _fixedUpdate;
      }
    }

    public static WaitForSeconds Seconds(float seconds) {
      WaitForSeconds wfs;
      // Each distinct duration adds an entry that is never removed.
      if (!_timeInterval.TryGetValue(seconds, out wfs))
        _timeInterval.Add(seconds, wfs = new WaitForSeconds(seconds));
      return wfs;
    }
  }
}
